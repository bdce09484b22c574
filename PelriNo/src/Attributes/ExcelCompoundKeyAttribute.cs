/*
 * Three attributes turn a compound key string into ImportKey pairs, each naming an object member
 * and the name it maps to. ImportCompoundKeyAttribute and ExcelImportCompoundKeyAttribute parse
 * the same way; SecondaryExcelImportCompoundKeyAttribute also stores an object name. Each
 * constructor splits the string on space, comma and semicolon. ParseKey then takes the text before
 * '=' as the member and the text after it, with "@" removed, as the mapped name.
 */
using DevExpress.ExpressApp.DC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Attributes
{
    /// <summary>
    /// MUST BE USED WITH <s>ExcelImportCompoundKeyAttribute</s>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ImportCompoundKeyAttribute : System.Attribute
    {
        /// <summary>
        /// Shared static array read on every construction, so changing its contents changes how
        /// every later instance splits its keys.
        /// </summary>
        public static char[] Delimiters = new char[] { ' ', ',', ';' };

        private string[] _UniqueClauses;
        private readonly List<ImportKey> _keys = new List<ImportKey>();


        public ImportCompoundKeyAttribute(string keys)
        {
            // A null string throws here. Adjacent delimiters yield empty clauses: "A, B" gives
            // "A", "" and "B", and the empty clause becomes a key whose member and mapped names
            // are both empty.
            this._UniqueClauses = keys.Split(Delimiters);

            foreach (var uq in _UniqueClauses)
            {
                var key = ParseKey(uq);

                _keys.Add(key);
            }
        }

        public string[] UniqueClauses
        {
            get { return _UniqueClauses; }
        }

        public ImportKey[] Keys
        {
            // ToArray returns a fresh array, so callers cannot change the stored key list;
            // UniqueClauses, by contrast, hands out the stored array itself.
            get { return _keys.ToArray(); }
        }

        private ImportKey ParseKey(string uniqueClause)
        {
            var key = new ImportKey();

            Char[] delimiters = new char[] { ' ', '=' };
            // The constructor has already split on spaces, so only '=' separates parts here;
            // anything after a second '=' is ignored, as in "A=B=C", which maps A to B.
            var Splitted = uniqueClause.Split(delimiters);

            key.KeyMember = Splitted[0];
            if (Splitted.Length > 1)
                key.MapTo = Splitted[1].Replace("@", string.Empty);
            else
                key.MapTo = key.KeyMember;

            return key;
        }
    }

    /// <summary>
    /// Has no AttributeUsage, so the language defaults apply: any target, once per element,
    /// inherited.
    /// </summary>
    public class ExcelImportCompoundKeyAttribute : System.Attribute
    {
        public static char[] Delimiters = new char[] { ' ', ',', ';' };

        private string[] _UniqueClauses;
        private readonly List<ImportKey> _keys = new List<ImportKey>();


        public ExcelImportCompoundKeyAttribute(string keys)
        {
            this._UniqueClauses = keys.Split(Delimiters);

            foreach (var uq in _UniqueClauses)
            {
                var key = ParseKey(uq);

                _keys.Add(key);
            }
        }

        public string[] UniqueClauses
        {
            get { return _UniqueClauses; }
        }

        public ImportKey[] Keys
        {
            get { return _keys.ToArray(); }
        }

        private ImportKey ParseKey(string uniqueClause)
        {
            var key = new ImportKey();

            Char[] delimiters = new char[] { ' ', '=' };
            var Splitted = uniqueClause.Split(delimiters);

            key.KeyMember = Splitted[0];
            if (Splitted.Length > 1)
                key.MapTo = Splitted[1].Replace("@", string.Empty);
            else
                key.MapTo = key.KeyMember;

            return key;
        }
    }

    /// <summary>
    /// Parses keys exactly like the classes above and additionally keeps objectName as given,
    /// exposed through ObjectName.
    /// </summary>
    public class SecondaryExcelImportCompoundKeyAttribute : System.Attribute
    {
        public static char[] Delimiters = new char[] { ' ', ',', ';' };

        private string[] _UniqueClauses;
        private string _ObjectName;
        private readonly List<ImportKey> _keys = new List<ImportKey>();


        public SecondaryExcelImportCompoundKeyAttribute(string objectName, string keys)
        {
            this._ObjectName = objectName;
            this._UniqueClauses = keys.Split(Delimiters);

            foreach (var uq in _UniqueClauses)
            {
                var key = ParseKey(uq);

                _keys.Add(key);
            }
        }

        public string ObjectName
        {
            get { return _ObjectName; }
        }

        public string[] UniqueClauses
        {
            get { return _UniqueClauses; }
        }

        public ImportKey[] Keys
        {
            get { return _keys.ToArray(); }
        }

        private ImportKey ParseKey(string uniqueClause)
        {
            var key = new ImportKey();

            Char[] delimiters = new char[] { ' ', '=' };
            var Splitted = uniqueClause.Split(delimiters);

            key.KeyMember = Splitted[0];
            if (Splitted.Length > 1)
                key.MapTo = Splitted[1].Replace("@", string.Empty);
            else
                key.MapTo = key.KeyMember;

            return key;
        }
    }

    /// <summary>
    /// The one-argument constructor maps a member to the same name; the parameterless one leaves
    /// both names null until set.
    /// </summary>
    public class ImportKey
    {
        public string KeyMember { get; set; }
        public string MapTo { get; set; }

        public ImportKey()
        {
        }
        public ImportKey(string key)
        {
            this.KeyMember = key;
            this.MapTo = key;
        }
        public ImportKey(string key, string mapTo)
        {
            this.KeyMember = key;
            this.MapTo = mapTo;
        }
    }
}
