/*
 * Business objects that read the framework tables through a shared StreamContext. Each one derives
 * from BLogic, whose Rows helper runs a parameterized query and returns the rows as VContexts.
 * Callers set Trans before calling the query methods, and also set ZZLOGON_ID, ZZLiveBlock or
 * UID_CODE where the query uses them. ZZCaptions is the exception: it opens and closes its own
 * connection. ZZSQLStatement ties the pieces together: it fills a ZZQLite with the columns of a
 * stored query, resolves the live block to a logon, and adds one equality clause for each
 * non-empty security code from ZZDataPermission, so that a later call to Make includes them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dot.StreamObject;

namespace Ixlelin.Framework.Business
{
    /// <summary>The base of the business objects: the user's live block and logon, and the context they read through.</summary>
    public class BLogic
    {
        public BLogic()
        {
            // Every identifier starts as an empty string, so the queries that bind them get ''
            // rather than null unless a caller assigns otherwise.
            ZZLiveBlock = ZZLOGON_ID = UID_CODE = "";
        }

        public StreamContext Trans { get; set; }

        public string ZZLiveBlock { get; set; }

        public string ZZLOGON_ID { get; set; }

        public string UID_CODE { get; set; }

        protected List<VContexts> Rows(string sql, params object[] values)
        {
            return VContexts.Load(Trans, sql, values);
        }
    }

    public class ZZDocsPermission : BLogic
    {
        public bool AccessRight(string uid, string logonId, string right)
        {
            // True when at least one permission row matches all three codes; duplicate rows do not
            // change the result.
            return Rows("SELECT 1 FROM ZZDOCS_PERMISSION WHERE UID_CODE = @p0 AND LOGON_ID = @p1 AND RIGHT_CODE = @p2", uid, logonId, right).Count > 0;
        }
    }

    /// <summary>The user's data rights on TABLE_NAME: the security codes a row must carry to be seen, changed or deleted.</summary>
    public class ZZDataPermission : BLogic
    {
        public ZZDataPermission()
        {
            TABLE_NAME = "";
            ACCESS_AUTH = new VContexts();
        }

        public string TABLE_NAME { get; set; }

        public VContexts ACCESS_AUTH { get; private set; }

        public void DataAccessRight()
        {
            ACCESS_AUTH = Auth();
        }

        public void AccessCondition(Condition condition)
        {
            // Reads the permission row afresh instead of using ACCESS_AUTH, so no earlier
            // DataAccessRight call is needed. For each non-empty SECURITY_CODE1 to 6 it adds an
            // equality term on the ZSECURITY_CODE column with the same number. For example, a row
            // with only SECURITY_CODE2 = 'A' yields the single term ZSECURITY_CODE2 = 'A'. Terms
            // in one Condition are AND-ed, so every code that is set must match.
            VContexts _Auth = Auth();
            for (int i = 1; i <= 6; i++)
                if (_Auth.getValue("SECURITY_CODE" + i) != "")
                    condition.Equals("ZSECURITY_CODE" + i, _Auth.getValue("SECURITY_CODE" + i));
        }

        public void UpdateCondition(Condition condition)
        {
            // Updates are limited by the same security codes as reads.
            AccessCondition(condition);
        }

        public void DeleteCondition(Condition condition)
        {
            // Deletes are limited by the same security codes as reads.
            AccessCondition(condition);
        }

        private VContexts Auth()
        {
            // Takes the first row if several match. With none, a new empty VContexts is returned
            // instead of null, so callers read codes without a null check.
            return Rows("SELECT * FROM ZZDATA_PERMISSION WHERE LOGON_ID = @p0 AND TABLE_NAME = @p1", ZZLOGON_ID, TABLE_NAME).FirstOrDefault() ?? new VContexts();
        }
    }

    public class ZZSetting : BLogic
    {
        public string getValue(string code, string defaultValue)
        {
            VContexts _Row = Rows("SELECT SETTING_VALUE FROM ZZSETTING WHERE SETTING_CODE = @p0", code).FirstOrDefault();
            // A missing setting gives defaultValue; a stored row returns its value even when that
            // value is empty.
            return _Row == null ? defaultValue : _Row.getValue("SETTING_VALUE");
        }

        public bool getBoolean(string code, string defaultValue)
        {
            // The comparison with YES is case-sensitive, so 'yes' or 'Y' read as false.
            // defaultValue is a string and follows the same rule.
            return getValue(code, defaultValue) == "YES";
        }
    }

    public class ZZDefault : BLogic
    {
        /// <summary>The value, or the column's default for UID_CODE when the value is empty.</summary>
        public string getDefault(string column, string value)
        {
            if (!string.IsNullOrEmpty(value))
                return value;
            // The default is keyed by both UID_CODE and the column. With no matching row, the
            // original empty or null value is returned unchanged.
            VContexts _Row = Rows("SELECT DEFAULT_VALUE FROM ZZDEFAULT WHERE UID_CODE = @p0 AND COLUMN_NAME = @p1", UID_CODE, column).FirstOrDefault();
            return _Row == null ? value : _Row.getValue("DEFAULT_VALUE");
        }
    }

    public class ZZCaptions
    {
        private VContexts _Captions = new VContexts();

        public string DbName { get; set; }

        public void LoadCaption()
        {
            // Opens its own connection on DbName rather than using a shared Trans. The finally
            // block closes it even when reading fails.
            StreamContext _Trans = new StreamContext(DbName);
            try
            {
                // Keys are the uid and label joined by '|': UID 'ORD' and label 'QTY' give
                // 'ORD|QTY'. A later row with the same key overwrites the earlier one.
                foreach (VContexts _Row in VContexts.Load(_Trans, "SELECT UID_CODE, LABEL_ID, CAPTION FROM ZZCAPTION"))
                    _Captions[_Row["UID_CODE"] + "|" + _Row["LABEL_ID"]] = _Row["CAPTION"];
            }
            finally
            {
                _Trans.Close();
            }
        }

        public string Caption(string uid, string label)
        {
            string _Caption = _Captions[uid + "|" + label];
            // When the lookup yields an empty string, the label itself is shown, so captions
            // appear only after LoadCaption has filled _Captions.
            return _Caption == "" ? label : _Caption;
        }
    }

    public class ZZCOLUMN : BLogic
    {
        public bool PK_COLUMN_BIT { get; private set; }

        /// <summary>Reads what the table holds of the column: PK_COLUMN_BIT tells whether it is part of the key.</summary>
        public void getDefault(string table, string column)
        {
            PK_COLUMN_BIT = Rows("SELECT 1 FROM pragma_table_info(@p0) WHERE name = @p1 AND pk > 0", table, column).Count > 0;
        }
    }

    public class ZZHDKeyLib : BLogic
    {
    }

    /// <summary>Loads a stored query of ZZUSQL into oZZQLite, keeping its rows to the data permission of the live block's user.</summary>
    public class ZZSQLStatement : BLogic
    {
        public int Restrict { get; set; }

        public ZZQLite oZZQLite { get; private set; }

        public void Process(string usqlCode)
        {
            // A fresh ZZQLite is created on each call, so clauses from an earlier Process do not
            // carry over. Restrict is copied here, so setting it later has no effect on this
            // query.
            oZZQLite = new ZZQLite();
            oZZQLite.Restrict = Restrict;
            // Columns follow ORDINAL, which also fixes the column positions used in the ORDER BY
            // that Make writes.
            foreach (VContexts _Row in Rows("SELECT TABLE_NAME, COLUMN_NAME FROM ZZUSQL WHERE USQL_CODE = @p0 ORDER BY ORDINAL", usqlCode))
                oZZQLite.AttributeMappings.Add(new AttributeMapping { TableName = _Row["TABLE_NAME"], ColumnName = _Row["COLUMN_NAME"] });
            ZZDataPermission _DataPermission = new ZZDataPermission();
            _DataPermission.Trans = Trans;
            // Resolves the live block to its logon. An unknown block gives an empty logon, which
            // then matches only permission rows whose LOGON_ID is empty.
            _DataPermission.ZZLOGON_ID = Rows("SELECT LOGON_ID FROM ZZLIVE WHERE LIVE_BLOCK = @p0", ZZLiveBlock).Select(r => r["LOGON_ID"]).FirstOrDefault() ?? "";
            // Each distinct table is checked once. The same _DataPermission object is reused, and
            // ACCESS_AUTH is reloaded for each table.
            foreach (string _Table in oZZQLite.AttributeMappings.Select(m => m.TableName).Distinct())
            {
                _DataPermission.TABLE_NAME = _Table;
                _DataPermission.DataAccessRight();
                // AddSimpleWhereClause skips empty codes, so a table with no permission row adds
                // no restriction.
                for (int i = 1; i <= 6; i++)
                    oZZQLite.AddSimpleWhereClause(_Table, "ZSECURITY_CODE" + i, _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE" + i));
            }
        }
    }

    /// <summary>Builds the SQL of a stored query: its columns, the where clauses added, its row limit.</summary>
    public class ZZQLite
    {
        private List<string> _Wheres = new List<string>();

        public ZZQLite()
        {
            AttributeMappings = new List<AttributeMapping>();
            SQLStatement = "";
        }

        public List<AttributeMapping> AttributeMappings { get; private set; }

        /// <summary>Rows at most; 0 for all.</summary>
        public int Restrict { get; set; }

        public string SQLStatement { get; private set; }

        /// <summary>column = value; an empty value adds nothing.</summary>
        public void AddSimpleWhereClause(string table, string column, string value)
        {
            // The column passes through Condition.Column, which throws unless it is a plain or
            // table-qualified identifier; Literal quotes the value.
            if (value != "")
                _Wheres.Add(Condition.Column(table + "." + column) + " = " + Literal(value));
        }

        /// <summary>column LIKE value anywhere; with "ZZLOOKUP_ANY_COLUMN", any of the ';'-separated columns. Empty adds nothing.</summary>
        public void AddXWhereClause(string kind, string column, string value)
        {
            // For example, kind ZZLOOKUP_ANY_COLUMN, column 'A;;B' and value 'x' give (A LIKE
            // '%x%' OR B LIKE '%x%'). The empty piece left between the doubled separators is
            // dropped.
            string[] _Columns = (kind == "ZZLOOKUP_ANY_COLUMN" ? column.Split(';') : new[] { column }).Where(c => c != "").ToArray();
            if (_Columns.Length == 0 || value == "")
                return;
            _Wheres.Add("(" + string.Join(" OR ", _Columns.Select(c => Condition.Column(c) + " LIKE " + Literal("%" + value + "%"))) + ")");
        }

        public void Make()
        {
            // Each distinct table appears once in FROM and is related to the others only by the
            // where clauses. ORDER BY uses column positions, so two mappings give ORDER BY 1, 2.
            // Restrict 50 appends LIMIT 50.
            SQLStatement = "SELECT " + string.Join(", ", AttributeMappings.Select(m => m.TableName + "." + m.ColumnName))
                + " FROM " + string.Join(", ", AttributeMappings.Select(m => m.TableName).Distinct())
                + (_Wheres.Count == 0 ? "" : " WHERE " + string.Join(" AND ", _Wheres))
                + " ORDER BY " + string.Join(", ", AttributeMappings.Select((m, i) => i + 1))
                + (Restrict > 0 ? " LIMIT " + Restrict : "");
        }

        private static string Literal(string value)
        {
            // Doubles every single quote, so it's becomes 'it''s'.
            return "'" + value.Replace("'", "''") + "'";
        }
    }

    /// <summary>A table of rows declared by AttributeMappings, each row with its PK_DATA.</summary>
    public class Wxf : DataTable
    {
        private DataRow _Row;

        public void XDeclareStart()
        {
            // Reset removes all columns and rows, so each declaration starts from an empty table.
            Reset();
        }

        public void XDeclare(AttributeMapping mapping)
        {
            // The column is named by mapping.Name, which falls back to ColumnName when no Name was
            // set.
            Columns.Add(mapping.Name, typeof(object));
        }

        public void XDeclareFinal()
        {
            // PK_DATA is always the last column, after every declared one.
            Columns.Add("PK_DATA", typeof(string));
        }

        public void AddNew()
        {
            // NewRow gives a detached row with the table's current schema, so every declaration
            // comes first. The indexer and PK_DATA write into this row until Update appends it.
            _Row = NewRow();
        }

        public object this[string name]
        {
            get { return _Row[name]; }
            set { _Row[name] = value; }
        }

        public string PK_DATA
        {
            // Reading requires PK_DATA to be set on the current row first: an unset cell holds
            // DBNull, and the cast throws.
            get { return (string)_Row["PK_DATA"]; }
            set { _Row["PK_DATA"] = value; }
        }

        public void Update()
        {
            // Each AddNew row is appended once. Calling Update again without AddNew would try to
            // add a row that already belongs to the table, and DataTable rejects that.
            Rows.Add(_Row);
        }
    }

    public class XOption : BLogic
    {
    }

    /// <summary>The custom fields of UID_CODE: the ZZCDF rows in order.</summary>
    public class ZZCDF : BLogic
    {
        public List<VContexts> ZZCDFS { get; private set; }

        public void Process()
        {
            // Rows come in ORDINAL order, and the list is replaced on each call.
            ZZCDFS = Rows("SELECT * FROM ZZCDF WHERE UID_CODE = @p0 ORDER BY ORDINAL", UID_CODE);
        }
    }

    /// <summary>The fields of UID_CODE that others depend on: the ZZDEPEND rows.</summary>
    public class XDepend : BLogic
    {
        public List<VContexts> Depends { get; private set; }

        public void Process()
        {
            // The list is replaced on each call.
            Depends = Rows("SELECT * FROM ZZDEPEND WHERE UID_CODE = @p0", UID_CODE);
        }
    }

    /// <summary>The buttons of the ';'-separated sets BTNS_CODE of class BTN_CLASS_CODE (any class when empty); BTNS is null when none.</summary>
    public class ZZBTNS : BLogic
    {
        public ZZBTNS()
        {
            BTNS_CODE = BTN_CLASS_CODE = DATA_STATUS_CODE = VIEW_STAGEU_CODE = "";
        }

        public string BTNS_CODE { get; set; }

        public string BTN_CLASS_CODE { get; set; }

        public string DATA_STATUS_CODE { get; set; }

        public string VIEW_STAGEU_CODE { get; set; }

        public List<VContexts> BTNS { get; private set; }

        public virtual void Process()
        {
            List<VContexts> _Rows = new List<VContexts>();
            // The condition @p1 = '' lets an empty BTN_CLASS_CODE match every class. The sets are
            // queried one by one and their rows appended in BTNS_CODE order, each set ordered by
            // ORDINAL, so 'A;B' gives A's buttons, then B's.
            foreach (string _Code in BTNS_CODE.Split(';').Where(c => c != ""))
                _Rows.AddRange(Rows("SELECT * FROM ZZBTNS WHERE BTNS_CODE = @p0 AND (@p1 = '' OR BTN_CLASS_CODE = @p1) ORDER BY ORDINAL", _Code, BTN_CLASS_CODE));
            BTNS = _Rows.Count == 0 ? null : _Rows;
        }
    }
}
