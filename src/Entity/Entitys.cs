/*
 * Two entity classes derived from EntityObject: PNNCDTMEntity pairs a PN_NET_CODE with a name, and
 * PNPCDTMEntity holds a row under a PN_NET_CODE with its PN_P_CODE, name, class, remarks, add and
 * change stamps and security fields.
 */
using System;
using Dot.StreamObject;

namespace Ixlelin.Entity
{
    public class PNNCDTMEntity : EntityObject
    {
        public string PN_NET_CODE { get; set; }

        public string PN_NET_NAME01 { get; set; }
    }

    public class PNPCDTMEntity : EntityObject
    {
        public string PN_NET_CODE { get; set; }

        public string PN_P_CODE { get; set; }

        public string PN_P_NAME01 { get; set; }

        public string PN_P_CLASS { get; set; }

        public string PN_P_RMKS { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset stamp holds DateTime.MinValue, which
        /// XConvert.ToDateTimeString shows as "".
        /// </summary>
        public DateTime ZADD_DATE { get; set; }

        public string ZADD_USER { get; set; }

        public DateTime ZCHG_DATE { get; set; }

        public string ZCHG_USER { get; set; }

        public string ZSECURITY_CODE1 { get; set; }

        public string ZSECURITY_CODE2 { get; set; }

        public string ZSECURITY_CODE3 { get; set; }

        public string ZSECURITY_CODE4 { get; set; }

        public string ZSECURITY_CODE5 { get; set; }

        public string ZSECURITY_CODE6 { get; set; }

        public int ZSECURITY_RIGHT { get; set; }
    }
}
