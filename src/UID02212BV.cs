/*
 * Builds and renders one data-entry screen over a single record type, with a paged list beside it.
 * OnInit loads request status, opens a StreamContext on the database, and registers three kinds of
 * control on an XForm: fixed text fields, fields defined in data, and audit captions shown only
 * with permission. It then attaches the form, a lookup and the list panel to a Window. setValue
 * copies control text into the UID02212BE entity, and getValue copies it back and shares the two
 * codes through WebPanels. Render builds the toolbar, filters and processes the list, and has the
 * Window write the HTML; it relies on the Trans, panels and controls that OnInit set up.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Diagnostics;
using System.Collections.Generic;

using Ixlelin.Framework;

using Ixlelin.Framework.UI;
using Ixlelin.Framework.Util;
using Ixlelin.Framework.Business;

using Dot.StreamObject;

namespace Ixlelin.UserPanel
{
    /// <summary>
    /// Every control is a field, so OnInit, setValue, getValue and Render all act on the same
    /// instances within one request.
    /// </summary>
    public class UID02212BV
    {
        private const string ZFILE_NAME = "UID02212BV";
        /// <summary>
        /// Passed to the cells panel as its ZZMUKI_EDITION in OnInit.
        /// </summary>
        private const string IXLELIN_EDITION = "MIN";

        private WebPanels objWebPanels = new WebPanels();
        private XEventArgs objXEventArgs = new XEventArgs();

        private XForm oXForm;
        private StreamContext Trans;
        /// <summary>
        /// Gets the shared Trans in OnInit; its AccessRight answer decides whether the security and
        /// audit captions join the form.
        /// </summary>
        private ZZDocsPermission _DocsPermission = new ZZDocsPermission();

        /// <summary>
        /// String-keyed status store, loaded from the HttpContext in OnInit; an empty "IsPostBack"
        /// entry is what setValue treats as a first load.
        /// </summary>
        private XStatus _STATUS_DATA = new XStatus();

        /// <summary>
        /// The lookup text and the selected option text are read together in Render to build the
        /// list filter, and only when both are non-empty.
        /// </summary>
        private WebLookup _WebLookup = new WebLookup();
        private WebOption _WebOption = new WebOption();
        /// <summary>
        /// Handed to the Window just before it renders.
        /// </summary>
        public List<LogisticException> Exceptions = new List<LogisticException>();

        private Window oWindow = new Window();

        private WebBTNS objWebBTNS = new WebBTNS();

        private WebCellsPanel _WebCellsPanel = new WebCellsPanel();

        /// <summary>
        /// These captions reach the form only when the permission check in OnInit passes, but
        /// getValue fills their Text in every case.
        /// </summary>
        private WebCaption objPNPCDTM_USECURITY_CODE1 = new WebCaption();
        private WebCaption objPNPCDTM_USECURITY_CODE2 = new WebCaption();
        private WebCaption objPNPCDTM_USECURITY_CODE3 = new WebCaption();
        private WebCaption objPNPCDTM_USECURITY_CODE4 = new WebCaption();
        private WebCaption objPNPCDTM_USECURITY_CODE5 = new WebCaption();
        private WebCaption objPNPCDTM_USECURITY_CODE6 = new WebCaption();

        private WebCaption objPNPCDTM_UZADD_DATE = new WebCaption();
        private WebCaption objPNPCDTM_UZADD_USER = new WebCaption();
        private WebCaption objPNPCDTM_UZCHG_DATE = new WebCaption();
        private WebCaption objPNPCDTM_UZCHG_USER = new WebCaption();

        private WebCaption objPNPCDTM_USECURITY_RIGHT = new WebCaption();
        private WebCaption objPNPCDTM_USTAGE_CODE = new WebCaption();
        /// <summary>
        /// Registered as a hidden form object in OnInit, outside the permission check.
        /// </summary>
        private WebHideBox objDATA_VFS_UXDIR_CODE = new WebHideBox();
        private WebCaption objPNPCDTM_XUID_CODE = new WebCaption();

        private string _ATVT_CODE = "";

        /// <summary>
        /// Collects the controls created from the data-defined field list in OnInit, in the order
        /// that list returns them.
        /// </summary>
        private List<AComponent> _ZZCDFElect = new List<AComponent>();

        /// <summary>
        /// UID_CODE keys captions, tabs, options, dependencies and buttons; _DATA_STATUS_CODE
        /// starts as "NONE" until set through its property.
        /// </summary>
        private string
UID_CODE = "UID02212B"
                       ,
_DbName = ""
                       , _DATA_STATUS_CODE = "NONE";

        private string _LOGON_LANG = "";

        private string _ZZLiveBlock = "", _ZZEventOpts = ""
                       , _ZZVIEW_STATUS_CODE = "", _ZZVIEW_STAGEU_CODE = ""
                       , _ZZEventStatus = "", _ZZEventStage = "", _ZZEventArgs = "";

        private string _ZZLOGON_ID = "";

        private XConvert _Convert = new XConvert();
        private ZZCaptions _Captions = new ZZCaptions();

        /// <summary>
        /// Record currently bound to the screen; setValue writes it from the controls, getValue
        /// reads it back, and Render uses its status and key.
        /// </summary>
        private UID02212BE _UID02212BEntity = new UID02212BE();

        #region  Constructors and Destructors
        public UID02212BV()
        {
        }
        #endregion

        private WebTextBox objPNPCDTM_PN_NET_CODE = new WebTextBox();

        private WebBrowser objPNPCDTM_PN_NET_CODEBrw = new WebBrowser();

        private WebTextBox objVARIABLE_PN_NET_NAME01 = new WebTextBox();

        private WebTextBox objPNPCDTM_PN_P_CODE = new WebTextBox();

        private WebTextBox objPNPCDTM_PN_P_NAME01 = new WebTextBox();

        private WebTextBox objPNPCDTM_PN_P_CLASS = new WebTextBox();

        private WebMemoBox objPNPCDTM_PN_P_RMKS = new WebMemoBox();

        /// <summary>
        /// Copies every editable control's text into the entity through _Convert.ToString, so the
        /// entity reflects what the user posted.
        /// </summary>
        public void setValue()
        {
            _UID02212BEntity.PN_NET_CODE = _Convert.ToString(objPNPCDTM_PN_NET_CODE.Text);

            // Only on a first load, a non-empty lnk_PNPCDTM_PN_NET_CODE request value replaces the
            // textbox value; on a postback the textbox wins.
            if (_STATUS_DATA["IsPostBack"] == "")
            {
                if (ZZGeneral.XRequest(@"lnk_PNPCDTM_PN_NET_CODE") != "")
                {
                    _UID02212BEntity.PN_NET_CODE = ZZGeneral.XRequest(@"lnk_PNPCDTM_PN_NET_CODE");
                }
            }

            _UID02212BEntity.PN_NET_NAME01 = _Convert.ToString(objVARIABLE_PN_NET_NAME01.Text);

            _UID02212BEntity.PN_P_CODE = _Convert.ToString(objPNPCDTM_PN_P_CODE.Text);

            // Same rule for the P code: a first load with lnk_PNPCDTM_PN_P_CODE=P01 sets PN_P_CODE
            // to "P01" even when the textbox is empty.
            if (_STATUS_DATA["IsPostBack"] == "")
            {
                if (ZZGeneral.XRequest(@"lnk_PNPCDTM_PN_P_CODE") != "")
                {
                    _UID02212BEntity.PN_P_CODE = ZZGeneral.XRequest(@"lnk_PNPCDTM_PN_P_CODE");
                }
            }

            _UID02212BEntity.PN_P_NAME01 = _Convert.ToString(objPNPCDTM_PN_P_NAME01.Text);

            _UID02212BEntity.PN_P_CLASS = _Convert.ToString(objPNPCDTM_PN_P_CLASS.Text);

            _UID02212BEntity.PN_P_RMKS = _Convert.ToString(objPNPCDTM_PN_P_RMKS.Text);
        }

        /// <summary>
        /// Reverse of setValue, pushing entity values into the controls; it also publishes the two
        /// codes so other panels can read them.
        /// </summary>
        public void getValue()
        {
            // Stored under panel key "UID02212B"; Render reads XPN_NET_CODE from a different key,
            // "UID02212A", when filtering the list.
            objWebPanels["UID02212B", "XPN_NET_CODE"] = _Convert.ToString(_UID02212BEntity.PN_NET_CODE);
            objWebPanels["UID02212B", "XPN_P_CODE"] = _Convert.ToString(_UID02212BEntity.PN_P_CODE);

            objPNPCDTM_PN_NET_CODE.Text = _Convert.ToString(_UID02212BEntity.PN_NET_CODE);

            objVARIABLE_PN_NET_NAME01.Text = _Convert.ToString(_UID02212BEntity.PN_NET_NAME01);

            objPNPCDTM_PN_P_CODE.Text = _Convert.ToString(_UID02212BEntity.PN_P_CODE);

            objPNPCDTM_PN_P_NAME01.Text = _Convert.ToString(_UID02212BEntity.PN_P_NAME01);

            objPNPCDTM_PN_P_CLASS.Text = _Convert.ToString(_UID02212BEntity.PN_P_CLASS);

            objPNPCDTM_PN_P_RMKS.Text = _Convert.ToString(_UID02212BEntity.PN_P_RMKS);


            // Audit and security values are assigned directly without _Convert, so they pass
            // through exactly as the entity holds them.
            objPNPCDTM_USECURITY_CODE1.Text = _UID02212BEntity.USECURITY_CODE1;

            objPNPCDTM_USECURITY_CODE2.Text = _UID02212BEntity.USECURITY_CODE2;

            objPNPCDTM_USECURITY_CODE3.Text = _UID02212BEntity.USECURITY_CODE3;

            objPNPCDTM_USECURITY_CODE4.Text = _UID02212BEntity.USECURITY_CODE4;

            objPNPCDTM_USECURITY_CODE5.Text = _UID02212BEntity.USECURITY_CODE5;

            objPNPCDTM_USECURITY_CODE6.Text = _UID02212BEntity.USECURITY_CODE6;

            // USECURITY_RIGHT is not a string on the entity, so it is turned into text before
            // display.
            objPNPCDTM_USECURITY_RIGHT.Text = _UID02212BEntity.USECURITY_RIGHT.ToString();

            objPNPCDTM_UZADD_DATE.Text = _UID02212BEntity.UZADD_DATE;

            objPNPCDTM_UZADD_USER.Text = _UID02212BEntity.UZADD_USER;

            objPNPCDTM_UZCHG_DATE.Text = _UID02212BEntity.UZCHG_DATE;

            objPNPCDTM_UZCHG_USER.Text = _UID02212BEntity.UZCHG_USER;
        }

        /// <summary>
        /// Must run before Render. The order matters: status is loaded first, the shared Trans is
        /// made before any object receives it, and the Window's own OnInit comes last, after every
        /// panel, form and lookup is attached.
        /// </summary>
        public void OnInit(HttpContext objHttpContext)
        {
            // UID_CODE is reset here, so the form key is fixed for every request regardless of
            // earlier assignments.
            UID_CODE = "UID02212B";
            DbName = ZZGeneral.DbName();

            // Loads status before any of the reads below; the two codes written next are stored in
            // that same store.
            _STATUS_DATA.OnInit(objHttpContext);

            _STATUS_DATA["ZZXUID_CODE"] = UID_CODE;
            _STATUS_DATA["ZZUSQL_CODE"] = "QID02212B";

            ZZEventOpts = _STATUS_DATA["ZZEventOpts"];
            ZZLiveBlock = _STATUS_DATA["ZZLiveBlock"];
            // The language comes from status first; only when that is empty is it taken from the
            // live block below.
            LOGON_LANG = _STATUS_DATA["LOGON_LANG"];
            ZZEventStatus = _STATUS_DATA["ZZEventStatus"];
            ZZEventStage = _STATUS_DATA["ZZEventStage"];
            ZZEventArgs = _STATUS_DATA["ZZEventArgs"];
            ZZVIEW_STATUS_CODE = _STATUS_DATA["ZZVIEW_STATUS_CODE"];
            ZZVIEW_STAGEU_CODE = _STATUS_DATA["ZZVIEW_STAGEU_CODE"];

            // One StreamContext is shared by the converter, permissions, tabs, settings, lookup,
            // options, dependencies, data-defined fields, window and toolbar.
            Trans = new StreamContext(DbName);


            ZZTrace.Debug(ZFILE_NAME, "...123456...---" + ZZLiveBlock);

            XLiveManagement objLiveManagement = XLiveManagement.getInstance();
            objLiveManagement.DbName = DbName;

            // The logon id read from the live block is what the permission check further down is
            // asked about.
            _ZZLOGON_ID = objLiveManagement[ZZLiveBlock].getValue("LOGON_ID");
            if (LOGON_LANG == "")
                LOGON_LANG = objLiveManagement[ZZLiveBlock].getValue("LOGON_LANG");

            _Convert.ZZLiveBlock = ZZLiveBlock;
            _Convert.Trans = Trans;

            _Captions = new ZZCaptions();
            _Captions.DbName = DbName;
            _DocsPermission.Trans = Trans;

            // The tab builder creates the panel set for this screen, and that set replaces the
            // default objWebPanels before it goes to the Window.
            dbTab objTabs = new dbTab();
            objTabs.UID_CODE = UID_CODE;
            objTabs.Trans = Trans;
            objTabs.Create();

            objWebPanels = objTabs.Panels;

            oWindow.AddPanels(objWebPanels);

            oWindow.Trans = Trans;
            oWindow.ZZLiveBlock = ZZLiveBlock;
            oWindow.LOGON_LANG = LOGON_LANG;

            ZZSetting SETTING = new ZZSetting();
            SETTING.Trans = Trans;

            // Captions are loaded here, before any Caption call in the rest of this method.
            _Captions.LoadCaption();


            // The option list starts in VIEW state; when any-column lookup is enabled, it gains
            // that entry and both its status and stage become HIDDEN.
            _WebOption.Name = "Txt_Quick_Field";
            _WebOption.STATUS_CODE = "VIEW";
            _WebOption.VIEW_STATUS_CODE = "VIEW";

            // The setting defaults to "YES", so any-column lookup is on unless the setting says
            // otherwise.
            bool ZZLOOKUP_ANY_COLUMN = SETTING.getBoolean("ZZLOOKUP_ANY_COLUMN", "YES");

            if (ZZLOOKUP_ANY_COLUMN)
            {
                _WebOption.Add("ZZLOOKUP_ANY_COLUMN", _Captions.Caption(UID_CODE, "lbl_ZZLOOKUP_ANY_COLUMN"));
                _WebOption.STATUS_CODE = "HIDDEN";
                _WebOption.VIEW_STAGEU_CODE = "HIDDEN";
            }

            // These column keys match the ones Render joins into the any-column list, so a single
            // option text can be passed straight to the filter.
            _WebOption.Add("PNPCDTM.PN_NET_CODE", _Captions.Caption(UID_CODE, "lbl_PN_NET_CODE"));
            _WebOption.Add("PNPCDTM.PN_P_CODE", _Captions.Caption(UID_CODE, "lbl_PN_P_CODE"));
            _WebOption.Add("PNPCDTM.PN_P_NAME01", _Captions.Caption(UID_CODE, "lbl_PN_P_NAME01"));
            _WebOption.Add("PNPCDTM.PN_P_CLASS", _Captions.Caption(UID_CODE, "lbl_PN_P_CLASS"));
            _WebOption.Add("PNPCDTM.PN_P_RMKS", _Captions.Caption(UID_CODE, "lbl_PN_P_RMKS"));

            // The lookup pairs query code QDD02212B with the option list and is registered on the
            // Window.
            _WebLookup.UGET_CODE = "QDD02212B";
            _WebLookup.Trans = Trans;
            _WebLookup.DbName = DbName;
            _WebLookup.XWebOption = _WebOption;
            oWindow.AddLookUp(_WebLookup);

            XOption objXOption = new XOption();
            objXOption.UID_CODE = UID_CODE;
            objXOption.Trans = Trans;

            XDepend objXDepend = new XDepend();
            objXDepend.UID_CODE = UID_CODE;
            objXDepend.Trans = Trans;

            ZZCDF objZZCDF = new ZZCDF();
            objZZCDF.UID_CODE = UID_CODE;
            objZZCDF.Trans = Trans;

            oXForm = new XForm();
            oXForm.UID_CODE = UID_CODE;

            oXForm.DbName = DbName;
            // Fixed fields use Index 102000 to 106000 and each begins a new line and cell; Length
            // caps input, such as 32 characters for this code.
            objPNPCDTM_PN_NET_CODE.Name = "Txt_PNPCDTM_PN_NET_CODE";
            objPNPCDTM_PN_NET_CODE.OnBlurEvents = "";
            objPNPCDTM_PN_NET_CODE.Length = 32;
            objPNPCDTM_PN_NET_CODE.Height = 0;
            objPNPCDTM_PN_NET_CODE.Decimal_Point = 0;
            objPNPCDTM_PN_NET_CODE.STATUS_CODE = "";
            objPNPCDTM_PN_NET_CODE.Compulsory = false;
            objPNPCDTM_PN_NET_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_PN_NET_CODE");
            objPNPCDTM_PN_NET_CODE.COLSPAN = 1;
            objPNPCDTM_PN_NET_CODE.ROWSPAN = 1;
            objPNPCDTM_PN_NET_CODE.Index = 102000;
            objPNPCDTM_PN_NET_CODE.NEW_LINE = true;
            objPNPCDTM_PN_NET_CODE.NEW_CELL = true;
            objPNPCDTM_PN_NET_CODE.LINE_REVEAL = false;
            oXForm.AddObject(objPNPCDTM_PN_NET_CODE);

            // A browser control under UGET0168A is attached to the network code field, and blur
            // runs RefreshData against the same code.
            objPNPCDTM_PN_NET_CODE.Browser = objPNPCDTM_PN_NET_CODEBrw;
            objPNPCDTM_PN_NET_CODEBrw.UGET_CODE = "UGET0168A";
            objPNPCDTM_PN_NET_CODEBrw.Data_Viewer = "";
            objPNPCDTM_PN_NET_CODEBrw.ACTIVE_FIELD = ".";
            objPNPCDTM_PN_NET_CODE.OnBlurEvents = @"RefreshData('UGET0168A','XREF','Txt_PNPCDTM_PN_NET_CODE');";
            objPNPCDTM_PN_NET_CODE.OnBlurEvents = @"RefreshData('UGET0168A','VIEW','Txt_PNPCDTM_PN_NET_CODE');";
            objPNPCDTM_PN_NET_CODE.UGET_CODE = "UGET0168A";
            objVARIABLE_PN_NET_NAME01.Name = "Txt_VARIABLE_PN_NET_NAME01";
            objVARIABLE_PN_NET_NAME01.OnBlurEvents = "";
            objVARIABLE_PN_NET_NAME01.Length = 40;
            objVARIABLE_PN_NET_NAME01.Height = 0;
            objVARIABLE_PN_NET_NAME01.Decimal_Point = 0;
            objVARIABLE_PN_NET_NAME01.STATUS_CODE = "";
            objVARIABLE_PN_NET_NAME01.Compulsory = false;
            objVARIABLE_PN_NET_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_PN_NET_NAME01");
            objVARIABLE_PN_NET_NAME01.COLSPAN = 1;
            objVARIABLE_PN_NET_NAME01.ROWSPAN = 1;
            objVARIABLE_PN_NET_NAME01.Index = 103000;
            objVARIABLE_PN_NET_NAME01.NEW_LINE = true;
            objVARIABLE_PN_NET_NAME01.NEW_CELL = true;
            objVARIABLE_PN_NET_NAME01.LINE_REVEAL = false;
            oXForm.AddObject(objVARIABLE_PN_NET_NAME01);

            // STATUS_CODE "ADDNEW" on the P code and class differs from "ADDNEW,UPDATE" on the
            // name and remarks, and all three are compulsory.
            objPNPCDTM_PN_P_CODE.Name = "Txt_PNPCDTM_PN_P_CODE";
            objPNPCDTM_PN_P_CODE.OnBlurEvents = "";
            objPNPCDTM_PN_P_CODE.Length = 32;
            objPNPCDTM_PN_P_CODE.Height = 0;
            objPNPCDTM_PN_P_CODE.Decimal_Point = 0;
            objPNPCDTM_PN_P_CODE.STATUS_CODE = "ADDNEW";
            objPNPCDTM_PN_P_CODE.Compulsory = true;
            objPNPCDTM_PN_P_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_PN_P_CODE");
            objPNPCDTM_PN_P_CODE.COLSPAN = 1;
            objPNPCDTM_PN_P_CODE.ROWSPAN = 1;
            objPNPCDTM_PN_P_CODE.Index = 104000;
            objPNPCDTM_PN_P_CODE.NEW_LINE = true;
            objPNPCDTM_PN_P_CODE.NEW_CELL = true;
            objPNPCDTM_PN_P_CODE.LINE_REVEAL = false;
            oXForm.AddObject(objPNPCDTM_PN_P_CODE);

            objPNPCDTM_PN_P_NAME01.Name = "Txt_PNPCDTM_PN_P_NAME01";
            objPNPCDTM_PN_P_NAME01.OnBlurEvents = "";
            objPNPCDTM_PN_P_NAME01.Length = 50;
            objPNPCDTM_PN_P_NAME01.Height = 0;
            objPNPCDTM_PN_P_NAME01.Decimal_Point = 0;
            objPNPCDTM_PN_P_NAME01.STATUS_CODE = "ADDNEW,UPDATE";
            objPNPCDTM_PN_P_NAME01.Compulsory = true;
            objPNPCDTM_PN_P_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_PN_P_NAME01");
            objPNPCDTM_PN_P_NAME01.COLSPAN = 1;
            objPNPCDTM_PN_P_NAME01.ROWSPAN = 1;
            objPNPCDTM_PN_P_NAME01.Index = 105000;
            objPNPCDTM_PN_P_NAME01.NEW_LINE = true;
            objPNPCDTM_PN_P_NAME01.NEW_CELL = true;
            objPNPCDTM_PN_P_NAME01.LINE_REVEAL = false;
            oXForm.AddObject(objPNPCDTM_PN_P_NAME01);

            objPNPCDTM_PN_P_CLASS.Name = "Txt_PNPCDTM_PN_P_CLASS";
            objPNPCDTM_PN_P_CLASS.OnBlurEvents = "";
            objPNPCDTM_PN_P_CLASS.Length = 12;
            objPNPCDTM_PN_P_CLASS.Height = 0;
            objPNPCDTM_PN_P_CLASS.Decimal_Point = 0;
            objPNPCDTM_PN_P_CLASS.STATUS_CODE = "ADDNEW";
            objPNPCDTM_PN_P_CLASS.Compulsory = true;
            objPNPCDTM_PN_P_CLASS.Caption = _Captions.Caption(UID_CODE, "lbl_PN_P_CLASS");
            objPNPCDTM_PN_P_CLASS.COLSPAN = 1;
            objPNPCDTM_PN_P_CLASS.ROWSPAN = 1;
            objPNPCDTM_PN_P_CLASS.Index = 106000;
            objPNPCDTM_PN_P_CLASS.NEW_LINE = true;
            objPNPCDTM_PN_P_CLASS.NEW_CELL = true;
            objPNPCDTM_PN_P_CLASS.LINE_REVEAL = false;
            oXForm.AddObject(objPNPCDTM_PN_P_CLASS);

            objPNPCDTM_PN_P_RMKS.Name = "Txt_PNPCDTM_PN_P_RMKS";
            objPNPCDTM_PN_P_RMKS.OnBlurEvents = "";
            objPNPCDTM_PN_P_RMKS.Length = 80;
            objPNPCDTM_PN_P_RMKS.Height = 0;
            objPNPCDTM_PN_P_RMKS.Decimal_Point = 0;
            objPNPCDTM_PN_P_RMKS.STATUS_CODE = "ADDNEW,UPDATE";
            objPNPCDTM_PN_P_RMKS.Compulsory = false;
            objPNPCDTM_PN_P_RMKS.Caption = _Captions.Caption(UID_CODE, "lbl_PN_P_RMKS");
            objPNPCDTM_PN_P_RMKS.COLSPAN = 1;
            objPNPCDTM_PN_P_RMKS.ROWSPAN = 1;
            // Remarks gets Index 9999999, larger than every fixed field here, and 80 characters of
            // length.
            objPNPCDTM_PN_P_RMKS.Index = 9999999;
            objPNPCDTM_PN_P_RMKS.NEW_LINE = true;
            objPNPCDTM_PN_P_RMKS.NEW_CELL = true;
            objPNPCDTM_PN_P_RMKS.LINE_REVEAL = false;
            oXForm.AddObject(objPNPCDTM_PN_P_RMKS);

            // After Process, each entry of ZZCDFS becomes one control, so the number of added
            // fields depends on that data.
            objZZCDF.Process();
            foreach (VContexts objZZCDF1 in objZZCDF.ZZCDFS)
            {
                AComponent objWebCDF;

                // Type code "D" gives a date box, "L" a check box and "N" a float box; any other
                // code, empty included, gives a text box.
                if (objZZCDF1.getValue("CDF_TP_CODE") == "D")
                    objWebCDF = new WebDateBox();
                else if (objZZCDF1.getValue("CDF_TP_CODE") == "L")
                    objWebCDF = new WebCheckBox();
                else if (objZZCDF1.getValue("CDF_TP_CODE") == "N")
                    objWebCDF = new WebFloatBox();
                else
                    objWebCDF = new WebTextBox();

                // CDF_CODE "X1", for example, gives the control name "Txt_CDF_X1".
                objWebCDF.Name = "Txt_CDF_" + objZZCDF1.getValue("CDF_CODE");
                objWebCDF.Length = objZZCDF1.getInteger("CDF_LENGTH");
                objWebCDF.Height = 1;
                objWebCDF.Decimal_Point = objZZCDF1.getInteger("DECIMAL_POINT");
                objWebCDF.STATUS_CODE = objZZCDF1.getValue("STATUS_CODE");
                // A nullable column yields an optional field, and a non-nullable one yields a
                // compulsory field.
                objWebCDF.Compulsory = !objZZCDF1.getBoolean("COLUMN_NULLABLE");
                // A non-empty LABEL_ID is looked up as a caption; otherwise the raw CDF_NAME01
                // text is shown.
                if (objZZCDF1.getValue("LABEL_ID") != "")
                    objWebCDF.Caption = _Captions.Caption(UID_CODE, objZZCDF1.getValue("LABEL_ID"));
                else
                    objWebCDF.Caption = objZZCDF1.getValue("CDF_NAME01");

                objWebCDF.COLSPAN = 1;
                objWebCDF.ROWSPAN = 1;
                // Data-defined fields take their Index from ORDINAL instead of the fixed 102000 to
                // 106000 values.
                objWebCDF.Index = objZZCDF1.getInteger("ORDINAL");
                objWebCDF.NEW_LINE = true;
                objWebCDF.NEW_CELL = true;
                objWebCDF.LINE_REVEAL = false;
                _ZZCDFElect.Add(objWebCDF);
                oXForm.AddObject(objWebCDF);
            }

            #region -- User Profile --
            // The security codes, stage and audit captions are added only when the logon id has
            // the SECURITY_CODE right for this screen.
            if (_DocsPermission.AccessRight(UID_CODE, _ZZLOGON_ID, "SECURITY_CODE"))
            {
                objPNPCDTM_USECURITY_CODE1.NEW_LINE = true;
                objPNPCDTM_USECURITY_CODE1.Name = "Txt_PNPCDTM_USECURITY_CODE1";
                objPNPCDTM_USECURITY_CODE1.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE1");
                oXForm.AuthObject(objPNPCDTM_USECURITY_CODE1);
                objPNPCDTM_USECURITY_CODE2.Name = "Txt_PNPCDTM_USECURITY_CODE2";
                objPNPCDTM_USECURITY_CODE2.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE2");
                oXForm.AuthObject(objPNPCDTM_USECURITY_CODE2);

                objPNPCDTM_USECURITY_CODE3.NEW_LINE = true;
                objPNPCDTM_USECURITY_CODE3.Name = "Txt_PNPCDTM_USECURITY_CODE3";
                objPNPCDTM_USECURITY_CODE3.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE3");
                oXForm.AuthObject(objPNPCDTM_USECURITY_CODE3);
                objPNPCDTM_USECURITY_CODE4.Name = "Txt_PNPCDTM_USECURITY_CODE4";
                objPNPCDTM_USECURITY_CODE4.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE4");
                oXForm.AuthObject(objPNPCDTM_USECURITY_CODE4);

                objPNPCDTM_USECURITY_CODE5.NEW_LINE = true;
                objPNPCDTM_USECURITY_CODE5.Name = "Txt_PNPCDTM_USECURITY_CODE5";
                objPNPCDTM_USECURITY_CODE5.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE5");
                oXForm.AuthObject(objPNPCDTM_USECURITY_CODE5);
                objPNPCDTM_USECURITY_CODE6.Name = "Txt_PNPCDTM_USECURITY_CODE6";
                objPNPCDTM_USECURITY_CODE6.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE6");
                oXForm.AuthObject(objPNPCDTM_USECURITY_CODE6);

                // NEW_LINE pairs the captions: codes 1 and 2, 3 and 4, 5 and 6, right and stage,
                // then add date and user, then change date and user.
                objPNPCDTM_USECURITY_RIGHT.NEW_LINE = true;
                objPNPCDTM_USECURITY_RIGHT.Name = "Txt_PNPCDTM_USECURITY_RIGHT";
                objPNPCDTM_USECURITY_RIGHT.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_RIGHT");
                oXForm.AuthObject(objPNPCDTM_USECURITY_RIGHT);
                // NEW_LINE false keeps the stage on the same line as the security right; Render
                // sets its text to the current view stage.
                objPNPCDTM_USTAGE_CODE.NEW_LINE = false;
                objPNPCDTM_USTAGE_CODE.Name = "Txt_PNPCDTM_USTAGE_CODE";
                objPNPCDTM_USTAGE_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_USTAGE_CODE");
                oXForm.AuthObject(objPNPCDTM_USTAGE_CODE);

                objPNPCDTM_UZADD_DATE.NEW_LINE = true;
                objPNPCDTM_UZADD_DATE.Name = "Txt_PNPCDTM_UZADD_DATE";
                objPNPCDTM_UZADD_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_DATE");
                oXForm.AuthObject(objPNPCDTM_UZADD_DATE);
                objPNPCDTM_UZADD_USER.Name = "Txt_PNPCDTM_UZADD_USER";
                objPNPCDTM_UZADD_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_USER");
                oXForm.AuthObject(objPNPCDTM_UZADD_USER);

                objPNPCDTM_UZCHG_DATE.NEW_LINE = true;
                objPNPCDTM_UZCHG_DATE.Name = "Txt_PNPCDTM_UZCHG_DATE";
                objPNPCDTM_UZCHG_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_DATE");
                oXForm.AuthObject(objPNPCDTM_UZCHG_DATE);
                objPNPCDTM_UZCHG_USER.Name = "Txt_PNPCDTM_UZCHG_USER";
                objPNPCDTM_UZCHG_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_USER");
                oXForm.AuthObject(objPNPCDTM_UZCHG_USER);
            }

            // Index 102002 places this hidden box between the network code (102000) and its name
            // (103000).
            objDATA_VFS_UXDIR_CODE.Name = "Txt_DATA_VFS_UXDIR_CODE";
            objDATA_VFS_UXDIR_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_UXDIR_CODE");
            objDATA_VFS_UXDIR_CODE.NEW_CELL = true;
            objDATA_VFS_UXDIR_CODE.NEW_LINE = true;
            objDATA_VFS_UXDIR_CODE.Index = 102002;
            objDATA_VFS_UXDIR_CODE.STATUS_CODE = "HIDDEN";
            oXForm.AddObject(objDATA_VFS_UXDIR_CODE);

            // Added on every request, outside the permission check, with its text fixed to the
            // screen code.
            objPNPCDTM_XUID_CODE.NEW_LINE = true;
            objPNPCDTM_XUID_CODE.Name = "Txt_PNPCDTM_XUID_CODE";
            objPNPCDTM_XUID_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_XUID_CODE");
            objPNPCDTM_XUID_CODE.Text = "UID02212B";
            oXForm.AuthObject(objPNPCDTM_XUID_CODE);
            #endregion

            // Dependencies are processed and attached only after every form object has been added.
            objXDepend.Process();
            oXForm.AddXDepend(objXDepend.Depends);

            oWindow.AddWebForm(oXForm);

            #region -- WxfPanel --
            // The list panel shows 15 rows per page over query QID02212B in VIEW state, and gets
            // its own OnInit with the request context.
            _WebCellsPanel.ZZMUKI_EDITION = IXLELIN_EDITION;

            _WebCellsPanel.Name = "Wxf";
            _WebCellsPanel.UID_CODE = UID_CODE;
            _WebCellsPanel.USQL_CODE = "QID02212B";
            _WebCellsPanel.STATUS_CODE = "VIEW";
            _WebCellsPanel.IsRender = true;
            _WebCellsPanel.DbName = DbName;
            _WebCellsPanel.PageSize = 15;
            _WebCellsPanel.OnInit(objHttpContext);
            _WebCellsPanel.WxfLook_Up = true;

            // The list panel is attached only when a query code is set, the same condition Render
            // checks before adding filters.
            if (_WebCellsPanel.USQL_CODE != "")
                oWindow.AddWxfPanel(_WebCellsPanel);
            #endregion

            oWindow.DbName = DbName;
            oWindow.OnInit(objHttpContext);
        }

        /// <summary>
        /// Uses the state that OnInit built. The order is toolbar, view codes, list filters, list
        /// processing, then the Window render.
        /// </summary>
        public void Render(HtmlTextWriter objTextWriter)
        {
            // Shares the list panel's view status and the current stage under panel key
            // "UID02212B".
            objWebPanels.setValue("UID02212B", "view_status", _WebCellsPanel.VIEW_STATUS);
            objWebPanels["UID02212B", "stage"] = ZZVIEW_STAGEU_CODE;

            // The toolbar is built from "UREAD;" for the entity's current data status, and its
            // button set replaces objWebBTNS before it goes to the Window.
            dbToolbar dbToolbar1 = new dbToolbar();
            dbToolbar1.BTNS_CODE = "UREAD;";

            dbToolbar1.UID_CODE = "UID02212B";
            dbToolbar1.Trans = Trans;

            dbToolbar1.DATA_STATUS_CODE = _UID02212BEntity.DATA_STATUS_CODE;
            dbToolbar1.Process();
            this.objWebBTNS = dbToolbar1.XWebBTNS;

            // Function-class buttons are resolved from two codes for the entity's data status.
            ZZBTNS objZZBTNS = new ZZBTNS();
            objZZBTNS.BTNS_CODE = "UID02212B_FUNS;Basic_VFS";
            objZZBTNS.UID_CODE = UID_CODE;
            objZZBTNS.BTN_CLASS_CODE = "FUNS";
            objZZBTNS.Trans = Trans;
            objZZBTNS.DATA_STATUS_CODE = _UID02212BEntity.DATA_STATUS_CODE;
            objZZBTNS.Process();

            if (objZZBTNS.BTNS != null)
            {
            }

            // Print-class buttons are resolved the same way, with the current view stage also
            // taken into account.
            ZZBTNS objZZBTNS2 = new ZZBTNS();
            objZZBTNS2.BTNS_CODE = "ADVANCE;UID02212B";
            objZZBTNS2.UID_CODE = UID_CODE;
            objZZBTNS2.BTN_CLASS_CODE = "PRINT";
            objZZBTNS2.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
            objZZBTNS2.Trans = Trans;
            objZZBTNS2.DATA_STATUS_CODE = _UID02212BEntity.DATA_STATUS_CODE;
            objZZBTNS2.Process();

            if (objZZBTNS2.BTNS != null)
            {
            }

            oWindow.AddToolBar(objWebBTNS);

            objPNPCDTM_USTAGE_CODE.Text = ZZVIEW_STAGEU_CODE;

            // The view codes are written back under the same keys OnInit reads, so the status
            // store and the Window carry the same values.
            _STATUS_DATA["ZZVIEW_STATUS_CODE"] = ZZVIEW_STATUS_CODE;
            _STATUS_DATA["ZZVIEW_STAGEU_CODE"] = ZZVIEW_STAGEU_CODE;

            oWindow.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
            oWindow.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;

            _WebCellsPanel.Trans = Trans;
            _WebCellsPanel.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
            _WebCellsPanel.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
            _WebCellsPanel.ZZEventArgs = ZZEventArgs;
            // The entity's PK_DATA is what the list panel receives as its pointer value.
            _WebCellsPanel.Pointer_Value = _UID02212BEntity.PK_DATA;

            if (_WebCellsPanel.USQL_CODE != "")
            {
                // The list is always restricted to the network code stored in the shared panels
                // under key "UID02212A".
                _WebCellsPanel.AddSimpleWhereClause("PNPCDTM", "PN_NET_CODE", objWebPanels["UID02212A", "XPN_NET_CODE"]);
                if (_WebOption.Text != "" && _WebLookup.Text != "")
                {
                    // Built as
                    // ";PNPCDTM.PN_NET_CODE;PNPCDTM.PN_P_CODE;PNPCDTM.PN_P_NAME01;PNPCDTM.PN_P_CLASS;PNPCDTM.PN_P_RMKS",
                    // with a leading semicolon.
                    string MY_WEBOPTION = "";
                    MY_WEBOPTION += ";" + "PNPCDTM.PN_NET_CODE";

                    MY_WEBOPTION += ";" + "PNPCDTM.PN_P_CODE";

                    MY_WEBOPTION += ";" + "PNPCDTM.PN_P_NAME01";

                    MY_WEBOPTION += ";" + "PNPCDTM.PN_P_CLASS";

                    MY_WEBOPTION += ";" + "PNPCDTM.PN_P_RMKS";

                    ZZTrace.Error(ZFILE_NAME, "lookup_xxxxxx" + _WebOption.Text);

                    // Option text that already holds ";" is passed as a column list;
                    // "ZZLOOKUP_ANY_COLUMN" expands to all five columns; any other text names one
                    // column, so "PNPCDTM.PN_P_CODE" with lookup "A1" adds a plain clause on that
                    // column.
                    if (_WebOption.Text.IndexOf(";") >= 0)
                        _WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", _WebOption.Text, _WebLookup.Text);
                    else if (_WebOption.Text == "ZZLOOKUP_ANY_COLUMN")
                        _WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", MY_WEBOPTION, _WebLookup.Text);
                    else
                        _WebCellsPanel.AddXWhereClause("", _WebOption.Text, _WebLookup.Text);
                }
            }


            // Process runs after every where clause is added, so the filters apply to this render.
            _WebCellsPanel.Process();



            // The Window receives the status store, screen code, empty template, Trans and
            // exceptions before it writes the HTML.
            oWindow.WindowsStatus = _STATUS_DATA;
            oWindow.UID_CODE = "UID02212B";
            oWindow.Template = "";
            oWindow.Trans = Trans;
            oWindow.Exceptions = Exceptions;

            oWindow.Render(objTextWriter);
        }

        #region -- Entity Access Key --
        /// <summary>
        /// Lets a caller swap in the record that setValue and getValue work on, which also changes
        /// the status and key Render reads.
        /// </summary>
        public UID02212BE Entity
        {
            get
            {
                return _UID02212BEntity;
            }

            set
            {
                _UID02212BEntity = value;
            }
        }

        /// <summary>
        /// Reads and writes the lookup control's text directly, which is the search value Render
        /// uses in the filter.
        /// </summary>
        public string ZZLookup
        {
            get
            {
                return _WebLookup.Text;
            }

            set
            {
                _WebLookup.Text = value;
            }
        }

        /// <summary>
        /// Option text chosen for lookup; Render treats it as a column list, the any-column key, or
        /// one column name.
        /// </summary>
        public string ZZWebOption
        {
            get
            {
                return _WebOption.Text;
            }

            set
            {
                _WebOption.Text = value;
            }
        }


        /// <summary>
        /// Replacing this before OnInit has no lasting effect, because OnInit overwrites it with
        /// the tab builder's panels.
        /// </summary>
        public WebPanels ZZPanels
        {
            get
            {
                return objWebPanels;
            }

            set
            {
                objWebPanels = value;
            }
        }

        /// <summary>
        /// OnInit overwrites this with ZZGeneral.DbName(), and that value is what the Trans, form,
        /// lookup and list all use.
        /// </summary>
        public string DbName
        {
            get
            {
                return _DbName;
            }

            set
            {
                _DbName = value;
            }
        }

        /// <summary>
        /// Filled from status in OnInit and used to read the logon id and language from the live
        /// management block.
        /// </summary>
        public string ZZLiveBlock
        {
            get
            {
                return _ZZLiveBlock;
            }

            set
            {
                _ZZLiveBlock = value;
            }
        }

        /// <summary>
        /// Set in OnInit from the live block; it is the id passed to the permission check.
        /// </summary>
        public string ZZLOGON_ID
        {
            get
            {
                return _ZZLOGON_ID;
            }

            set
            {
                _ZZLOGON_ID = value;
            }
        }

        public string ZZEventOpts
        {
            get
            {
                return _ZZEventOpts;
            }

            set
            {
                _ZZEventOpts = value;
            }
        }

        /// <summary>
        /// Read from status in OnInit, then given to the Window and list panel in Render and
        /// written back to status.
        /// </summary>
        public string ZZVIEW_STATUS_CODE
        {
            get
            {
                return _ZZVIEW_STATUS_CODE;
            }

            set
            {
                _ZZVIEW_STATUS_CODE = value;
            }
        }
        #endregion

        public string ZZEventStatus
        {
            get
            {
                return _ZZEventStatus;
            }

            set
            {
                _ZZEventStatus = value;
            }
        }

        public string ZZEventStage
        {
            get
            {
                return _ZZEventStage;
            }

            set
            {
                _ZZEventStage = value;
            }
        }

        /// <summary>
        /// Read from status in OnInit and forwarded to the list panel during Render.
        /// </summary>
        public string ZZEventArgs
        {
            get
            {
                return _ZZEventArgs;
            }

            set
            {
                _ZZEventArgs = value;
            }
        }

        /// <summary>
        /// Status value first, with the live block as the fallback when status is empty; the Window
        /// receives it in OnInit.
        /// </summary>
        public string LOGON_LANG
        {
            get
            {
                return _LOGON_LANG;
            }

            set
            {
                _LOGON_LANG = value;
            }
        }

        public string ATVT_CODE
        {
            get
            {
                return _ATVT_CODE;
            }

            set
            {
                _ATVT_CODE = value;
            }
        }

        /// <summary>
        /// Current view stage: it is shared through panels, shown in the stage caption and given to
        /// the print buttons, Window and list.
        /// </summary>
        public string ZZVIEW_STAGEU_CODE
        {
            get
            {
                return _ZZVIEW_STAGEU_CODE;
            }

            set
            {
                _ZZVIEW_STAGEU_CODE = value;
            }
        }

        /// <summary>
        /// Starts as "NONE"; the toolbars in Render take their status from the entity rather than
        /// from this property.
        /// </summary>
        public string DATA_STATUS_CODE
        {
            get
            {
                return _DATA_STATUS_CODE;
            }
            set
            {
                this._DATA_STATUS_CODE = value;
            }
        }
    }
}
