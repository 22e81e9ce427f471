/*
 * Shows one page of the stored query USQL_CODE as an HTML table. OnInit reads the page number from
 * the panel state or a page button, Process checks the user's ACCESS right, builds the SQL through
 * ZZSQLStatement with the added where clauses, skips to the page and reads its rows, and Render
 * writes the table, a Pick button per row and the page buttons. Process must run before Render,
 * since Render only draws what Process stored in _Mappings, _Rows and _NextPage.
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
    /// <summary>The grid: one page of the stored query USQL_CODE, each row with a pick button, and buttons to the pages beside.</summary>
    public class WebCellsPanel
    {
        /// <summary>
        /// Clauses are kept as delegates and applied only in Process, after the statement is built
        /// and before Make, so they must be added before Process runs.
        /// </summary>
        private List<Action<ZZQLite>> _Clauses = new List<Action<ZZQLite>>();
        private List<AttributeMapping> _Mappings = new List<AttributeMapping>();
        /// <summary>
        /// Key is the row's PK_DATA string; value holds the column values in _Mappings order.
        /// </summary>
        private List<KeyValuePair<string, object[]>> _Rows = new List<KeyValuePair<string, object[]>>();
        /// <summary>
        /// True when a row exists past this page; it decides whether Render shows "Next page".
        /// </summary>
        private bool _NextPage;

        public WebCellsPanel()
        {
            Name = UID_CODE = USQL_CODE = STATUS_CODE = Pointer_Value = "";
            PageSize = 15;
            IsRender = true;
            VIEW_STATUS = new VContexts();
        }

        public string ZZMUKI_EDITION { get; set; }

        public string Name { get; set; }

        public string UID_CODE { get; set; }

        public string USQL_CODE { get; set; }

        public string STATUS_CODE { get; set; }

        public bool IsRender { get; set; }

        public bool WxfLook_Up { get; set; }

        public string DbName { get; set; }

        public StreamContext Trans { get; set; }

        public int PageSize { get; set; }

        public string VIEW_STATUS_CODE { get; set; }

        public string VIEW_STAGEU_CODE { get; set; }

        public string ZZEventArgs { get; set; }

        /// <summary>The PK_DATA of the row shown in the form.</summary>
        public string Pointer_Value { get; set; }

        /// <summary>The grid's own state, kept in the panels: PAGE.</summary>
        public VContexts VIEW_STATUS { get; set; }

        /// <summary>
        /// A missing, non-numeric, zero or negative PAGE all read as page 1.
        /// </summary>
        private int Page
        {
            get { return Math.Max(1, VIEW_STATUS.getInteger("PAGE")); }
        }

        /// <summary>Reads the page: the one asked for by a page button, else the one kept in the panels.</summary>
        public void OnInit(HttpContext objHttpContext)
        {
            // The state field is named after UID_CODE, so UID_CODE must be set before OnInit; if
            // the field is absent, Parse gives an empty state and page 1.
            VIEW_STATUS = VContexts.Parse(objHttpContext.Request[UID_CODE + ".view_status"]);
            // A page button's value wins over the kept page; it is stored as text and parsed by
            // Page.
            if (objHttpContext.Request[Name + "_PAGE"] != null)
                VIEW_STATUS["PAGE"] = objHttpContext.Request[Name + "_PAGE"];
        }

        public void AddSimpleWhereClause(string table, string column, string value)
        {
            _Clauses.Add(q => q.AddSimpleWhereClause(table, column, value));
        }

        public void AddXWhereClause(string kind, string column, string value)
        {
            _Clauses.Add(q => q.AddXWhereClause(kind, column, value));
        }

        /// <summary>Reads the page's rows, for a user with the ACCESS right to UID_CODE.</summary>
        public void Process()
        {
            ZZDocsPermission _DocsPermission = new ZZDocsPermission();
            _DocsPermission.Trans = Trans;
            // Without the right Process returns early with _Mappings and _Rows empty, so Render
            // draws an empty header row.
            if (!_DocsPermission.AccessRight(UID_CODE, XLiveManagement.getInstance()[ZZGeneral.XRequest("ZZLiveBlock")].getValue("LOGON_ID"), "ACCESS"))
                return;
            ZZSQLStatement _Statement = new ZZSQLStatement();
            _Statement.Trans = Trans;
            _Statement.UID_CODE = UID_CODE;
            _Statement.ZZLiveBlock = ZZGeneral.XRequest("ZZLiveBlock");
            // Page * PageSize + 1: for page 2 of 15 that is 31, the rows up to the end of this
            // page plus one more, which is the row that sets _NextPage.
            _Statement.Restrict = Page * PageSize + 1;
            _Statement.Process(USQL_CODE);
            // Clauses go in after Process(USQL_CODE) has built oZZQLite and before Make produces
            // the SQL.
            _Clauses.ForEach(c => c(_Statement.oZZQLite));
            _Statement.oZZQLite.Make();
            _Mappings = _Statement.oZZQLite.AttributeMappings;

            ZZCOLUMN _Column = new ZZCOLUMN();
            _Column.Trans = Trans;
            // A single ZZCOLUMN is reused, so PK_COLUMN_BIT is read right after each getDefault
            // call; ToList runs it now, in mapping order.
            List<bool> _Keys = _Mappings.Select(m => { _Column.getDefault(m.TableName, m.ColumnName); return _Column.PK_COLUMN_BIT; }).ToList();
            QueryRows _QueryRows = new QueryRows(Trans);
            _QueryRows.CommandText = _Statement.oZZQLite.SQLStatement;
            _QueryRows.Open();
            // Skips the earlier pages: page 3 of 15 skips 30 rows; it stops early if the rows run
            // out.
            for (int _Skip = (Page - 1) * PageSize; _Skip > 0 && !_QueryRows.EOF; _Skip--)
                _QueryRows.MoveNext();
            for (; !_QueryRows.EOF && _Rows.Count < PageSize; _QueryRows.MoveNext())
            {
                // Values are taken by position, so the SQL's columns must come in the same order
                // as the mappings.
                object[] _Values = _Mappings.Select((m, i) => _QueryRows[i]).ToArray();
                // Only key columns go in: a key ORDER_NO of 42 gives the Base64 of "ORDER_NO=42",
                // several are joined by '|', and a row with no key column gets "". This is the
                // VContexts.ToString form, so VContexts.Parse reads it back.
                string _PK = string.Join("|", _Mappings.Select((m, i) => _Keys[i] ? ZZGeneral.Base64Encoder(m.ColumnName + "=" + _Values[i]) : null).Where(k => k != null));
                _Rows.Add(new KeyValuePair<string, object[]>(_PK, _Values));
            }
            // Any row left after filling the page means another page exists.
            _NextPage = !_QueryRows.EOF;
            _QueryRows.Close();
        }

        public void Render(HtmlTextWriter writer, string viewStatus, ZZCaptions captions)
        {
            // STATUS_CODE defaults to "", which lists no real status, so the grid stays hidden
            // until a caller sets it.
            if (!IsRender || !Html.InStatus(STATUS_CODE, viewStatus))
                return;
            // Header captions come from "lbl_" plus each column name under UID_CODE; the first
            // empty cell heads the Pick column.
            writer.Write("<table class=\"grid\"><tr><th></th>" + string.Concat(_Mappings.Select(m => "<th>" + Html.Text(captions.Caption(UID_CODE, "lbl_" + m.ColumnName)) + "</th>")) + "</tr>\n");
            // The row whose key equals Pointer_Value is marked "pointer". Pick posts
            // RETRIEVE.PICKUP with status VIEW and the row's key as options, which
            // BaseAction.Process turns into OnRetrieve("PICKUP").
            foreach (KeyValuePair<string, object[]> _Row in _Rows)
                writer.Write("<tr" + (_Row.Key == Pointer_Value ? " class=\"pointer\"" : "") + "><td>" + Html.Button("Pick", "RETRIEVE.PICKUP", "VIEW", _Row.Key) + "</td>"
                    + string.Concat(_Row.Value.Select(v => "<td>" + Html.Text(Convert.ToString(v)) + "</td>")) + "</tr>\n");
            writer.Write("</table>\n<div class=\"pages\">Page " + Page);
            if (Page > 1)
                writer.Write(" <button type=\"submit\"" + Html.Attr("name", Name + "_PAGE") + Html.Attr("value", (Page - 1).ToString()) + ">Previous page</button>");
            if (_NextPage)
                writer.Write(" <button type=\"submit\"" + Html.Attr("name", Name + "_PAGE") + Html.Attr("value", (Page + 1).ToString()) + ">Next page</button>");
            writer.Write("</div>");
        }
    }
}
