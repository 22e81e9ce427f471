/*
 * Builds the HTML page of a screen. Html holds encoding and small markup helpers, WebPanels
 * carries the tabs' state between posts as hidden "UID.key" fields, dbTab and dbToolbar load the
 * tab list and the buttons, and Window puts it all in one form. A caller adds the parts to Window,
 * calls OnInit to load posted values, and calls Render last, which writes the status fields,
 * panels, errors, toolbar, lookup, form and grid in that order and then closes Trans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;

namespace Ixlelin.Framework.UI
{
    internal static class Html
    {
        public static string Attr(string name, string value)
        {
            // Null becomes an empty attribute value; the value is HTML-attribute encoded.
            return " " + name + "=\"" + HttpUtility.HtmlAttributeEncode(value ?? "") + "\"";
        }

        public static string Text(string text)
        {
            return HttpUtility.HtmlEncode(text ?? "");
        }

        /// <summary>A call of the page's script function, its arguments as JavaScript strings.</summary>
        public static string Call(string function, params string[] values)
        {
            // Call("ZZEvent", "RETRIEVE.PICKUP", "VIEW", "a'b") gives
            // ZZEvent('RETRIEVE.PICKUP','VIEW','a\'b'); each argument is JavaScript-escaped, and
            // Attr then HTML-encodes the whole call.
            return function + "(" + string.Join(",", values.Select(v => "'" + HttpUtility.JavaScriptStringEncode(v) + "'")) + ")";
        }

        /// <summary>A submit button whose onclick sets the event fields.</summary>
        public static string Button(string caption, string args, string status, string opts)
        {
            // The onclick only fills the event fields; because it is a submit button, the form
            // posts right after.
            return "<button type=\"submit\"" + Attr("onclick", Call("ZZEvent", args, status, opts)) + ">" + Text(caption) + "</button>";
        }

        /// <summary>Whether the comma-separated status codes list the view status.</summary>
        public static bool InStatus(string statusCodes, string viewStatus)
        {
            // The match is exact and case-sensitive, without trimming: "VIEW, EDIT" has the item "
            // EDIT", which does not match "EDIT".
            return statusCodes.Split(',').Contains(viewStatus);
        }

        public static string Hidden(string name, string value)
        {
            return "<input type=\"hidden\"" + Attr("name", name) + Attr("value", value) + ">";
        }
    }

    /// <summary>The values of the window's tabs (panels), kept on the page as fields named "UID.key".</summary>
    public class WebPanels
    {
        private VContexts _Values = new VContexts();

        public WebPanels()
        {
            Uids = new List<string>();
        }

        public List<string> Uids { get; set; }

        /// <summary>
        /// Values live under "uid.key" in a case-insensitive VContexts, and a missing one reads "".
        /// </summary>
        public string this[string uid, string key]
        {
            get { return _Values[uid + "." + key]; }
            set { _Values[uid + "." + key] = value; }
        }

        public void setValue(string uid, string key, VContexts value)
        {
            // Stores the VContexts as its PK_DATA string; getVContexts parses it back.
            this[uid, key] = value.ToString();
        }

        public VContexts getVContexts(string uid, string key)
        {
            return VContexts.Parse(this[uid, key]);
        }

        public void OnInit(HttpRequest request)
        {
            // Keeps only names that begin with a listed uid and a dot, so Uids must be set first,
            // as dbTab.Create does. The value comes from the request's combined lookup, which
            // checks the query string before the form.
            foreach (string _Name in request.QueryString.AllKeys.Concat(request.Form.AllKeys))
                if (_Name != null && Uids.Any(u => _Name.StartsWith(u + ".")))
                    _Values[_Name] = request[_Name];
        }

        public void Render(HtmlTextWriter writer)
        {
            // Every kept value is written back as a hidden field, which is how panel state
            // survives from one post to the next.
            foreach (KeyValuePair<string, string> _Value in _Values)
                writer.Write(Html.Hidden(_Value.Key, _Value.Value));
        }
    }

    /// <summary>Makes the panels of UID_CODE's window, one for each of its tabs (ZZTAB).</summary>
    public class dbTab : BLogic
    {
        public WebPanels Panels { get; private set; }

        public void Create()
        {
            Panels = new WebPanels();
            // One panel uid for each ZZTAB row of UID_CODE.
            Panels.Uids = Rows("SELECT TAB_UID_CODE FROM ZZTAB WHERE UID_CODE = @p0", UID_CODE).Select(r => r["TAB_UID_CODE"]).ToList();
        }
    }

    /// <summary>The toolbar: the buttons of BTNS_CODE as XWebBTNS.</summary>
    public class dbToolbar : ZZBTNS
    {
        public WebBTNS XWebBTNS { get; private set; }

        public override void Process()
        {
            // base.Process loads BTNS; a null result becomes an empty list, so rendering never
            // meets null.
            base.Process();
            XWebBTNS = new WebBTNS();
            XWebBTNS.Buttons = BTNS ?? new List<VContexts>();
        }
    }

    public class WebBTNS
    {
        public WebBTNS()
        {
            Buttons = new List<VContexts>();
        }

        public List<VContexts> Buttons { get; set; }

        /// <summary>The buttons allowed in the view status (their STATUS_CODE lists it).</summary>
        public void Render(HtmlTextWriter writer, string viewStatus)
        {
            writer.Write("<div class=\"toolbar\">");
            // A button shows only if its STATUS_CODE list holds the view status; it posts
            // EVENT_ARGS and EVENT_STATUS with empty options.
            foreach (VContexts _Button in Buttons.Where(b => Html.InStatus(b["STATUS_CODE"], viewStatus)))
                writer.Write(Html.Button(_Button["CAPTION"], _Button["EVENT_ARGS"], _Button["EVENT_STATUS"], ""));
            writer.Write("</div>");
        }
    }

    /// <summary>One HTML page for a screen: its status, panels, errors, toolbar, lookup, form and grid.</summary>
    public class Window
    {
        /// <summary>
        /// ZZEvent sets the hidden event fields before the submit. For 'DEFAULT' it first clears
        /// every element whose data-status list contains the status s. RefreshData ignores its
        /// arguments and posts DEFAULT with the current view status.
        /// </summary>
        private const string Script = "function ZZEvent(a,s,o){var f=document.forms[0];if(a=='DEFAULT')for(var i=0;i<f.elements.length;i++){"
            + "var e=f.elements[i],c=e.getAttribute('data-status');if(c&&(','+c+',').indexOf(','+s+',')>=0)e.value='';}"
            + "f.ZZEventArgs.value=a;f.ZZEventStatus.value=s;f.ZZEventOpts.value=o;}"
            + "function RefreshData(u,s,n){var f=document.forms[0];f.ZZEventArgs.value='DEFAULT';f.ZZEventStatus.value=f.ZZVIEW_STATUS_CODE.value;f.submit();}";

        /// <summary>
        /// These are written back empty on each render, so a past event is not posted again unless
        /// a button sets it.
        /// </summary>
        private static readonly string[] EventFields = { "ZZEventArgs", "ZZEventOpts", "ZZEventStatus", "ZZEventStage" };

        /// <summary>
        /// The panels and toolbar start out empty so Render works without AddPanels or AddToolBar;
        /// the lookup, form and grid stay null and are skipped when not added.
        /// </summary>
        private WebPanels _Panels = new WebPanels();
        private WebLookup _Lookup;
        private XForm _Form;
        private WebCellsPanel _Wxf;
        private WebBTNS _Toolbar = new WebBTNS();

        public Window()
        {
            Exceptions = new List<LogisticException>();
            WindowsStatus = new XStatus();
            VIEW_STATUS_CODE = VIEW_STAGEU_CODE = UID_CODE = "";
        }

        public StreamContext Trans { get; set; }

        public string DbName { get; set; }

        public string ZZLiveBlock { get; set; }

        public string LOGON_LANG { get; set; }

        public string UID_CODE { get; set; }

        public string Template { get; set; }

        public string VIEW_STATUS_CODE { get; set; }

        public string VIEW_STAGEU_CODE { get; set; }

        public XStatus WindowsStatus { get; set; }

        public List<LogisticException> Exceptions { get; set; }

        public void AddPanels(WebPanels panels)
        {
            _Panels = panels;
        }

        public void AddLookUp(WebLookup lookup)
        {
            _Lookup = lookup;
        }

        public void AddWebForm(XForm form)
        {
            _Form = form;
        }

        public void AddWxfPanel(WebCellsPanel wxf)
        {
            _Wxf = wxf;
        }

        public void AddToolBar(WebBTNS toolbar)
        {
            _Toolbar = toolbar;
        }

        /// <summary>Fills the fields, the lookup and the panels from the posted values.</summary>
        public void OnInit(HttpContext objHttpContext)
        {
            HttpRequest _Request = objHttpContext.Request;
            if (_Form != null)
                foreach (AComponent _Object in _Form.Objects)
                    _Object.Text = _Request[_Object.Name] ?? _Object.Text;
            if (_Lookup != null)
            {
                // Unlike the form fields, the lookup and its option are cleared when not posted.
                _Lookup.Text = _Request[_Lookup.Name] ?? "";
                if (_Lookup.XWebOption != null)
                    _Lookup.XWebOption.Text = _Request[_Lookup.XWebOption.Name] ?? "";
            }
            _Panels.OnInit(_Request);
        }

        public void Render(HtmlTextWriter writer)
        {
            // An empty view status is treated as "VIEW" for the toolbar, form and grid.
            string _Status = VIEW_STATUS_CODE == "" ? "VIEW" : VIEW_STATUS_CODE;
            ZZCaptions _Captions = new ZZCaptions();
            _Captions.DbName = DbName;
            // Captions are loaded again on every render.
            _Captions.LoadCaption();
            writer.Write("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + Html.Text(_Captions.Caption(UID_CODE, "lbl_" + UID_CODE))
                + "</title><script>" + Script + "</script></head><body><h1>" + Html.Text(_Captions.Caption(UID_CODE, "lbl_" + UID_CODE)) + "</h1>\n");
            // Posts back to UID_CODE.aspx, which XHandler runs as the action UID_CODE + "UI".
            writer.Write("<form method=\"post\"" + Html.Attr("action", UID_CODE + ".aspx") + ">\n");
            foreach (KeyValuePair<string, string> _Value in WindowsStatus)
                writer.Write(Html.Hidden(_Value.Key, EventFields.Contains(_Value.Key) ? "" : _Value.Key == "IsPostBack" ? "YES" : _Value.Value));
            _Panels.Render(writer);
            writer.Write("\n<ul class=\"errors\">");
            foreach (LogisticException _Error in Exceptions)
                writer.Write("<li>" + Html.Text(_Captions.Caption(UID_CODE, "lbl_" + _Error.Name) + " " + _Captions.Caption(UID_CODE, _Error.Logistic)
                    + (_Error.Refx == "" ? "" : ": " + _Error.Refx)) + "</li>");
            writer.Write("</ul>\n");
            _Toolbar.Render(writer, _Status);
            if (_Lookup != null)
                _Lookup.Render(writer);
            if (_Form != null)
                _Form.Render(writer, _Status, Trans);
            if (_Wxf != null)
                _Wxf.Render(writer, _Status, _Captions);
            writer.Write("\n</form></body></html>\n");
            // Flushes and then closes Trans, so Render must be the last step that uses the
            // transaction.
            writer.Flush();
            if (Trans != null)
                Trans.Close();
        }
    }
}
