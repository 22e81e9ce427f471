/*
 * Small conversion helpers: a null-or-empty check, and XConvert, which formats values in the
 * invariant culture and dates in the ZZDATETIME_FORMAT setting read through its Trans.
 */
using System;
using System.Globalization;
using Ixlelin.Framework.Business;

namespace Ixlelin.Framework.Util
{
    public static class Util
    {
        public static bool IsNullOrEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }

    public class XConvert : BLogic
    {
        public string ToString(object value)
        {
            // Null gives ""; numbers use the invariant culture, e.g. 1.5 gives "1.5".
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The date and time in the ZZDATETIME_FORMAT setting; "" for no date.</summary>
        public string ToDateTimeString(DateTime value)
        {
            // DateTime.MinValue stands for no date and gives "".
            if (value == DateTime.MinValue)
                return "";
            ZZSetting _Setting = new ZZSetting();
            _Setting.Trans = Trans;
            // Falls back to "yyyy/MM/dd HH:mm:ss" when the setting is absent.
            return value.ToString(_Setting.getValue("ZZDATETIME_FORMAT", "yyyy/MM/dd HH:mm:ss"), CultureInfo.InvariantCulture);
        }
    }
}
