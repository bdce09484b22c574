/*
 * Lookup field whose choices come from a raw SQL query loaded into an in-memory XPDataView.
 * RefreshLookUpSource fills the view: the first call also builds its columns from query metadata,
 * and later calls only reload rows. GetColumnValueByKey and the LookUpSource binding both read
 * that view, and Dispose releases it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Common;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Common.Filtering
{
    public class DataViewLookUpField : ILookUpField, IDisposable
    {
        #region Fields
        private readonly XPDataView _DataView;
        #endregion

        #region Constructors
        /// <summary>
        /// The single lookup column serves as both the value field and the display field. The view
        /// starts with no columns or rows.
        /// </summary>
        public DataViewLookUpField(string sql, string lookupField)
        {
            LookupSql = sql;
            ValueField = lookupField;
            DisplayField = lookupField;
            _DataView = new XPDataView();
        }
        #endregion

        #region ILookUpField Members

        public string FieldName { get; set; }
        public string LookupTable { get; set; }
        public string ValueField { get; set; }
        public string DisplayField { get; set; }
        public string FilterText { get; set; }
        public object NullValue { get; set; }
        public EventHandler RefreshDataHandler { get; set; }
        public EventHandler MaintainFormHandler { get; set; }
        public string PopupFilterString { get; set; }
        public string PrimarySearchField { get; set; }
        public string SecondarySearchField { get; set; }
        public string LayoutName { get; set; }

        public Type ReferenceType { get; set; }

        public XPDataView DataView
        {
            get { return _DataView; }
        }
        public string LookupSql { get; set; }
        public string MaintenanceFormName { get; set; }
        public string NullText { get; set; }
        public string Caption { get; set; }
        public TableType Table { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AllowFreeText { get; set; }
        /// <summary>
        /// Always null, so this lookup supplies no column layout.
        /// </summary>
        public FieldLayoutInfoCollection LayoutInfo { get { return null; } }

        #endregion


        public void RefreshLookUpSource()
        {
            var selectedData = GetSelectedData();
            DataView.LoadData(selectedData);
        }

        /// <summary>
        /// Scans linearly for the first row whose ValueField equals keyValue, using object.Equals,
        /// so boxed types must match exactly. Returns null when no row matches or nothing is
        /// loaded.
        /// </summary>
        public object GetColumnValueByKey(object keyValue, string column)
        {
            if (DataView != null)
            {
                for (var i = 0; i < DataView.Count; i++)
                {
                    var record = DataView[i];
                    if (Equals(record[ValueField], keyValue))
                        return record[column];
                }
            }

            return null;
        }

        private SelectedData GetSelectedData()
        {
            SelectedData selectdData = null;
            // A fresh object space is created for each load and disposed after the query.
            using (var os = GlobalData.Application.CreateObjectSpace())
            {
                var session = ((XPObjectSpace)os).Session;
                // Columns are added only on the first load, so later loads rely on the query
                // returning the same columns in the same order.
                if (DataView.Properties.Count == 0)
                {
                    // ResultSet[0] describes the columns, with the name in Values[0] and the type
                    // name in Values[2]. ResultSet[1] holds the rows.
                    var selectedData = session.ExecuteQueryWithMetadata(LookupSql);
                    foreach (var row in selectedData.ResultSet[0].Rows)
                    {
                        var fieldName = row.Values[0].ToString();
                        var fullTypeName = row.Values[2].ToString();
                        // Short type names get the System prefix, so Int32 becomes System.Int32.
                        // Dotted names are kept as they are.
                        if (!fullTypeName.Contains('.'))
                            fullTypeName = "System." + fullTypeName;

                        var type = Type.GetType(fullTypeName);
                        DataView.AddProperty(fieldName, type);
                    }
                    selectdData = new SelectedData(selectedData.ResultSet[1]);
                }
                else
                {
                    selectdData = session.ExecuteQuery(LookupSql);
                }
            }

            return selectdData;
        }

        #region ILookUpField Members
        /// <summary>
        /// The binding reads the data view, and assignments are ignored.
        /// </summary>
        IBindingList ILookUpField.LookUpSource
        {
            get
            {
                return DataView;
            }
            set
            {

            }
        }

        public void Dispose()
        {
            if (_DataView != null)
            {
                _DataView.Dispose();
            }
        }

        #endregion
    }
}
