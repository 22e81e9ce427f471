using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dot.StreamObject
{
    public class CriteriaRetrieve
    {
        private Condition _Root;

        public CriteriaRetrieve(Type entityType)
        {
            EntityType = entityType;
            Orders = new List<string>();
        }

        public Type EntityType { get; private set; }

        /// <summary>Rows read at most; 0 reads them all.</summary>
        public int Top { get; set; }

        public List<string> Orders { get; private set; }

        public Condition Root
        {
            get { return _Root ?? (_Root = new Condition()); }
        }

        public Condition NewCondition()
        {
            return Root;
        }

        public void OrderBy(string column, bool asc)
        {
            Orders.Add(Condition.Column(column) + (asc ? " ASC" : " DESC"));
        }
    }

    /// <summary>Terms AND-ed together; the child groups made by NewCondition are OR-ed, and that group is AND-ed with the terms.</summary>
    public class Condition
    {
        private List<KeyValuePair<string, object>> _Terms = new List<KeyValuePair<string, object>>();
        private List<Condition> _Children = new List<Condition>();

        /// <summary>A column name, table-qualified or not, as it may stand in SQL.</summary>
        public static string Column(string column)
        {
            if (!Regex.IsMatch(column, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$"))
                throw new ArgumentException("Not a column name: " + column);
            return column;
        }

        public Condition NewCondition()
        {
            Condition _Child = new Condition();
            _Children.Add(_Child);
            return _Child;
        }

        public void Equals(string column, object value)
        {
            _Terms.Add(new KeyValuePair<string, object>(Column(column) + " = ", value));
        }

        public void GreaterThan(string column, object value)
        {
            _Terms.Add(new KeyValuePair<string, object>(Column(column) + " > ", value));
        }

        public void LessThan(string column, object value)
        {
            _Terms.Add(new KeyValuePair<string, object>(Column(column) + " < ", value));
        }

        /// <summary>column LIKE '%data%'; an empty column name adds nothing.</summary>
        public void Expression(string column, string data)
        {
            if (column != "")
                _Terms.Add(new KeyValuePair<string, object>(Column(column) + " LIKE ", "%" + data + "%"));
        }

        /// <summary>The SQL of this condition, its values added to values as @pN; "" when it holds nothing.</summary>
        public string Sql(List<object> values)
        {
            List<string> _Parts = new List<string>();
            foreach (KeyValuePair<string, object> _Term in _Terms)
            {
                _Parts.Add(_Term.Key + "@p" + values.Count);
                values.Add(_Term.Value);
            }
            List<string> _Group = _Children.Select(c => c.Sql(values)).Where(s => s != "").ToList();
            if (_Group.Count > 0)
                _Parts.Add("(" + string.Join(" OR ", _Group.Select(s => "(" + s + ")")) + ")");
            return string.Join(" AND ", _Parts);
        }
    }

    /// <summary>Reads the rows of a SQL statement one at a time.</summary>
    public class QueryRows
    {
        private StreamContext _Trans;
        private IDataReader _Reader;
        private int _Read;

        public QueryRows(StreamContext trans)
        {
            _Trans = trans;
        }

        public string CommandText { get; set; }

        /// <summary>Rows read at most; 0 reads them all.</summary>
        public int Top { get; set; }

        public bool EOF { get; private set; }

        public object this[int index]
        {
            get { return _Reader.GetValue(index); }
        }

        public void Open()
        {
            _Reader = _Trans.Command(CommandText).ExecuteReader();
            _Read = 0;
            MoveNext();
        }

        public void MoveNext()
        {
            EOF = (Top > 0 && _Read >= Top) || !_Reader.Read();
            _Read++;
        }

        public void Close()
        {
            _Reader.Close();
        }
    }
}
