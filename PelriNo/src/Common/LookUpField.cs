/*
 * Describes one lookup column for a form field and loads its list of choices. Configuration
 * properties give the source field, lookup table, key and display columns and an SQL filter, and
 * each setter raises PropertyChanged only when the stored value changes. The detailed constructor
 * builds LookupSql from those parts. RefreshLookUpSource runs that SQL, plus FilterText, over the
 * XPO session's SQL Server connection and loads the rows into one reused DataTable, which
 * LookUpSource exposes. GetColumnValueByKey reads other columns of a loaded row by key and caches
 * the row it found, so it returns values only after a refresh has set the data source.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using DevExpress.ExpressApp;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using SYSAVEL.ERP.Sys.Plugin.Common;

namespace PelriNo.Common
{
    public class LookUpField : ILookUpField, INotifyPropertyChanged 
    {
        public virtual FieldLayoutInfoCollection LayoutInfo
        {
            get { return _layoutInfo; }
        }
        /// <summary>
        /// Created with the instance, so LookUpSource is not null unless a caller assigns null.
        /// RefreshLookUpSource sets its DataSource, and GetColumnValueByKey reads it back as a
        /// DataTable.
        /// </summary>
        private BindingSource _lookUpSource = new BindingSource();
        /// <summary>
        /// The collection has no setter, so callers and Clone add column names to it instead of
        /// replacing it.
        /// </summary>
        private readonly FieldLayoutInfoCollection _layoutInfo = new FieldLayoutInfoCollection();

        private string _lookupTable;
        private string _fieldName;
        private string _layoutName;
        /// <summary>
        /// Created on the first refresh, then cleared and reused, so the same DataTable instance
        /// stays bound to LookUpSource across refreshes.
        /// </summary>
        private DataTable dataTable;
        private string _valueField;
        private string _displayField;
        private string _filterText;
        private bool _allowFreeText;
        private object _nullValue;
        private string _popupFilterString;
        private string _primarySearchField;
        private string _secondarySearchField;
        private string _maintenanceFormName;
        private string _nullText;
        private string _caption;
        private TableType _table;
        private bool _useDefaultValue;
        private string _lookupSql;
        public EventHandler RefreshDataHandler { get; set; }
        public EventHandler MaintainFormHandler { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler DataSourceChanged;
        /// <summary>
        /// Maps a key value to the DataRow found for it. An entry goes stale when a refresh clears
        /// the table, and GetColumnValueByKey drops it when that happens.
        /// </summary>
        private readonly Dictionary<object, DataRow> columnValuesCache = new Dictionary<object, DataRow>();

        public string FieldName
        {
            get { return _fieldName; }
            set
            {
                if (_fieldName != value)
                {
                    _fieldName = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FieldName"));
                }
            }
        }
        public Type ReferenceType { get; set; }
        public string LookupTable
        {
            get { return _lookupTable; }
            set
            {
                if (_lookupTable != value)
                {
                    _lookupTable = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LookupTable"));
                }
            }
        }
        public string ValueField
        {
            get { return _valueField; }
            set
            {
                if (_valueField != value)
                {
                    _valueField = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValueField"));
                }
            }
        }
        public string DisplayField
        {
            get { return _displayField; }
            set
            {
                if (_displayField != value)
                {
                    _displayField = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayField"));
                }
            }
        }
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                if (_filterText != value)
                {
                    _filterText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FilterText"));
                }
            }
        }
        public bool AllowFreeText
        {
            get { return _allowFreeText; }
            set
            {
                if (_allowFreeText != value)
                {
                    _allowFreeText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AllowFreeText"));
                }
            }
        }

        public object NullValue
        {
            get { return _nullValue; }
            set
            {
                // The != here compares object references, so assigning a new boxed value equal to
                // the current one, such as a fresh boxed 0 over another boxed 0, still counts as a
                // change and raises PropertyChanged.
                if (_nullValue != value)
                {
                    _nullValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NullValue"));
                }
            }
        }
        public string PopupFilterString
        {
            get { return _popupFilterString; }
            set
            {
                if (_popupFilterString != value)
                {
                    _popupFilterString = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PopupFilterString"));
                }
            }
        }

        public string PrimarySearchField
        {
            get { return _primarySearchField; }
            set
            {
                if (_primarySearchField != value)
                {
                    _primarySearchField = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PrimarySearchField"));
                }
            }
        }
        public string SecondarySearchField
        {
            get { return _secondarySearchField; }
            set
            {
                if (_secondarySearchField != value)
                {
                    _secondarySearchField = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SecondarySearchField"));
                }
            }
        }

        public string MaintenanceFormName
        {
            get { return _maintenanceFormName; }
            set
            {
                if (_maintenanceFormName != value)
                {
                    _maintenanceFormName = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MaintenanceFormName"));
                }
            }
        }
        public string NullText
        {
            get { return _nullText; }
            set
            {
                if (_nullText != value)
                {
                    _nullText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NullText"));
                }
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Caption"));
                }
            }
        }
        public TableType Table
        {
            get { return _table; }
            set
            {
                if (_table != value)
                {
                    _table = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Table"));
                }
            }
        }

        public bool UseDefaultValue
        {
            get { return _useDefaultValue; }
            set
            {
                if (_useDefaultValue != value)
                {
                    _useDefaultValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UseDefaultValue"));
                }
            }
        }
        public string LayoutName
        {
            get
            {
                // Without a name set, the layout key is built from the field and display column.
                // For example, FieldName CustomerId and DisplayField Name give
                // LookUpField.CustomerId.Name; setting an empty string also falls back to this.
                if (string.IsNullOrEmpty(_layoutName))
                    return string.Format("LookUpField.{0}.{1}", FieldName, DisplayField);
                else
                    return _layoutName;
            }
            set
            {
                if (_layoutName != value)
                {
                    _layoutName = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LayoutName"));
                }
            }
        }
        
        public BindingSource LookUpSource
        {
            get { return _lookUpSource; }
            set
            {
                if (_lookUpSource != value)
                {
                    _lookUpSource = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LookUpSource"));
                }
            }
        }
        public string LookupSql
        {
            get { return _lookupSql; }
            set
            {
                if (_lookupSql != value)
                {
                    _lookupSql = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LookupSql"));
                }
            }
        }
        
        public LookUpField(string sourceField, string lookUpTable, string lookUpValueField, string lookUpDisplayField, string sqlFilter = null, params string[] visibleFields)
        {
            FieldName = sourceField;
            LookupTable = lookUpTable;
            ValueField = lookUpValueField;
            DisplayField = lookUpDisplayField;
            FilterText = sqlFilter;
            // Because visibleFields is a params array, a call with no visible fields gets an empty
            // array, not null. DisplayField is therefore added to the layout only when null is
            // passed explicitly.
            if (visibleFields == null)
                LayoutInfo.Add(DisplayField);
            else
                LayoutInfo.AddRange(visibleFields);
            var columns = "*";
            // With visible fields, the value column is selected first: value field Id and fields
            // Code, Name over table Customer give SELECT Id, Code,Name FROM Customer. Otherwise
            // every column is selected.
            if (visibleFields != null && visibleFields.Length > 0)
                columns = String.Format("{0}, {1}", lookUpValueField, String.Join(",", visibleFields));
            LookupSql = String.Format(@"SELECT {1} FROM {0}", lookUpTable, columns);
            if (!string.IsNullOrEmpty(sqlFilter))
            {
                // The check is a case-sensitive substring search over the whole statement, so a
                // lowercase where, or WHERE inside a table name, changes which keyword is
                // appended.
                if (!LookupSql.Contains("WHERE"))
                    LookupSql += String.Format(" WHERE {0}", sqlFilter);
                else
                    LookupSql += String.Format(" AND {0}", sqlFilter);
            }
        }
            
        /// <summary>
        /// Leaves every property at its default, including LookupSql, so RefreshLookUpSource does
        /// nothing until LookupSql is assigned.
        /// </summary>
        public LookUpField()
        {
        }
        /// <summary>
        /// Copies by reflection: each public property with a setter is read from this instance and
        /// written to the new one, so reference values such as LookUpSource and the handler
        /// delegates are shared, not duplicated. LayoutInfo has no setter and is copied entry by
        /// entry. PropertyChanged subscribers are attached only after the copy, so no notifications
        /// fire while properties are set.
        /// </summary>
        public LookUpField Clone()
        {
            LookUpField lookUp = new LookUpField();
            lookUp.LayoutInfo.AddRange(this.LayoutInfo);
            foreach (PropertyInfo p in this.GetType().GetProperties())
            {
                PropertyInfo item = lookUp.GetType().GetProperty(p.Name);
                if (item.CanWrite)
                    item.SetValue(lookUp, p.GetValue(this, null), null);
            }
            if (PropertyChanged != null)
                lookUp.PropertyChanged += PropertyChanged;
            return lookUp;
        }

        /// <summary>
        /// Sets only the field and column names; LookupTable and LookupSql stay null, so
        /// RefreshLookUpSource returns at once until LookupSql is assigned.
        /// </summary>
        public LookUpField(string sourceField, string valueField, string displayField)
        {
            FieldName = sourceField;
            ValueField = valueField;
            DisplayField = displayField;
        }

        /// <summary>
        /// Builds the final statement, loads its result and hands the table to LookUpSource. An
        /// empty LookupSql returns early and leaves the current data untouched.
        /// </summary>
        public void RefreshLookUpSource()
        {
            var sql = LookupSql;
            if (string.IsNullOrEmpty(sql))
                return;
            // FilterText is appended after WHERE or AND, depending on whether the statement
            // already contains WHERE. For example, SELECT * FROM Item plus Active = 1 becomes
            // SELECT * FROM Item WHERE Active = 1.
            if (!string.IsNullOrEmpty(FilterText))
            {
                if (!sql.Contains("WHERE"))
                    sql += " WHERE ";
                else
                    sql += " AND ";
                sql += string.Format("{0}", FilterText);
            }
            // Clearing instead of replacing removes every row, so rows held in columnValuesCache
            // are no longer part of the table.
            if (dataTable == null)
                dataTable = new DataTable();
            else
                dataTable.Clear();
            using (var os = GlobalData.Application.CreateObjectSpace())
            {
                // The object space is cast to XPObjectSpace and its session connection to
                // SqlConnection, so this needs an XPO session backed by SQL Server. The connection
                // is opened here if it is not already open.
                Session session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)os).Session;
                SqlConnection sqlConnection = (SqlConnection)session.Connection;
                if (sqlConnection.State != ConnectionState.Open)
                    sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = sql;
                using (var rdr = sqlCommand.ExecuteReader())
                {
                    dataTable.Load(rdr);
                }
            }
            foreach (DataColumn column in dataTable.Columns)
            {
                // Guid columns are mapped as Hidden, which keeps them out of bound column lists
                // while their values stay readable from the row.
                if (column.DataType == typeof(Guid))
                    column.ColumnMapping = MappingType.Hidden;
            }
            LookUpSource.DataSource = dataTable;
        }
        /// <summary>
        /// Returns columnName from the row whose ValueField equals keyValue. It returns null when
        /// the key is null or DBNull, the column name is empty, nothing is loaded, no row matches,
        /// or any exception occurs, such as an unknown column.
        /// </summary>
        public object GetColumnValueByKey(object keyValue, string columnName)
        {
            if (keyValue == null || keyValue.Equals(DBNull.Value) || String.IsNullOrEmpty(columnName) || LookUpSource.DataSource == null)
                return null;
            try
            {
                var data = (DataTable)LookUpSource.DataSource;
                DataRow dr = null;
                if (this.columnValuesCache.ContainsKey(keyValue))
                {
                    dr = this.columnValuesCache[keyValue];
                    // A cached row that IndexOf can no longer find in the current table, for
                    // example after a refresh cleared it, is removed from the cache and looked up
                    // again.
                    if (dr != null && data.Rows.IndexOf(dr) < 0)
                    {
                        this.columnValuesCache.Remove(keyValue);
                        dr = null;
                    }
                }
                if (dr == null)
                {
                    dr = FindRow(data, keyValue);
                    if (dr != null)
                        this.columnValuesCache.Add(keyValue, dr);
                }
                // Reads the Original row version, which for rows loaded from the reader holds the
                // values as read.
                return dr?[columnName, DataRowVersion.Original];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Linear scan using object.Equals, so key types must match exactly: a boxed int 5 does not
        /// equal a decimal 5 in the column. If a key appears twice, the first matching row wins.
        /// </summary>
        private DataRow FindRow(DataTable dt, object keyValue)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (object.Equals(dr[_valueField], keyValue))
                {
                    return dr;
                }
            }
            return null;
        }
        /// <summary>
        /// Raises DataSourceChanged with the caller's sender and arguments, so subscribers see
        /// whatever sender the caller passes.
        /// </summary>
        public void RaiseDataSourceChanged(object sender, EventArgs e)
        {
            DataSourceChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// The getter returns the BindingSource. The setter stores null when given an IBindingList
        /// that is not a BindingSource.
        /// </summary>
        IBindingList ILookUpField.LookUpSource
        {
            get
            {
                return this.LookUpSource;
            }
            set
            {
                this.LookUpSource = value as BindingSource;
            }
        }
    }
    
}
