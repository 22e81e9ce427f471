/*
 * Gives each test its own database, built from schema.sql in a fresh temporary folder, and drives
 * the UID02212BUI page through simulated requests. The constructor makes the folder, points
 * DataDirectory at it and runs the schema, and Dispose deletes the folder. Request builds an
 * HttpContext from a query string and calls OnInit, Process and Render in that order, returning
 * the rendered HTML. Fields, Value, Errors, Span and Rows read that HTML back, so Click and Post
 * can replay a form submission from the previous response. Tests run one at a time because
 * DataDirectory is held on the shared AppDomain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.UserPanel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A database made from schema.sql in a temporary folder, and the page UID02212B driven as the page handler drives it.</summary>
public abstract class Page : IDisposable
{
    /// <summary>
    /// The GUID in "N" format, 32 hex digits with no hyphens, makes the folder unique for each test
    /// instance.
    /// </summary>
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "ixlelin-" + Guid.NewGuid().ToString("N"));

    protected Page()
    {
        Directory.CreateDirectory(_Folder);
        // This is set before Sql runs on the next line, because that call is the first to open
        // ZZGeneral.DbName().
        AppDomain.CurrentDomain.SetData("DataDirectory", _Folder + "/");
        Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
    }

    public void Dispose()
    {
        Directory.Delete(_Folder, true);
    }

    protected void Sql(string sql)
    {
        // A new context is opened and closed on every call, so no transaction spans two Sql or
        // Scalar calls.
        StreamContext _Trans = new StreamContext(ZZGeneral.DbName());
        _Trans.Command(sql).ExecuteNonQuery();
        _Trans.Close();
    }

    protected object Scalar(string sql)
    {
        StreamContext _Trans = new StreamContext(ZZGeneral.DbName());
        // The provider's raw value comes back unconverted, so callers compare against its own
        // type. For example, COUNT(*) is compared as 0L.
        object _Value = _Trans.Command(sql).ExecuteScalar();
        _Trans.Close();
        return _Value;
    }

    /// <summary>One request: OnInit, Process, Render of UID02212BUI, the fields given as the request's values.</summary>
    protected static string Request(IDictionary<string, string> fields)
    {
        // Every field is URL-encoded and joined into the query string. For example, {ZZLiveBlock:
        // LB-MANAGER} becomes "ZZLiveBlock=LB-MANAGER". The page therefore receives all values
        // through the request, never through a form body.
        Context(string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
        UID02212BUI _Action = new UID02212BUI();
        // The order is required: OnInit reads the request, Process handles the event, and Render
        // writes the result.
        _Action.OnInit(HttpContext.Current);
        _Action.Process();
        StringWriter _Html = new StringWriter();
        _Action.Render(new HtmlTextWriter(_Html));
        return _Html.ToString();
    }

    /// <summary>The current request, as the web host (with web/Web.config) makes it.</summary>
    private static void Context(string query)
    {
        // Response output goes to a StringWriter that is discarded; only Render's HTML is
        // inspected.
        HttpContext.Current = new HttpContext(new HttpRequest("UID02212B.aspx", "http://localhost/UID02212B.aspx", query), new HttpResponse(new StringWriter()));
    }

    protected static string Open(string liveBlock, string net)
    {
        // No ZZEventArgs is sent, so Process handles the request as a retrieve with an empty
        // defined code.
        return Request(new Dictionary<string, string> { { "ZZLiveBlock", liveBlock }, { "UID02212A.XPN_NET_CODE", net } });
    }

    /// <summary>The fields the page posts: name to value, and name to data-status.</summary>
    protected static Dictionary<string, string> Fields(string html, Dictionary<string, string> statuses = null)
    {
        Dictionary<string, string> _Fields = new Dictionary<string, string>();
        // The input pattern needs the attributes in the order type, name, value. Groups 2–4
        // capture an input and groups 5–7 a textarea. Only one side matches, so joining the two
        // sides picks the matched one. A later field with the same name overwrites an earlier one.
        foreach (Match _Input in Regex.Matches(html, "<input type=\"(\\w+)\" name=\"([^\"]*)\" value=\"([^\"]*)\"([^>]*)>|<textarea name=\"([^\"]*)\"([^>]*)>([^<]*)</textarea>"))
        {
            string _Name = HttpUtility.HtmlDecode(_Input.Groups[2].Value + _Input.Groups[5].Value);
            _Fields[_Name] = HttpUtility.HtmlDecode(_Input.Groups[3].Value + _Input.Groups[7].Value);
            // The data-status value is searched for only among the attributes that follow the
            // value.
            Match _Status = Regex.Match(_Input.Groups[4].Value + _Input.Groups[6].Value, "data-status=\"([^\"]*)\"");
            if (statuses != null && _Status.Success)
                statuses[_Name] = _Status.Groups[1].Value;
        }
        return _Fields;
    }

    protected static string Value(string html, string name)
    {
        string _Value;
        return Fields(html).TryGetValue(name, out _Value) ? _Value : null;
    }

    /// <summary>Posts the page's fields as the button's onclick sets them (the nth button of that caption); DEFAULT first empties the fields editable in the new status.</summary>
    protected static string Click(string html, string caption, int nth = 0, params string[] changes)
    {
        // This picks the nth button with the given caption. For example, nth 2 selects the third
        // grid row's Pick button.
        Match _Call = Regex.Matches(html, "<button type=\"submit\" onclick=\"ZZEvent\\(([^\"]*)\\)\">" + caption + "</button>")[nth];
        // For onclick="ZZEvent('RETRIEVE.NEXT','VIEW','')", HTML-decoding, splitting on commas and
        // trimming quotes gives RETRIEVE.NEXT, VIEW and an empty string.
        string[] _Args = HttpUtility.HtmlDecode(_Call.Groups[1].Value).Split(',').Select(a => Regex.Unescape(a.Trim('\''))).ToArray();
        return Post(html, _Args[0], _Args[1], _Args[2], changes);
    }

    protected static string Post(string html, string args, string status, string opts, params string[] changes)
    {
        Dictionary<string, string> _Statuses = new Dictionary<string, string>();
        Dictionary<string, string> _Fields = Fields(html, _Statuses);
        // For a DEFAULT event, a field whose data-status list, such as "ADDNEW,UPDATE", contains
        // the new status is emptied before posting.
        if (args == "DEFAULT")
            foreach (KeyValuePair<string, string> _Status in _Statuses.Where(s => s.Value.Split(',').Contains(status)))
                _Fields[_Status.Key] = "";
        _Fields["ZZEventArgs"] = args;
        _Fields["ZZEventStatus"] = status;
        _Fields["ZZEventOpts"] = opts;
        // The changes are name/value pairs and are applied last, so they override both the page's
        // values and the event fields.
        for (int i = 0; i < changes.Length; i += 2)
            _Fields[changes[i]] = changes[i + 1];
        return Request(_Fields);
    }

    protected static string[] Errors(string html)
    {
        return Regex.Matches(html, "<li>([^<]*)</li>").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
    }

    protected static string Span(string html, string id)
    {
        // If no span has that id, the failed match yields "" rather than null.
        return HttpUtility.HtmlDecode(Regex.Match(html, "<span id=\"" + id + "\">([^<]*)</span>").Groups[1].Value);
    }

    /// <summary>The model on its own context, for the user logonId and its live block.</summary>
    protected static UID02212BM Model(string logonId)
    {
        UID02212BM _Model = new UID02212BM();
        _Model.Trans = new StreamContext(ZZGeneral.DbName());
        _Model.ZZLOGON_ID = logonId;
        // The "LB-" prefix matches the live-block values that Open passes. Initialize runs only
        // after the context, logon id and live block are set.
        _Model.ZZLiveBlock = "LB-" + logonId;
        _Model.Initialize();
        return _Model;
    }

    /// <summary>The entity's errors as "field code".</summary>
    protected static string[] Codes(UID02212BE entity)
    {
        // Each error reads as, for example, "PN_P_CODE DataNotFd".
        return entity.Exceptions.Select(e => e.Name + " " + e.Logistic).ToArray();
    }

    protected static int Rows(string html)
    {
        // Each grid row renders one Pick button, so counting the buttons counts the rows.
        return Regex.Matches(html, ">Pick</button>").Count;
    }
}
