/*
 * HTML form rendering. AComponent and its subclasses each write one field as an input, textarea,
 * select, check box, hidden value or caption. Whether a field is editable depends on the view
 * status passed to Render, matched against the field's STATUS_CODE. XForm collects the fields, and
 * its Render first sets data on them for that render: an onchange call for fields named in the
 * dependency rows, and, for editable text boxes with a browser, the values of the browser's stored
 * query, read through ZZSQLStatement and ZZQLite. It then writes the visible fields as table rows
 * in Index order, the hidden ones after that table, and the profile fields in a second table.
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
    /// <summary>A field of a form: an HTML input named Name, editable when the view status is one of its STATUS_CODE, hidden when that is HIDDEN.</summary>
    public class AComponent
    {
        public AComponent()
        {
            // Empty strings let Render concatenate without null checks, and let Attributes treat
            // "" as unset.
            Name = Text = OnBlurEvents = OnChangeEvents = STATUS_CODE = Caption = "";
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public string Caption { get; set; }

        public string STATUS_CODE { get; set; }

        public string OnBlurEvents { get; set; }

        /// <summary>Set by the form for a field that others depend on.</summary>
        public string OnChangeEvents { get; set; }

        public int Length { get; set; }

        public int Height { get; set; }

        public int Decimal_Point { get; set; }

        public int COLSPAN { get; set; }

        public int ROWSPAN { get; set; }

        public int Index { get; set; }

        public bool Compulsory { get; set; }

        public bool NEW_LINE { get; set; }

        public bool NEW_CELL { get; set; }

        public bool LINE_REVEAL { get; set; }

        public bool Hidden
        {
            // Only the exact code HIDDEN hides a field; a STATUS_CODE that merely contains HIDDEN
            // among other text does not.
            get { return STATUS_CODE == "HIDDEN"; }
        }

        public bool Editable(string viewStatus)
        {
            return Html.InStatus(STATUS_CODE, viewStatus);
        }

        public virtual void Render(HtmlTextWriter writer, string viewStatus)
        {
            // A hidden field is written as a hidden value alone, without Attributes, so no
            // maxlength, readonly or event handlers are emitted.
            writer.Write(Hidden ? Html.Hidden(Name, Text) : "<input" + Html.Attr("type", InputType) + Html.Attr("name", Name) + Html.Attr("value", Text) + Attributes(viewStatus) + ">");
        }

        protected virtual string InputType
        {
            get { return "text"; }
        }

        protected virtual string Attributes(string viewStatus)
        {
            bool _Editable = Editable(viewStatus);
            // A field that is not editable gets readonly and loses its onblur and onchange
            // handlers, while data-status is written either way. A Length of 0 leaves maxlength
            // off.
            return (Length > 0 ? Html.Attr("maxlength", Length.ToString()) : "") + (_Editable ? "" : " readonly")
                + Html.Attr("data-status", STATUS_CODE)
                + (_Editable && OnBlurEvents != "" ? Html.Attr("onblur", OnBlurEvents) : "")
                + (_Editable && OnChangeEvents != "" ? Html.Attr("onchange", OnChangeEvents) : "");
        }
    }

    public class WebTextBox : AComponent
    {
        public WebBrowser Browser { get; set; }

        public string UGET_CODE { get; set; }

        /// <summary>The values the browser offers: set by the form when the box is editable.</summary>
        public List<string> BrowserValues { get; set; }

        public override void Render(HtmlTextWriter writer, string viewStatus)
        {
            base.Render(writer, viewStatus);
            // The datalist follows the input and is tied to it by the id Name_list, so Name 'CUST'
            // gives 'CUST_list'. Attributes emits the matching list attribute under the same
            // non-null test, so the two always appear together.
            if (BrowserValues != null)
                writer.Write("<datalist" + Html.Attr("id", Name + "_list") + ">" + string.Concat(BrowserValues.Select(v => "<option" + Html.Attr("value", v) + ">")) + "</datalist>");
        }

        protected override string Attributes(string viewStatus)
        {
            return base.Attributes(viewStatus) + (BrowserValues != null ? Html.Attr("list", Name + "_list") : "");
        }
    }

    /// <summary>The browser of a text box: the stored query UGET_CODE whose first column it offers.</summary>
    public class WebBrowser
    {
        public string UGET_CODE { get; set; }

        public string Data_Viewer { get; set; }

        public string ACTIVE_FIELD { get; set; }
    }

    public class WebMemoBox : AComponent
    {
        public override void Render(HtmlTextWriter writer, string viewStatus)
        {
            // The text goes between the tags rather than in a value attribute, and Attributes
            // still supplies maxlength, readonly and events.
            if (Hidden)
                base.Render(writer, viewStatus);
            else
                writer.Write("<textarea" + Html.Attr("name", Name) + Attributes(viewStatus) + ">" + Html.Text(Text) + "</textarea>");
        }
    }

    public class WebDateBox : AComponent
    {
        protected override string InputType
        {
            get { return "date"; }
        }
    }

    public class WebFloatBox : AComponent
    {
        protected override string InputType
        {
            get { return "number"; }
        }

        protected override string Attributes(string viewStatus)
        {
            // The step is one unit of the last decimal place. Decimal_Point 2 gives '0.' + '0' +
            // '1' = 0.01, and 1 gives 0.1. Zero or less gives 1.
            return base.Attributes(viewStatus) + Html.Attr("step", Decimal_Point > 0 ? "0." + new string('0', Decimal_Point - 1) + "1" : "1");
        }
    }

    /// <summary>A check box whose Text is Y when checked.</summary>
    public class WebCheckBox : AComponent
    {
        public override void Render(HtmlTextWriter writer, string viewStatus)
        {
            if (Hidden)
                base.Render(writer, viewStatus);
            else
                writer.Write("<input type=\"checkbox\"" + Html.Attr("name", Name) + " value=\"Y\"" + (Text == "Y" ? " checked" : "")
                    + (Editable(viewStatus) ? "" : " onclick=\"return false\"") + Html.Attr("data-status", STATUS_CODE)
                    + (Editable(viewStatus) && OnChangeEvents != "" ? Html.Attr("onchange", OnChangeEvents) : "") + ">");
        }
    }

    public class WebHideBox : AComponent
    {
        public override void Render(HtmlTextWriter writer, string viewStatus)
        {
            // Always written as a hidden value, whatever the view status or STATUS_CODE.
            writer.Write(Html.Hidden(Name, Text));
        }
    }

    /// <summary>A caption showing its Text.</summary>
    public class WebCaption : AComponent
    {
        public override void Render(HtmlTextWriter writer, string viewStatus)
        {
            // A span is not a form control, so the caption's text is not posted.
            writer.Write("<span" + Html.Attr("id", Name) + ">" + Html.Text(Text) + "</span>");
        }
    }

    /// <summary>The column choice of the lookup; with STATUS_CODE HIDDEN its first option is posted as a hidden value.</summary>
    public class WebOption : AComponent
    {
        private List<KeyValuePair<string, string>> _Options = new List<KeyValuePair<string, string>>();

        public string VIEW_STATUS_CODE { get; set; }

        public string VIEW_STAGEU_CODE { get; set; }

        public void Add(string value, string caption)
        {
            _Options.Add(new KeyValuePair<string, string>(value, caption));
        }

        public override void Render(HtmlTextWriter writer, string viewStatus)
        {
            if (Hidden)
            {
                // FirstOrDefault gives null when no option was added.
                writer.Write(Html.Hidden(Name, _Options.Select(o => o.Key).FirstOrDefault()));
                return;
            }
            writer.Write("<select" + Html.Attr("name", Name) + ">");
            foreach (KeyValuePair<string, string> _Option in _Options)
                writer.Write("<option" + Html.Attr("value", _Option.Key) + (_Option.Key == Text ? " selected" : "") + ">" + Html.Text(_Option.Value) + "</option>");
            writer.Write("</select>");
        }
    }

    /// <summary>The lookup box: the text to look for, and the column choice XWebOption.</summary>
    public class WebLookup : AComponent
    {
        public WebLookup()
        {
            // The default name of the search input, under which the search text is posted.
            Name = "Txt_Quick_Search";
        }

        public string UGET_CODE { get; set; }

        public StreamContext Trans { get; set; }

        public string DbName { get; set; }

        public WebOption XWebOption { get; set; }

        /// <summary>
        /// This is a separate overload, not an override. A call through AComponent's Render(writer,
        /// viewStatus) writes the base input and leaves out the column choice. Here the input
        /// carries no readonly or events.
        /// </summary>
        public void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"lookup\">");
            if (XWebOption != null)
                XWebOption.Render(writer, "VIEW");
            writer.Write("<input type=\"text\"" + Html.Attr("name", Name) + Html.Attr("value", Text) + "></div>\n");
        }
    }

    /// <summary>The form: its fields in Index order with their captions (compulsory ones marked), then the profile captions.</summary>
    public class XForm
    {
        private List<AComponent> _Auths = new List<AComponent>();
        private List<VContexts> _Depends = new List<VContexts>();

        public XForm()
        {
            Objects = new List<AComponent>();
        }

        public string UID_CODE { get; set; }

        public string DbName { get; set; }

        public List<AComponent> Objects { get; private set; }

        public void AddObject(AComponent component)
        {
            Objects.Add(component);
        }

        public void AuthObject(AComponent component)
        {
            // Profile fields are written in the second table, in the order added.
            _Auths.Add(component);
        }

        public void AddXDepend(List<VContexts> depends)
        {
            // Replaces any earlier list rather than appending to it.
            _Depends = depends;
        }

        public void Render(HtmlTextWriter writer, string viewStatus, StreamContext trans)
        {
            writer.Write("<table class=\"form\">\n");
            foreach (AComponent _Object in Objects.OrderBy(o => o.Index))
            {
                // Any dependency row whose DEPEND_NAME equals the field's name makes the field
                // call RefreshData on change, overwriting any OnChangeEvents set before.
                // Attributes still drops the handler when the field is not editable in this view
                // status.
                if (_Depends.Any(d => d["DEPEND_NAME"] == _Object.Name))
                    _Object.OnChangeEvents = Html.Call("RefreshData", "", viewStatus, _Object.Name) + ";";
                WebTextBox _TextBox = _Object as WebTextBox;
                // Browser values are fetched only for editable text boxes, with one query for each
                // such box on every render.
                if (_TextBox != null && _TextBox.Browser != null && _TextBox.Editable(viewStatus))
                    _TextBox.BrowserValues = BrowserValues(trans, _TextBox.Browser.UGET_CODE);
                // Hidden fields get no caption row; they are written after the table.
                if (_Object.Hidden || _Object is WebHideBox)
                    continue;
                writer.Write("<tr><th>" + Html.Text(_Object.Caption) + (_Object.Compulsory ? " *" : "") + "</th><td>");
                _Object.Render(writer, viewStatus);
                writer.Write("</td></tr>\n");
            }
            writer.Write("</table>\n");
            // A WebHideBox always renders as hidden even when its STATUS_CODE is not HIDDEN, so it
            // is matched by type as well.
            foreach (AComponent _Object in Objects.Where(o => o.Hidden || o is WebHideBox))
                _Object.Render(writer, viewStatus);
            writer.Write("\n<table class=\"profile\">\n");
            foreach (AComponent _Auth in _Auths)
            {
                writer.Write("<tr><th>" + Html.Text(_Auth.Caption) + "</th><td>");
                _Auth.Render(writer, viewStatus);
                writer.Write("</td></tr>\n");
            }
            writer.Write("</table>\n");
        }

        private static List<string> BrowserValues(StreamContext trans, string ugetCode)
        {
            // Runs the stored query restricted by the data permissions of the live block named in
            // the request. Restrict and Top stay 0, so every row is read. Only the first column is
            // kept, as text; Convert.ToString turns DBNull into "".
            ZZSQLStatement _Statement = new ZZSQLStatement();
            _Statement.Trans = trans;
            _Statement.ZZLiveBlock = ZZGeneral.XRequest("ZZLiveBlock");
            _Statement.Process(ugetCode);
            _Statement.oZZQLite.Make();
            QueryRows _Rows = new QueryRows(trans);
            _Rows.CommandText = _Statement.oZZQLite.SQLStatement;
            List<string> _Values = new List<string>();
            for (_Rows.Open(); !_Rows.EOF; _Rows.MoveNext())
                _Values.Add(Convert.ToString(_Rows[0]));
            _Rows.Close();
            return _Values;
        }
    }
}
