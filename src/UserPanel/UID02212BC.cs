/*
 * Handles one record keyed by a net code and a P code, in two classes: an entity that holds the
 * record's fields, and an action that runs page events against it. OnInit copies the database
 * name, event arguments, view status and logon id from the view object into the action and the
 * model object. Process opens a writable StreamContext, hands it to the model object and runs
 * base.Process inside a try that rolls back on any exception and always closes the context. Each
 * event handler passes the view's entity to the model object and, when the result is accepted,
 * commits and stores the result back in the view. Render reads the values back from the view and
 * writes its HTML.
 */
using System;
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;
using Ixlelin.Framework.UI;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Ixlelin.UserPanel
{
    /// <summary>
    /// Holds one record's fields. Every string starts empty except DATA_STATUS_CODE, which starts
    /// as "Unproven", and USECURITY_RIGHT starts at 50, so an entity the model object leaves
    /// unchanged is never treated as verified.
    /// </summary>
    public class UID02212BE : EntityObject
    {
        private String _PN_NET_CODE = "";

        private string _PN_NET_NAME01 = "";

        private String _PN_P_CODE = "";

        private string _PN_P_NAME01 = "";

        private string _PN_P_CLASS = "";

        private string _PN_P_RMKS = "";

        /// <summary>
        /// Starts empty rather than null, so callers can test Count without a null check; the
        /// action treats Count == 0 as success and only then commits.
        /// </summary>
        public List<LogisticException> Exceptions = new List<LogisticException>();

        private String _DATA_ATVT_CODE = "";

        /// <summary>
        /// OnRetrieve copies a returned entity into the view only when this reads "Verified", so
        /// this default makes an unchanged result count as not found.
        /// </summary>
        private String _DATA_STATUS_CODE = "Unproven";

        private String _ATVT_CODE = "";

        private String _P_DATA = "";

        private Wxf _Wxf = new Wxf();

        private String _USECURITY_CODE1 = "";

        private String _USECURITY_CODE2 = "";

        private String _USECURITY_CODE3 = "";

        private String _USECURITY_CODE4 = "";

        private String _USECURITY_CODE5 = "";

        private String _USECURITY_CODE6 = "";

        private int _USECURITY_RIGHT = 50;

        private String _UZADD_DATE = "";

        private String _UZADD_USER = "";

        private String _UZCHG_DATE = "";

        private String _UZCHG_USER = "";

        public UID02212BE()
        {
        }

        [AttributeMapping(TableName = "PNPCDTM", ColumnName = "PN_NET_CODE")]
        public String PN_NET_CODE
        {
            get { return _PN_NET_CODE; }
            set { _PN_NET_CODE = value; }
        }

        /// <summary>
        /// This is the only mapped property that points at the VARIABLE table rather than PNPCDTM,
        /// and it is not among the columns searched by an any-column lookup.
        /// </summary>
        [AttributeMapping(TableName = "VARIABLE", ColumnName = "PN_NET_NAME01")]
        public string PN_NET_NAME01
        {
            get { return _PN_NET_NAME01; }
            set { _PN_NET_NAME01 = value; }
        }

        [AttributeMapping(TableName = "PNPCDTM", ColumnName = "PN_P_CODE")]
        public String PN_P_CODE
        {
            get { return _PN_P_CODE; }
            set { _PN_P_CODE = value; }
        }

        [AttributeMapping(TableName = "PNPCDTM", ColumnName = "PN_P_NAME01")]
        public string PN_P_NAME01
        {
            get { return _PN_P_NAME01; }
            set { _PN_P_NAME01 = value; }
        }

        [AttributeMapping(TableName = "PNPCDTM", ColumnName = "PN_P_CLASS")]
        public string PN_P_CLASS
        {
            get { return _PN_P_CLASS; }
            set { _PN_P_CLASS = value; }
        }

        [AttributeMapping(TableName = "PNPCDTM", ColumnName = "PN_P_RMKS")]
        public string PN_P_RMKS
        {
            get { return _PN_P_RMKS; }
            set { _PN_P_RMKS = value; }
        }

        public String DATA_STATUS_CODE
        {
            get { return _DATA_STATUS_CODE; }
            set { _DATA_STATUS_CODE = value; }
        }

        public String DATA_ATVT_CODE
        {
            get { return _DATA_ATVT_CODE; }
            set { _DATA_ATVT_CODE = value; }
        }

        public String ATVT_CODE
        {
            get { return _ATVT_CODE; }
            set { _ATVT_CODE = value; }
        }

        public String P_DATA
        {
            get { return _P_DATA; }
            set { _P_DATA = value; }
        }

        public Wxf Wxf
        {
            get { return _Wxf; }
            set { _Wxf = value; }
        }

        /// <summary>
        /// Builds the record key for the PICKUP event: each "name=value" pair is Base64 encoded on
        /// its own and the two are joined by '|'. For codes "A" and "B" the result is
        /// Base64("PN_NET_CODE=A") + "|" + Base64("PN_P_CODE=B"). The Base64 alphabet has no '|',
        /// so a '|' inside a code cannot break the outer split.
        /// </summary>
        public String PK_DATA
        {
            get { return ZZGeneral.Base64Encoder("PN_NET_CODE=" + PN_NET_CODE) + "|" + ZZGeneral.Base64Encoder("PN_P_CODE=" + PN_P_CODE); }
        }

        public String USECURITY_CODE1
        {
            get { return _USECURITY_CODE1; }
            set { _USECURITY_CODE1 = value; }
        }

        public String USECURITY_CODE2
        {
            get { return _USECURITY_CODE2; }
            set { _USECURITY_CODE2 = value; }
        }

        public String USECURITY_CODE3
        {
            get { return _USECURITY_CODE3; }
            set { _USECURITY_CODE3 = value; }
        }

        public String USECURITY_CODE4
        {
            get { return _USECURITY_CODE4; }
            set { _USECURITY_CODE4 = value; }
        }

        public String USECURITY_CODE5
        {
            get { return _USECURITY_CODE5; }
            set { _USECURITY_CODE5 = value; }
        }

        public String USECURITY_CODE6
        {
            get { return _USECURITY_CODE6; }
            set { _USECURITY_CODE6 = value; }
        }

        public int USECURITY_RIGHT
        {
            get { return _USECURITY_RIGHT; }
            set { _USECURITY_RIGHT = value; }
        }

        public String UZADD_DATE
        {
            get { return _UZADD_DATE; }
            set { _UZADD_DATE = value; }
        }

        public String UZADD_USER
        {
            get { return _UZADD_USER; }
            set { _UZADD_USER = value; }
        }

        public String UZCHG_DATE
        {
            get { return _UZCHG_DATE; }
            set { _UZCHG_DATE = value; }
        }

        public String UZCHG_USER
        {
            get { return _UZCHG_USER; }
            set { _UZCHG_USER = value; }
        }
    }

    /// <summary>
    /// Runs the page's events. Each handler calls the matching method on _UID02212BM and then
    /// copies that result's exception list into the view, whether or not the call succeeded.
    /// </summary>
    public class UID02212BUI : BaseAction
    {
        /// <summary>
        /// Tag passed to every ZZTrace call from this class.
        /// </summary>
        private const String ZFILE_NAME = "UID02212BC";

        private const string IXLELIN_EDITION = "MIN";

        /// <summary>
        /// One instance is reused across OnRetrieve and OnUserDef, so any Data entries set by an
        /// earlier call stay in place for the next one.
        /// </summary>
        private XEventArgs _XEventArgs = new XEventArgs();

        /// <summary>
        /// Gets its transaction, live block and initialization in Process, so it is ready only for
        /// code that runs inside base.Process.
        /// </summary>
        private UID02212BM _UID02212BM = new UID02212BM();

        private WebLookup objWebLookup = new WebLookup();

        private WebOption objWebOption = new WebOption();

        private WebCellsPanel oWebWxfPanel = new WebCellsPanel();

        private ZZCaptions _Captions = new ZZCaptions();

        private UID02212BV _UID02212BV = new UID02212BV();

        public UID02212BUI()
        {
        }

        /// <summary>
        /// Prepares the search arguments for the given event code, always takes the net code from
        /// the UID02212A panel, calls Retrieves, and accepts the result only when its status is
        /// "Verified".
        /// </summary>
        public override void OnRetrieve(String cDefined_Code)
        {
            _XEventArgs.UDEF_CODE = cDefined_Code;

            UID02212BE _UID02212BE = _UID02212BV.Entity;

            // There are three cases. An empty ZZWebOption searches PN_P_CODE.
            // "ZZLOOKUP_ANY_COLUMN" searches a fixed column list. Any other value is used as the
            // column name. Each case saves its values under the "UID02212B" panel so that
            // ACTIVETAB can restore them.
            if (cDefined_Code == "LOOKUP")
            {
                if (_UID02212BV.ZZWebOption != "")
                {
                    if (_UID02212BV.ZZWebOption != "ZZLOOKUP_ANY_COLUMN")
                    {
                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02212BV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = _UID02212BV.ZZWebOption;
                        _UID02212BV.ZZPanels["UID02212B", "lookup"] = _UID02212BV.ZZLookup;
                        _UID02212BV.ZZPanels["UID02212B", "column"] = _UID02212BV.ZZWebOption;
                    }
                    else
                    {
                        // Gives
                        // ";PNPCDTM.PN_NET_CODE;PNPCDTM.PN_P_CODE;PNPCDTM.PN_P_NAME01;PNPCDTM.PN_P_CLASS;PNPCDTM.PN_P_RMKS",
                        // with a leading semicolon. The panel stores the marker rather than this
                        // list, so after a restore the next LOOKUP builds the list again.
                        string _LOOKUP_COLUMN_NAME = "";
                        _LOOKUP_COLUMN_NAME += ";PNPCDTM.PN_NET_CODE";
                        _LOOKUP_COLUMN_NAME += ";PNPCDTM.PN_P_CODE";
                        _LOOKUP_COLUMN_NAME += ";PNPCDTM.PN_P_NAME01";
                        _LOOKUP_COLUMN_NAME += ";PNPCDTM.PN_P_CLASS";
                        _LOOKUP_COLUMN_NAME += ";PNPCDTM.PN_P_RMKS";

                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02212BV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = _LOOKUP_COLUMN_NAME;
                        _UID02212BV.ZZPanels["UID02212B", "lookup"] = _UID02212BV.ZZLookup;
                        _UID02212BV.ZZPanels["UID02212B", "column"] = "ZZLOOKUP_ANY_COLUMN";
                    }
                }
                else
                {
                    _XEventArgs.Data["LOOKUP_DATA"] = _UID02212BV.ZZLookup;
                    _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = "PN_P_CODE";
                    _UID02212BV.ZZPanels["UID02212B", "lookup"] = _UID02212BV.ZZLookup;
                    _UID02212BV.ZZPanels["UID02212B", "column"] = _UID02212BV.ZZLookup;
                }
            }
            else if (cDefined_Code == "PICKUP")
            {
                // Reverses PK_DATA by splitting ZZEventOpts on '|', Base64 decoding each part and
                // splitting it on '=', then looking the values up by key name.
                Spliter o = new Spliter(_UID02212BV.ZZEventOpts);
                o.Separator = '|';
                o.Separatorb = '=';
                o.DecodeBase64 = true;
                o.Split();

                _UID02212BE.PN_NET_CODE = o["PN_NET_CODE"];
                _UID02212BE.PN_P_CODE = o["PN_P_CODE"];
            }
            else if (cDefined_Code == "ACTIVETAB")
            {
                // Restores the lookup text, column and stage saved under "UID02212B", so returning
                // to this tab repeats the earlier search.
                _UID02212BV.ZZLookup = _UID02212BV.ZZPanels["UID02212B", "lookup"];
                _UID02212BV.ZZWebOption = _UID02212BV.ZZPanels["UID02212B", "column"];
                _UID02212BV.ZZEventStage = _UID02212BV.ZZPanels["UID02212B", "stage"];
                oWebWxfPanel.VIEW_STATUS = _UID02212BV.ZZPanels.getVContexts("UID02212B", "view_status");
                _UID02212BE.PN_NET_CODE = _UID02212BV.ZZPanels["UID02212A", "XPN_NET_CODE"];
            }

            // Runs for every event code, so the net code decoded by PICKUP is replaced and only
            // its PN_P_CODE survives into Retrieves.
            _UID02212BE.PN_NET_CODE = _UID02212BV.ZZPanels["UID02212A", "XPN_NET_CODE"];

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE1 ");

            // Receives _XEventArgs with UDEF_CODE set, plus the lookup data when the code is
            // LOOKUP.
            UID02212BE oUID02212BE = _UID02212BM.Retrieves(_XEventArgs, _UID02212BE);

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oUID02212BE.DATA_STATUS_CODE);
            foreach (LogisticException oError in oUID02212BE.Exceptions)
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oError.Name + " - " + oError.Logistic + " - " + oError.Refx);
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oUID02212BE.Exceptions.Count);

            ZZTrace.Debug(ZFILE_NAME, oUID02212BE.PN_NET_CODE);
            ZZTrace.Debug(ZFILE_NAME, oUID02212BE.PN_P_CODE);

            // In both branches the view's entity, status and stage change only when the result is
            // "Verified"; otherwise the view keeps its previous entity but still receives the
            // exceptions below.
            if (cDefined_Code == "LOOKUP")
            {
                if (oUID02212BE.DATA_STATUS_CODE == "Verified")
                {
                    _UID02212BV.Entity = oUID02212BE;
                    _UID02212BV.ZZVIEW_STATUS_CODE = _UID02212BV.ZZEventStatus;
                    _UID02212BV.ZZVIEW_STAGEU_CODE = _UID02212BV.ZZEventStage;

                }

            }
            else
            {

               

                if (oUID02212BE.DATA_STATUS_CODE == "Verified")
                {
                    _UID02212BV.Entity = oUID02212BE;
                    _UID02212BV.ZZVIEW_STATUS_CODE = _UID02212BV.ZZEventStatus;
                    _UID02212BV.ZZVIEW_STAGEU_CODE = _UID02212BV.ZZEventStage;

                }

            }
            // Always replaces the view's exception list, so errors left from a previous event are
            // cleared when this one succeeds.
            _UID02212BV.Exceptions = oUID02212BE.Exceptions;

        }

        /// <summary>
        /// The commit comes before the entity is stored, and only when there are no exceptions. On
        /// failure nothing is committed here, and the context is closed in Process.
        /// </summary>
        public override void OnDefault()
        {

            UID02212BE oUID02212BE = _UID02212BM.Default(_UID02212BV.Entity);
            if (oUID02212BE.Exceptions.Count == 0)
            {
                base.Trans.Commit();
                _UID02212BV.Entity = oUID02212BE;

                _UID02212BV.ZZVIEW_STATUS_CODE = _UID02212BV.ZZEventStatus;
                _UID02212BV.ZZVIEW_STAGEU_CODE = _UID02212BV.ZZEventStage;

            }

            _UID02212BV.Exceptions = oUID02212BE.Exceptions;

        }

        /// <summary>
        /// Follows the same commit-on-no-exceptions pattern as OnDefault and also traces the status
        /// and each exception.
        /// </summary>
        public override void OnUpdate()
        {

            UID02212BE oUID02212BE = _UID02212BM.Update(_UID02212BV.Entity);
            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oUID02212BE.DATA_STATUS_CODE);
            foreach (LogisticException oError in oUID02212BE.Exceptions)
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oError.Name + " - " + oError.Logistic + " - " + oError.Refx);
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oUID02212BE.Exceptions.Count);
            if (oUID02212BE.Exceptions.Count == 0)
            {
                base.Trans.Commit();
                _UID02212BV.Entity = oUID02212BE;
                _UID02212BV.ZZVIEW_STATUS_CODE = _UID02212BV.ZZEventStatus;
                _UID02212BV.ZZVIEW_STAGEU_CODE = _UID02212BV.ZZEventStage;

            }

            _UID02212BV.Exceptions = oUID02212BE.Exceptions;

        }

        /// <summary>
        /// Follows the same pattern as OnUpdate, passing the view's entity to AddNew.
        /// </summary>
        public override void OnAddNew()
        {
            UID02212BE oUID02212BE = _UID02212BM.AddNew(_UID02212BV.Entity);
            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oUID02212BE.DATA_STATUS_CODE);
            foreach (LogisticException oError in oUID02212BE.Exceptions)
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oError.Name + " - " + oError.Logistic + " - " + oError.Refx);
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oUID02212BE.Exceptions.Count);
            if (oUID02212BE.Exceptions.Count == 0)
            {
                base.Trans.Commit();
                _UID02212BV.Entity = oUID02212BE;
                _UID02212BV.ZZVIEW_STATUS_CODE = _UID02212BV.ZZEventStatus;
                _UID02212BV.ZZVIEW_STAGEU_CODE = _UID02212BV.ZZEventStage;

            }
            _UID02212BV.Exceptions = oUID02212BE.Exceptions;

        }

        /// <summary>
        /// After a committed delete, OnRetrieve("NEXT") reloads using the current keys, since
        /// "NEXT" matches none of its special codes. The exception list assigned at the end comes
        /// from Delete, so it replaces any list that OnRetrieve set.
        /// </summary>
        public override void OnDelete()
        {

            UID02212BE oUID02212BE = _UID02212BM.Delete(_UID02212BV.Entity);
            if (oUID02212BE.Exceptions.Count == 0)
            {
                base.Trans.Commit();
                OnRetrieve("NEXT");

                // Set after the reload whether or not it was "Verified".
                _UID02212BV.ZZVIEW_STATUS_CODE = _UID02212BV.ZZEventStatus;
                _UID02212BV.ZZVIEW_STAGEU_CODE = _UID02212BV.ZZEventStage;
            }

            _UID02212BV.Exceptions = oUID02212BE.Exceptions;

        }

        /// <summary>
        /// Unlike the other handlers this one never commits. It passes the action code, the defined
        /// code, the current view status and the sender tag to UserDefine in the shared event
        /// arguments.
        /// </summary>
        public override void OnUserDef(String cAction_Code, String cDefined_Code)
        {
            _XEventArgs.UDEF_CODE = cDefined_Code;
            _XEventArgs.Events = cAction_Code;
            _XEventArgs.STATUS_CODE = _UID02212BV.ZZVIEW_STATUS_CODE;
            _XEventArgs.Sender = "UID02212B";
            UID02212BE oUID02212BE = _UID02212BM.UserDefine(_XEventArgs, _UID02212BV.Entity);
            if (oUID02212BE.Exceptions.Count == 0)
            {
                _UID02212BV.Entity = oUID02212BE;
                _UID02212BV.ZZVIEW_STATUS_CODE = _UID02212BV.ZZEventStatus;
                _UID02212BV.ZZVIEW_STAGEU_CODE = _UID02212BV.ZZEventStage;
                ZZTrace.Debug(ZFILE_NAME, cAction_Code + "," + cDefined_Code);

            }
            _UID02212BV.Exceptions = oUID02212BE.Exceptions;

        }

        /// <summary>
        /// The order matters: the context must exist and be writable before the model object
        /// receives it, and Initialize runs only after Trans and ZZLiveBlock are set. base.Process
        /// then runs with that context open.
        /// </summary>
        public override void Process()
        {
            try
            {
                base.Trans = new StreamContext(base.DbName);
                base.Trans.Writeable = true;
                _UID02212BM.Trans = base.Trans;
                _UID02212BM.ZZLiveBlock = _UID02212BV.ZZLiveBlock;
                _UID02212BM.Initialize();
                base.Process();
                ZZTrace.Debug(ZFILE_NAME, "Process");
            }
            catch (LogisticException oError)
            {
                // Business errors are added to the view as they are and then rolled back. A failed
                // rollback is logged so the original error is still reported.
                _UID02212BV.Exceptions.Add(oError);
                ZZTrace.Error(ZFILE_NAME, oError);
                try
                {
                    base.Trans.RollBack();
                }
                catch (Exception oRollBackError)
                {
                    ZZTrace.Error(ZFILE_NAME, oRollBackError);
                }

            }
            catch (Exception oError)
            {
                // Any other error is wrapped as a LogisticException under the "UID02212B" name
                // with an empty reference, so the view shows one kind of error; a failed rollback
                // here is ignored.
                _UID02212BV.Exceptions.Add(new LogisticException("UID02212B", oError.Message, ""));
                ZZTrace.Error(ZFILE_NAME, oError);
                try
                {
                    base.Trans.RollBack();
                }
                catch (Exception)
                {
                }
            }
            finally
            {

                // Closes the context on every path, after the commit or rollback that ran above.
                base.Trans.Close();
                ZZTrace.Debug(ZFILE_NAME, "Finally");
            }
        }

        /// <summary>
        /// Must run before Process, because base.DbName, which Process uses to open the context, is
        /// copied here from the view.
        /// </summary>
        public override void OnInit(HttpContext objHttpContext)
        {
            _UID02212BV.OnInit(objHttpContext);
            base.DbName = _UID02212BV.DbName;
            base.ZZEventArgs = _UID02212BV.ZZEventArgs;
            base.ZZVIEW_STATUS_CODE = _UID02212BV.ZZVIEW_STATUS_CODE;
            _UID02212BM.ZZLOGON_ID = _UID02212BV.ZZLOGON_ID;
            // Called only after the view's values have been copied into the action and the model
            // object.
            _UID02212BV.setValue();

        }

        public override void Render(HtmlTextWriter objTextWriter)
        {
            // getValue runs before Render so the view writes its current values.
            _UID02212BV.getValue();
            _UID02212BV.Render(objTextWriter);
        }
    }
}
