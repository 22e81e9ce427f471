/*
 * Shared plumbing for the screens. VContexts is a case-insensitive string map that returns "" for
 * missing names, reads query rows, and turns into and out of the '|'-joined Base64 "name=value"
 * form that Spliter parses. ZZGeneral reads the current request and the DbName setting, ZZTrace
 * writes to standard error, LogisticException carries a broken-rule message, and XLiveManagement
 * looks up a session row in ZZLIVE.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using Dot.StreamObject;

namespace Ixlelin.Framework
{
    /// <summary>A row of named values; a missing name reads "".</summary>
    public class VContexts : Dictionary<string, string>
    {
        /// <summary>
        /// Keys ignore case, so "PAGE" and "page" are the same entry, and column names from Load
        /// match whatever casing the caller uses.
        /// </summary>
        public VContexts() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// "new" only hides the Dictionary indexer: code that holds the object as a Dictionary gets
        /// the base indexer, which throws KeyNotFoundException for a missing key.
        /// </summary>
        public new string this[string name]
        {
            get { string _Value; return TryGetValue(name, out _Value) ? _Value : ""; }
            set { base[name] = value; }
        }

        public string getValue(string name)
        {
            return this[name];
        }

        public int getInteger(string name)
        {
            int _Value;
            // Missing or non-numeric values give 0, e.g. "12a" gives 0.
            return int.TryParse(this[name], out _Value) ? _Value : 0;
        }

        public bool getBoolean(string name)
        {
            // Compares after upper-casing, so "yes" and "y" count as true; "on", "" and anything
            // else count as false.
            return new[] { "Y", "YES", "1", "TRUE" }.Contains(this[name].ToUpperInvariant());
        }

        /// <summary>The values as a PK_DATA string (Base64 "name=value" parts joined by '|'), as Spliter reads it.</summary>
        public override string ToString()
        {
            // Example: {PAGE=2} gives "UEFHRT0y", the Base64 of the UTF-8 "PAGE=2"; several
            // entries are joined in dictionary enumeration order.
            return string.Join("|", this.Select(v => ZZGeneral.Base64Encoder(v.Key + "=" + v.Value)));
        }

        /// <summary>
        /// Null or empty text gives an empty VContexts, because Spliter treats null as "" and drops
        /// empty parts.
        /// </summary>
        public static VContexts Parse(string text)
        {
            Spliter _Spliter = new Spliter(text);
            _Spliter.DecodeBase64 = true;
            _Spliter.Split();
            return _Spliter.Values;
        }

        /// <summary>The rows of a query, one VContexts a row: the shared way of reading metadata.</summary>
        public static List<VContexts> Load(StreamContext trans, string sql, params object[] values)
        {
            List<VContexts> _Rows = new List<VContexts>();
            // The using block disposes the reader even when a row throws.
            using (IDataReader _Reader = trans.Command(sql, values).ExecuteReader())
            {
                while (_Reader.Read())
                {
                    VContexts _Row = new VContexts();
                    for (int i = 0; i < _Reader.FieldCount; i++)
                        _Row[_Reader.GetName(i)] = _Reader.IsDBNull(i) ? "" : Convert.ToString(_Reader.GetValue(i));
                    _Rows.Add(_Row);
                }
            }
            return _Rows;
        }
    }

    public class XEventArgs
    {
        public XEventArgs()
        {
            // Every string starts as "" so readers need no null checks; Top stays 0.
            UDEF_CODE = Events = STATUS_CODE = Sender = "";
            Data = new VContexts();
        }

        public string UDEF_CODE { get; set; }

        public string Events { get; set; }

        public string STATUS_CODE { get; set; }

        public string Sender { get; set; }

        public int Top { get; set; }

        public VContexts Data { get; set; }
    }

    /// <summary>A business rule broken: Name is the field, Logistic the message code, Refx the value concerned.</summary>
    public class LogisticException : Exception
    {
        /// <summary>
        /// Example: ("QTY", "ERR_RANGE", "5") gives the message "QTY: ERR_RANGE 5".
        /// </summary>
        public LogisticException(string name, string logistic, string refx) : base(name + ": " + logistic + " " + refx)
        {
            Name = name;
            Logistic = logistic;
            Refx = refx;
        }

        public string Name { get; private set; }

        public string Logistic { get; private set; }

        public string Refx { get; private set; }
    }

    public static class ZZTrace
    {
        /// <summary>
        /// A mutable static that defaults to false, so Debug writes nothing until something sets
        /// it.
        /// </summary>
        public static bool IXLELIN_DEBUG_LOG = false;

        public static void Debug(string file, string text)
        {
            if (IXLELIN_DEBUG_LOG)
                Console.Error.WriteLine("DEBUG " + file + ": " + text);
        }

        public static void Error(string file, string text)
        {
            Console.Error.WriteLine("ERROR " + file + ": " + text);
        }

        public static void Error(string file, Exception error)
        {
            Error(file, error.ToString());
        }
    }

    public static class ZZGeneral
    {
        /// <summary>
        /// Read once when the class is first used; a missing DbName setting gives "".
        /// </summary>
        private static readonly string _DbName = ConfigurationManager.AppSettings["DbName"] ?? "";

        /// <summary>The current request's value of name (query or form), or "".</summary>
        public static string XRequest(string name)
        {
            HttpContext _Context = HttpContext.Current;
            // Outside a request (no HttpContext.Current) this gives ""; otherwise HttpRequest's
            // indexer searches the query string, form, cookies and server variables.
            return _Context == null ? "" : _Context.Request[name] ?? "";
        }

        public static string DbName()
        {
            return _DbName;
        }

        public static string Base64Encoder(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }

    /// <summary>Reads "name=value" parts of a string such as PK_DATA into named values.</summary>
    public class Spliter
    {
        private string _Text;

        public Spliter(string text)
        {
            // Null text is kept as "", so Split then finds nothing.
            _Text = text ?? "";
            Separator = '|';
            Separatorb = '=';
            Values = new VContexts();
        }

        public char Separator { get; set; }

        public char Separatorb { get; set; }

        public bool DecodeBase64 { get; set; }

        public VContexts Values { get; private set; }

        public string this[string name]
        {
            get { return Values[name]; }
        }

        public void Split()
        {
            // Empty parts are dropped, so "a=1||b=2" yields two values.
            foreach (string _Part in _Text.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                string _Pair = _Part;
                if (DecodeBase64)
                {
                    // With DecodeBase64, a part that is not valid Base64 is skipped without error.
                    try { _Pair = Encoding.UTF8.GetString(Convert.FromBase64String(_Part)); }
                    catch (FormatException) { continue; }
                }
                int _At = _Pair.IndexOf(Separatorb);
                // Requiring _At > 0 ignores parts with no '=' or with an empty name; splitting at
                // the first '=' lets the value hold '='; a repeated name keeps its last value.
                if (_At > 0)
                    Values[_Pair.Substring(0, _At)] = _Pair.Substring(_At + 1);
            }
        }
    }

    /// <summary>The users' live blocks (sessions): the ZZLIVE rows.</summary>
    public class XLiveManagement
    {
        /// <summary>
        /// One instance for the whole application, so its DbName is shared by all requests.
        /// </summary>
        private static readonly XLiveManagement _Instance = new XLiveManagement();

        public static XLiveManagement getInstance()
        {
            return _Instance;
        }

        public string DbName { get; set; }

        public VContexts this[string liveBlock]
        {
            get
            {
                // Opens a fresh StreamContext for each lookup, closed in finally even if the query
                // throws; an unknown block gives an empty VContexts, so getValue returns "".
                StreamContext _Trans = new StreamContext(DbName);
                try
                {
                    return VContexts.Load(_Trans, "SELECT * FROM ZZLIVE WHERE LIVE_BLOCK = @p0", liveBlock).FirstOrDefault() ?? new VContexts();
                }
                finally
                {
                    _Trans.Close();
                }
            }
        }
    }
}
