/*
 * Builds preconfigured LookUpField objects for data-entry forms and keeps the shared DataTables
 * they bind to. All thirty cache tables are created once in the static constructor and registered
 * in one DataSet. The source properties load a table lazily the first time it has no columns, and
 * the Refresh methods reload it on demand. The field builders wrap a cache table in a
 * BindingSource, set the value, display and popup-filter settings, and attach a refresh handler
 * that reloads that same table, so fields built for one table share its rows. LoadData and
 * DelayLoadData share a queue that skips a table already being loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using SYSAVEL.ERP.Sys.Plugin.Common;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using PelriNo.Components;
using PelriNo.Common;
using PelriNo.Sys;
using FieldLayoutInfo = SYSAVEL.ERP.Sys.Plugin.Common.FieldLayoutInfo;

namespace PelriNo.Helpers
{
    //Contains Methods which will return a lookup field interface with pre-populated properties
    //and data source.
    public class LookUpFieldHelper
    {

        /// <summary>
        /// C# runs the static field initializers, including _queue and _dsLookup, before this body,
        /// so CreateTable can register each table in the DataSet. Every name must be distinct,
        /// because DataSet.Tables.Add throws on a duplicate table name; all thirty names here
        /// differ. The tables start with no columns and no rows, and the lazy getters read that
        /// state as "not loaded yet".
        /// </summary>
        static LookUpFieldHelper()
        {
            _dtTaxCodes = CreateTable("TaxCodes");
            _dtTariffCodes = CreateTable("TariffCodes");
            _dtDebtors = CreateTable("Debtors");
            _dtCreditor = CreateTable("Creditors");
            _dtGLAccounts = CreateTable("GLAccounts");
            _dt_Terms = CreateTable("Terms");
            _dtSysaVelUserRoles = CreateTable("SysaVelUserRole");
            _dtSysaVelUsers = CreateTable("SysaVelUser");
            _dtSalesPersons = CreateTable("SalesPersons");
            _dtPurchasers = CreateTable("Purchasers");
            _dtCurrencies = CreateTable("Currencies");
            _dtAreas = CreateTable("Areas");
            _dtARCategories = CreateTable("ARCategories");
            _dtAPCategories = CreateTable("APCategories");
            _dtStatementCycles = CreateTable("StatementCycles");
            _dtStatementTypes = CreateTable("StatementTypes");
            _dtBillingCycles = CreateTable("BillingCycles");
            _dtProjects = CreateTable("Projects");
            _dtDivisions = CreateTable("Divisions");
            _dtStockLocation = CreateTable("StockLocations");
            _dtStocks = CreateTable("Stocks");
            _dtUOMs = CreateTable("UOMs");
            _dtCostCentre = CreateTable("CostCentre");
            _dtStockGroups = CreateTable("StockGroups");
            _dtStockCategories = CreateTable("StockCategories");
            _dtStockClasses = CreateTable("StockClasses");
            _dtTransactionCodesCheque = CreateTable("TransactionCodesCheque");
            _dtTransactionCodesPV = CreateTable("TransactionCodesPV");
            _dtTransactionCodesOR = CreateTable("TransactionCodesOR");
            _dtATCCodes = CreateTable("ATCCode");
        }

        /// <summary>
        /// Holds the tables that are currently inside LoadData or DelayLoadData. Both loaders skip
        /// a table found here, so a nested or repeated call for the same table returns at once
        /// while the first load is still running.
        /// </summary>
        private static readonly List<DataTable> _queue = new List<DataTable>();
        /// <summary>
        /// Holds every cache table made by CreateTable, so ClearLookupData can empty them all in
        /// one call. DelayLoadData puts a table back here if it has been detached.
        /// </summary>
        private static readonly DataSet _dsLookup = new DataSet();

        /// <summary>
        /// There is one shared cache table per lookup kind. The references are readonly and never
        /// change, only their columns and rows, so bindings made earlier keep seeing later reloads.
        /// </summary>
        private static readonly DataTable _dtTaxCodes;
        private static readonly DataTable _dtTariffCodes;
        private static readonly DataTable _dtDebtors;
        private static readonly DataTable _dtCreditor;
        private static readonly DataTable _dtGLAccounts;
        private static readonly DataTable _dt_Terms;
        private static readonly DataTable _dtSysaVelUserRoles;
        private static readonly DataTable _dtSysaVelUsers;
        private static readonly DataTable _dtSalesPersons;
        private static readonly DataTable _dtPurchasers;
        private static readonly DataTable _dtCurrencies;
        private static readonly DataTable _dtAreas;
        private static readonly DataTable _dtARCategories;
        private static readonly DataTable _dtAPCategories;
        private static readonly DataTable _dtStatementCycles;
        private static readonly DataTable _dtStatementTypes;
        private static readonly DataTable _dtBillingCycles;
        private static readonly DataTable _dtProjects;
        private static readonly DataTable _dtDivisions;
        private static readonly DataTable _dtStockLocation;
        private static readonly DataTable _dtStocks;
        private static readonly DataTable _dtUOMs;
        private static readonly DataTable _dtCostCentre;
        private static readonly DataTable _dtStockGroups;
        private static readonly DataTable _dtStockCategories;
        private static readonly DataTable _dtStockClasses;
        private static readonly DataTable _dtTransactionCodesCheque;
        private static readonly DataTable _dtTransactionCodesPV;
        private static readonly DataTable _dtTransactionCodesOR;
        private static readonly DataTable _dtATCCodes;

        /// <summary>
        /// DataSet.Clear removes the rows of every registered table but keeps their columns. The
        /// lazy getters below reload only when Columns.Count is zero, so a cleared table stays
        /// empty until a Refresh method or a field's refresh handler loads it again.
        /// </summary>
        public static void ClearLookupData()
        {
            _dsLookup.Clear();
        }
        /// <summary>
        /// Makes an empty table with the given name and adds it to _dsLookup; only the static
        /// constructor calls it.
        /// </summary>
        private static DataTable CreateTable(string tableName)
        {
            // Create a new Table.
            DataTable dataTable = new DataTable {TableName = tableName};
            _dsLookup.Tables.Add(dataTable);
            return dataTable;
        }

        //Refresh event handlers
        #region Refresh Callbacks

        public static string GetNullText()
        {
            // Asks a database function for the text shown for the empty choice.
            // RefreshStockLocations, RefreshProjects and RefreshCostCentre put it in the
            // placeholder row they insert. Each call runs one query on a new connection from
            // ConnectionHelper.
            object o;
            using (IDbConnection cn = ConnectionHelper.CreateConnection())
            {
                IDbCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select dbo.FN_GetNullText()";
                o = cmd.ExecuteScalar();
            }
            // ExecuteScalar returns null only when the query yields no row, and then the fixed
            // fallback text is used; any other result is converted with ToString.
            return o == null ? " --NONE-- " : o.ToString();
        }

        /// <summary>
        /// Each of these properties wraps a parameterless refresh method as an EventHandler that
        /// ignores its sender and arguments. That lets it be stored in a LookUpField's
        /// RefreshDataHandler, as GetLookUpFieldInfo does.
        /// </summary>
        public static EventHandler OnRefreshCreditors
        {
            get { return (sender, e) => RefreshCreditors(); }
        }
        public static EventHandler OnRefreshDebtors
        {
            get { return (sender, e) => RefreshDebtors(); }
        }
        public static EventHandler OnRefreshPurchasers
        {
            get { return (sender, e) => RefreshPurchasers(); }
        }
        public static EventHandler OnRefreshCurrencies
        {
            get { return (sender, e) => RefreshCurrencies(); }
        }
        public static EventHandler OnRefreshProjects
        {
            get { return (sender, e) => RefreshProjects(); }
        }
        public static EventHandler OnRefreshAreas
        {
            get { return (sender, e) => RefreshAreas(); }
        }
        public static EventHandler OnRefreshGLAccounts
        {
            get { return (sender, e) => RefreshGLAccounts(); }
        }
        public static EventHandler OnRefreshARCategories
        {
            get { return (sender, e) => RefreshARCategories(); }
        }
        public static EventHandler OnRefreshAPCategories
        {
            get { return (sender, e) => RefreshAPCategories(); }
        }
        public static EventHandler OnRefreshCostCentre
        {
            get { return (sender, e) => RefreshCostCentre(); }
        }

        /// <summary>
        /// This is the same adaptation written as anonymous methods with no parameter list, which
        /// C# lets match the EventHandler signature.
        /// </summary>
        public static EventHandler OnRefreshTransactionCodesCheque
        {
            get { return delegate { RefreshTransactionCodesCheque(); }; }
        }
        public static EventHandler OnRefreshTransactionCodesPV
        {
            get { return delegate { RefreshTransactionCodesPV(); }; }
        }
        public static EventHandler OnRefreshTransactionCodesOR
        {
            get { return delegate { RefreshTransactionCodesOR(); }; }
        }
        #endregion

        //LookUpSource
        #region LookUpSource

        public static DataTable GLAccountLookUpSource
        {
            get
            {
                // A table with no columns has never been filled, because Fill creates the columns
                // from the query result; so only the first read loads it, and later reads return
                // the cached rows without touching the database.
                if (_dtGLAccounts.Columns.Count == 0) RefreshGLAccounts();

                return _dtGLAccounts;
            }
        }
        public static DataTable CreditorLookUpSource
        {
            get
            {
                if (_dtCreditor.Columns.Count == 0) RefreshCreditors();
                return _dtCreditor;
            }
        }
        public static DataTable DebtorLookUpSource
        {
            get
            {
                if (_dtDebtors.Columns.Count == 0) RefreshDebtors();
                return _dtDebtors;
            }
        }
        /// <summary>
        /// Unlike the getters around it, this one and the next two return the table as it is,
        /// without loading. Each of these tables is filled only through the handler
        /// GetLookUpFieldInfo attaches or through RefreshLookUpSource.
        /// </summary>
        public static DataTable TermLookUpSource
        {
            get { return _dt_Terms; }
        }
        public static DataTable UserGroupLookUpSource
        {
            get { return _dtSysaVelUserRoles; }
        }
        public static DataTable SalesPersonLookUpSource
        {
            get { return _dtSalesPersons; }
        }
        public static DataTable PurchaserLookUpSource
        {
            get
            {
                if (_dtPurchasers.Columns.Count == 0) RefreshPurchasers();
                return _dtPurchasers;
            }
        }
        public static DataTable ARCategoryLookUpSource
        {
            get
            {
                if (_dtARCategories.Columns.Count == 0) RefreshARCategories();
                return _dtARCategories;
            }
        }
        public static DataTable APCategoryLookUpSource
        {
            get
            {
                if (_dtAPCategories.Columns.Count == 0) RefreshAPCategories();
                return _dtAPCategories;
            }
        }
        public static DataTable StatementCyclesLookUpSource
        {
            // Loads directly through LoadData instead of a Refresh method, and again only while
            // the table has no columns.
            get { if (_dtStatementCycles.Columns.Count == 0) LoadData(_dtStatementCycles, "select * from StatementCycles"); return _dtStatementCycles; }
        }
        public static DataTable StatementTypesLookUpSource
        {
            get { if (_dtStatementTypes.Columns.Count == 0) { LoadData(_dtStatementTypes, "select * from StatementTypes"); }return _dtStatementTypes; }
        }
        public static DataTable BillingCyclesLookUpSource
        {
            // Fills its own cache table from the StatementCycles table, the same query
            // StatementCyclesLookUpSource runs.
            get { if (_dtBillingCycles.Columns.Count == 0) { LoadData(_dtBillingCycles, "select * from StatementCycles"); }return _dtBillingCycles; }
        }
        public static DataTable AreaLookUpSource
        {
            get { if (_dtAreas.Columns.Count == 0) RefreshAreas(); return _dtAreas; }
        }
        public static DataTable CurrencyLookUpSource
        {
            // Reloads on every read, not only the first. Each access, including every currency
            // field built by GetLookUpFieldInfo, runs the currencies query again.
            get { RefreshCurrencies(); return _dtCurrencies; }
        }
        public static DataTable ProjectLookupSource
        {
            get
            {
                if (_dtProjects.Columns.Count == 0)
                    RefreshProjects();

                return _dtProjects;
            }
        }
        public static DataTable DivisionLookupSource
        {
            get
            {
                // No handler or RefreshLookUpSource case loads divisions, so this getter is the
                // only caller of RefreshDivisions.
                if(_dtDivisions.Columns.Count == 0)
                    RefreshDivisions();

                return _dtDivisions;
            }
        }
        public static DataTable CostCentreLookupSource
        {
            get
            {
                if (_dtCostCentre.Columns.Count == 0)
                    RefreshCostCentre();

                return _dtCostCentre;
            }
        }
        public static DataTable TransactionCodesChequeLookupSource
        {
            get
            {
                // The transaction-code getters also compute the Sample column during their first
                // load, through the Refresh methods below.
                if (_dtTransactionCodesCheque.Columns.Count == 0)
                    RefreshTransactionCodesCheque();

                return _dtTransactionCodesCheque;
            }
        }
        public static DataTable TransactionCodesPVLookupSource
        {
            get
            {
                if (_dtTransactionCodesPV.Columns.Count == 0)
                    RefreshTransactionCodesPV();

                return _dtTransactionCodesPV;
            }
        }
        public static DataTable TransactionCodesORLookupSource
        {
            get
            {
                if (_dtTransactionCodesOR.Columns.Count == 0)
                    RefreshTransactionCodesOR();

                return _dtTransactionCodesOR;
            }
        }
        #endregion

        //Accountant Specified Lookup Field

        public static LookUpField GetDebtorLookUp()
        {
            // Binds a debtor field straight to the shared debtor table without loading it; rows
            // appear once the handler or RefreshDebtors has run. The constructor gets the record's
            // field, the value column and the display column, in that order, as GetUserLookUp's
            // sourceField argument shows.
            LookUpField lf = new LookUpField("DebtorId", "Id", "CompanyCode")
            {
                LookUpSource = new BindingSource { DataSource = _dtDebtors },
                NullText = string.Empty
            };
            lf.LayoutInfo.Add("CompanyCode");
            // The handler reloads with a full select instead of the column-limited delayed load in
            // RefreshDebtors. It then assigns the table again only if the binding still points at
            // it, so a binding moved to another source is left alone.
            lf.RefreshDataHandler = (o, e) =>
            {
                LoadData(_dtDebtors, "Select * From Debtors");
                if (lf.LookUpSource.DataSource.Equals(_dtDebtors)) lf.LookUpSource.DataSource = _dtDebtors;
            };
            // The expression 1 = 0 is false for every row, so this filter matches nothing until a
            // caller replaces PopupFilterString.
            lf.PopupFilterString = "1 = 0";
            lf.Caption = "Debtor";
            return lf;
        }
        public static LookUpField GetUOMsLookUp()
        {
            // Follows the same pattern as the debtor field, over the UOM table, with the same
            // match-nothing filter until it is replaced.
            LookUpField lf = new LookUpField("UOMId", "Id", "UOMCode")
            {
                LookUpSource = new BindingSource{ DataSource = _dtUOMs },
                NullText = string.Empty
            };
            lf.LayoutInfo.Add("UOMCode");
            lf.LayoutInfo.Add("Volumn");
            lf.RefreshDataHandler = (o, e) =>
            {
                LoadData(_dtUOMs, "Select * From UOMs");
                if (lf.LookUpSource.DataSource.Equals(_dtUOMs)) lf.LookUpSource.DataSource = _dtUOMs;
            };
            lf.PopupFilterString = "1 = 0";
            lf.Caption = "UOM";
            return lf;
        }
        public static LookUpField GetStockLocationsLookUp()
        {
            LookUpField lf = new LookUpField("StockLocationId", "Id", "LocationCode")
            {
                LookUpSource = new BindingSource { DataSource = _dtStockLocation },
                NullText = string.Empty
            };
            lf.LayoutInfo.Add("LocationCode");
            lf.LayoutInfo.Add("Description");
            // Only active locations pass the filter. The placeholder row inserted by
            // RefreshStockLocations sets IsActive to true, so it passes too.
            lf.PopupFilterString = "IsActive = True";
            lf.MaintenanceFormName = "StockLocationForm";
            // Order matters here. The Id column exists only after the reload's Fill has created
            // it, so it is hidden after the refresh, and the binding is then reassigned as in the
            // debtor field.
            lf.RefreshDataHandler = (o, e) => { RefreshStockLocations(); _dtStockLocation.Columns["Id"].ColumnMapping = MappingType.Hidden; if (lf.LookUpSource.DataSource.Equals(_dtStockLocation)) lf.LookUpSource.DataSource = _dtStockLocation; };
            lf.Caption = "Location";
            return lf;
        }
        /// <summary>
        /// Stock groups, categories and classes repeat the location pattern without a placeholder
        /// row: an active-only filter, a maintenance form, and a handler that reloads, hides Id and
        /// rebinds.
        /// </summary>
        public static LookUpField GetStockGroupLookUp()
        {
            LookUpField lf = new LookUpField("GroupId", "Id", "GroupCode")
            {
                LookUpSource = new BindingSource { DataSource = _dtStockGroups },
                NullText = string.Empty
            };
            lf.LayoutInfo.Add("GroupCode");
            lf.LayoutInfo.Add("Description");
            lf.PopupFilterString = "IsActive = True";
            lf.MaintenanceFormName = "StockGroupForm";
            lf.RefreshDataHandler = (o, e) => { RefreshStockGroups(); _dtStockGroups.Columns["Id"].ColumnMapping = MappingType.Hidden; if (lf.LookUpSource.DataSource.Equals(_dtStockGroups)) lf.LookUpSource.DataSource = _dtStockGroups; };
            lf.Caption = "Group";
            return lf;
        }
        public static LookUpField GetStockCategoryLookUp()
        {
            LookUpField lf = new LookUpField("CategoryId", "Id", "CategoryCode")
            {
                LookUpSource = new BindingSource { DataSource = _dtStockCategories },
                NullText = string.Empty
            };
            lf.LayoutInfo.Add("CategoryCode");
            lf.LayoutInfo.Add("Description");
            lf.PopupFilterString = "IsActive = True";
            lf.MaintenanceFormName = "StockCategoryForm";
            lf.RefreshDataHandler = (o, e) => { RefreshStockCategories(); _dtStockCategories.Columns["Id"].ColumnMapping = MappingType.Hidden; if (lf.LookUpSource.DataSource.Equals(_dtStockCategories)) lf.LookUpSource.DataSource = _dtStockCategories; };
            lf.Caption = "Category";
            return lf;
        }
        public static LookUpField GetStockClassLookUp()
        {
            LookUpField lf = new LookUpField("ClassId", "Id", "ClassCode")
            {
                LookUpSource = new BindingSource { DataSource = _dtStockClasses },
                NullText = string.Empty
            };
            lf.LayoutInfo.Add("ClassCode");
            lf.LayoutInfo.Add("Description");
            lf.PopupFilterString = "IsActive = True";
            lf.MaintenanceFormName = "StockClassForm";
            lf.RefreshDataHandler = (o, e) => { RefreshStockClasses(); _dtStockClasses.Columns["Id"].ColumnMapping = MappingType.Hidden; if (lf.LookUpSource.DataSource.Equals(_dtStockClasses)) lf.LookUpSource.DataSource = _dtStockClasses; };
            lf.Caption = "Class";
            return lf;
        }
        public static LookUpField GetStocksLookUp()
        {
            LookUpField lf = new LookUpField("StockId", "Id", "StockCode")
            {
                LookUpSource = new BindingSource { DataSource = _dtStocks },
                NullText = string.Empty,
                PopupFilterString = "IsActive = True",
                MaintenanceFormName = "StockForm"
            };
            lf.LayoutInfo.Add("StockCode");
            lf.LayoutInfo.Add("StockName");
            // The quantity format is read once, when the field is built, so a changed setting
            // shows only in fields built afterwards.
            var formatQty = CommonDataHelper.GetStockQtyFormat();
            // CurrentBalance gets a layout entry with numeric formatting but starts hidden.
            lf.LayoutInfo.Add(new FieldLayoutInfo("CurrentBalance"){FormatType = FormatType.Numeric, FormatString = formatQty, Visible = false});
            // Uses RefreshStocks, which fetches only some columns now and defers the rest as
            // DelayedDataColumns.
            lf.RefreshDataHandler = (o, e) => { RefreshStocks(); _dtStocks.Columns["Id"].ColumnMapping = MappingType.Hidden; if (lf.LookUpSource.DataSource.Equals(_dtStocks)) lf.LookUpSource.DataSource = _dtStocks; };
            lf.Caption = "Stock";
            return lf;
        }
        public static LookUpField GetUserLookUp(string sourceField)
        {
            // The value column is UserId, a string the handler derives from each user's Oid, so
            // the record field named by sourceField is matched against the Oid as text.
            LookUpField lf = new LookUpField(sourceField, "UserId", "UserName")
            {
                LookUpSource = new BindingSource { DataSource = _dtSysaVelUsers },
                NullText = string.Empty
            };
            lf.LayoutInfo.Add("UserName");
            lf.PopupFilterString = "IsActive = True";
            lf.RefreshDataHandler = (o, e) =>
            {
                LoadData(_dtSysaVelUsers, "Select * From SecuritySystemUser");
                // LoadData keeps existing columns when it fills again, so this check adds the
                // hidden UserId column only on the first load.
                if (!_dtSysaVelUsers.Columns.Contains("UserId"))
                    _dtSysaVelUsers.Columns.Add("UserId", typeof(string)).ColumnMapping = MappingType.Hidden;
                foreach (DataRow dataRow in _dtSysaVelUsers.Rows)
                {
                    // Copies each Oid into UserId as text; a DBNull Oid gives an empty string.
                    dataRow["UserId"] = dataRow["Oid"].ToString();
                }
                // AcceptChanges marks the rows Unchanged again, so the UserId writes are not left
                // as pending edits.
                _dtSysaVelUsers.AcceptChanges();
                if (lf.LookUpSource.DataSource.Equals(_dtSysaVelUsers)) lf.LookUpSource.DataSource = _dtSysaVelUsers;
            };
            lf.Caption = "User Name";
            return lf;
        }
        
        public static LookUpField GetATCCodesLookUp()
        {
            // The ATC field sets an empty popup filter instead of an IsActive test, and sets no
            // NullText.
            LookUpField lookUpField = new LookUpField("ATCCodeId", "Id", "ATCCode")
            {
                Caption = "ATC Code",
                PopupFilterString = ""
            };
            lookUpField.LayoutInfo.AddRange(new[] { "ATCCode", "Description"});
            // Only Id, ATCCode and Description are fetched. Nothing loads the table until this
            // handler runs.
            lookUpField.RefreshDataHandler = (o, e) => { _dtATCCodes.Clear(); LoadData(_dtATCCodes, "Select Id, ATCCode, Description From ATCCodes"); _dtATCCodes.AcceptChanges(); };
            // Assigns the table to the BindingSource the LookUpField constructor already supplies
            // instead of creating a new one.
            lookUpField.LookUpSource.DataSource = _dtATCCodes;
            return lookUpField;
        }

        //Common Lookup Fields
        #region Common Lookup
        public static LookUpField ARControlAccountLookUp
        {
            // Each read builds a new LookUpField. The shared GL table behind it is loaded through
            // GLAccountLookUpSource only the first time.
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                lf.FieldName = "ControlAccountId";
                // Include mode with Both and one type gives (IsActive = True Or IsActive IS NULL)
                // AND (SpecialAccountCode = 'DAC'), with no sub-account clause.
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Both,true, SAType.DAC);
                return lf;
            }
        }

        public static LookUpField APControlAccountLookUp
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                lf.FieldName = "ControlAccountId";
                // Works the same way as the AR control field, but for CCAC accounts.
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Both, true, SAType.CCAC);
                return lf;
            }
        }

        public static LookUpField ARAPDetailAccountLookUp
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                // Exclude mode lists the NULL code and every SAType not named here, joined with
                // OR, so only accounts without these special roles remain. Leaf then adds AND
                // IsSubAccount = True.
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Leaf, false, SAType.AR, SAType.AP, SAType.DAC, SAType.CCAC, SAType.SAC, SAType.OST,SAType.CST, SAType.APLAC);
                return lf;
            }
        }

        public static LookUpField JournalEntryAccountLookUp
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Both, false, SAType.DAC,
                    SAType.CCAC, SAType.SAC, SAType.OST, SAType.CST);
                // The JournalEntry filter is built with Both, so it has no sub-account clause and
                // the appended IsSubAccount = False decides it.
                lf.PopupFilterString += " AND IsSubAccount = False";
                return lf;
            }
        }

        public static LookUpField GLPaymentReceiptAccountLookUp
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                // Uses the same exclusion as the detail-account field except for APLAC, so APLAC
                // accounts stay selectable here.
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Leaf, false, SAType.AR, SAType.AP, SAType.DAC,
                    SAType.CCAC, SAType.SAC, SAType.OST, SAType.CST);
                return lf;
            }
        }

        public static LookUpField BankAccountLookUp
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                // Shows the description instead of the code, and includes only BAC, CAC and BOAC
                // leaf accounts.
                lf.DisplayField = "Description";
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Leaf, true, SAType.BAC, SAType.CAC, SAType.BOAC);
                return lf;
            }
        }

        public static LookUpField BankReconBankAccountLookUp
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                lf.DisplayField = "Description";
                // Same as BankAccountLookUp, minus CAC.
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Leaf, true, SAType.BAC,SAType.BOAC);
                return lf;
            }
        }

        public static LookUpField BankChargeAccount
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.GLAccounts);
                // Binds to BankChargesAccountId and uses the same exclusion list as
                // ARAPDetailAccountLookUp.
                lf.FieldName = "BankChargesAccountId";
                lf.DisplayField = "Description";
                lf.PopupFilterString = GetSpecialAccountFilter(GLAccountType.Leaf, false, SAType.AR, SAType.AP, SAType.DAC,
                SAType.CCAC, SAType.SAC, SAType.OST, SAType.CST, SAType.APLAC);
                return lf;
            }
        }

        public static LookUpField TransactionCodesCheque
        {
            get
            {
                // These three return the generic field for each transaction-code table; every read
                // builds a new one.
                var lf = GetLookUpFieldInfo(TableType.TransactionCodesCheque);
                return lf;
            }
        }
        public static LookUpField TransactionCodesPV
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.TransactionCodesPV);
                return lf;
            }
        }
        public static LookUpField TransactionCodesOR
        {
            get
            {
                var lf = GetLookUpFieldInfo(TableType.TransactionCodesOR);
                return lf;
            }
        }

        #endregion

        //Constructor
        #region Constructor

        public static LookUpFieldCollection GetLookUpFields(params TableType[] tables)
        {
            // Builds one field per requested table, in order. An explicit null array gives an
            // empty collection. A table with no case in GetLookUpFieldInfo throws there and aborts
            // the whole call.
            LookUpFieldCollection list = new LookUpFieldCollection();

            if (tables != null)
            {
                foreach (TableType s in tables)
                {
                    var newLookup = GetLookUpFieldInfo(s);
                    list.Add(newLookup);
                }
            }
            return list;
        }

        public static LookUpField GetLookUpFieldInfo(TableType table)
        {
            // In this central factory the switch fills these locals for each table, then one block
            // builds the field from them. The defaults are value column Id, no SQL, no null value,
            // and the popup filter below.
            LookUpField _lf = null;
            string dispName = table.ToString();
            string sqlFilter = null;
            string fieldName = string.Empty;
            string valueField = "Id";
            string dispField = string.Empty;
            string maintFormName = string.Empty;
            bool useDefVal = false;
            string sql = string.Empty;
            object nullValue = null;
            string nullText = null;
            // ISNULL with True as its fallback makes rows with a NULL IsActive count as active;
            // many cases clear the filter to show every row.
            string popupFilterStr = "ISNULL([IsActive],True) = True";
            DataTable dataTable = null;
            EventHandler handler = null;
            string name = null;
            var columns = new List<string>();


            switch (table)
            {
                case TableType.SystemUserGroups:

                    fieldName = "GroupId";
                    valueField = "Oid";
                    dispField = "Name";
                    // Reading a source property here can hit the database, since most getters load
                    // on first use.
                    dataTable = UserGroupLookUpSource;
                    // This case, Terms and SalesPersons use inline handlers because their tables
                    // have no Refresh method.
                    handler = (o, e) => LoadData(_dtSysaVelUserRoles, "select * from SecuritySystemRole");
                    columns.Add("Name");
                    columns.Add("Description");
                    name = "Role";
                    break;

                case TableType.Creditors:

                    fieldName = "CreditorId";
                    dispField = "CompanyCode";
                    maintFormName = "APMaintenanceForm";
                    popupFilterStr = string.Empty;
                    dataTable = CreditorLookUpSource;
                    handler = OnRefreshCreditors;
                    columns.Add("CompanyCode");
                    columns.Add("CompanyName");
                    name = "Supplier";
                    break;

                case TableType.Purchasers:

                    fieldName = "PurchaserId";
                    dispField = "StaffCode";
                    maintFormName = "PurchaserForm";
                    dataTable = PurchaserLookUpSource;
                    handler = OnRefreshPurchasers;
                    columns.Add("StaffCode");
                    columns.Add("Name");
                    name = "Purchaser";
                    break;

                case TableType.Currencies:
                case TableType.GLCurrency:
                case TableType.currency:

                    fieldName = "CurrencyId";
                    dispField = "CurrencyCode";
                    maintFormName = "Currencies";
                    popupFilterStr = string.Empty;
                    dataTable = CurrencyLookUpSource;
                    handler = OnRefreshCurrencies;
                    // The null value is the local currency id from GlobalData, read when the field
                    // is built.
                    nullValue = GlobalData.Instance.LocalCurrencyId;
                    columns.Add("CurrencyCode");
                    columns.Add("Description");
                    name = "Currency";
                    break;

                case TableType.GLAccounts:
                case TableType.GLBankAccount:
                case TableType.tblGLAccountMaster:

                    fieldName = "GLAccountId";
                    dispField = "GLAccountCode";
                    // Only the GL case sets LookupSql, and it names the same view
                    // RefreshGLAccounts loads.
                    sql = "SELECT * FROM VW_GLAccounts";
                    maintFormName = "ChartOfAccounts";
                    columns.Add("GLAccountCode");
                    columns.Add("Description");
                    // The GL case sets an empty null text; every other case leaves NullText null.
                    nullText = "";
                    dataTable = GLAccountLookUpSource;
                    handler = OnRefreshGLAccounts;
                    name = "Account";
                    break;

                // Accounts, Departments, GSTTypes, Status and SpecialAccounts set no data table or
                // handler, so their BindingSource starts with a null DataSource.
                case TableType.Accounts:

                    fieldName = "AccountId";
                    dispField = "AccountCode";
                    columns.Add("AccountCode");
                    columns.Add("Description");
                    name = "Account";
                    break;

                case TableType.AccountTypeParent:

                    fieldName = "AccountId";
                    dispField = "AccountCode";
                    popupFilterStr = string.Empty;
                    // A fresh table is made on each call and loaded at once. It is not registered
                    // in _dsLookup, so ClearLookupData does not touch it and no handler reloads
                    // it.
                    dataTable = new DataTable();
                    LoadData(dataTable, "select * from Accounts");
                    columns.Add("AccountCode");
                    columns.Add("Description");
                    name = "Account Type";
                    break;

                case TableType.Projects:

                    fieldName = "ProjectId";
                    dispField = "ProjectCode";
                    columns.Add("ProjectCode");
                    columns.Add("Description");
                    dataTable = ProjectLookupSource;
                    maintFormName = "ProjectForm";
                    popupFilterStr = string.Empty;
                    handler = OnRefreshProjects;
                    name = "Project";
                    break;

                case TableType.Departments:

                    fieldName = "DepartmentId";
                    dispField = "DepartmentCode";
                    maintFormName = "Departments";
                    name = "Department";
                    break;

                case TableType.Debtors:

                    fieldName = "DebtorId";
                    dispField = "CompanyCode";
                    maintFormName = "ARMaintenanceForm";
                    dataTable = DebtorLookUpSource;
                    handler = OnRefreshDebtors;
                    columns.Add("CompanyCode");
                    columns.Add("CompanyName");
                    // Debtors filter on Status instead of IsActive, so both active and suspended
                    // customers can be picked.
                    popupFilterStr = "[Status] = 'ACTIVE' OR [Status] = 'SUSPENDED'";
                    name = "Customer";
                    break;

                case TableType.Terms:

                    fieldName = "TermId";
                    dispField = "Term";
                    maintFormName = "Terms";
                    popupFilterStr = string.Empty;
                    dataTable = TermLookUpSource;
                    handler = (o, e) => LoadData(_dt_Terms, "select * from terms");
                    columns.Add("Term");
                    columns.Add("Description");
                    name = "Term";
                    break;

                case TableType.SalesPersons:

                    fieldName = "SalesPersonId";
                    dispField = "StaffCode";
                    maintFormName = "AgentForm";
                    dataTable = SalesPersonLookUpSource;
                    handler = (o, e) => LoadData(_dtSalesPersons, "select * from salespersons");
                    columns.Add("StaffCode");
                    columns.Add("Name");
                    name = "Agent";
                    break;

                case TableType.Areas:

                    fieldName = "AreaId";
                    dispField = "AreaCode";
                    maintFormName = "AreaForm";
                    dataTable = AreaLookUpSource;
                    handler = OnRefreshAreas;
                    columns.Add("AreaCode");
                    columns.Add("Description");
                    name = "Area";
                    break;

                case TableType.DebtorCategory:

                    fieldName = "CategoryId";
                    dispField = "CategoryCode";
                    maintFormName = "ARCategoryForm";
                    popupFilterStr = string.Empty;
                    dataTable = ARCategoryLookUpSource;
                    handler = OnRefreshARCategories;
                    columns.Add("CategoryCode");
                    columns.Add("Description");
                    name = "Category";
                    break;

                case TableType.CreditorCategory:

                    fieldName = "CategoryId";
                    dispField = "CategoryCode";
                    maintFormName = "APCategoryForm";
                    popupFilterStr = string.Empty;
                    dataTable = APCategoryLookUpSource;
                    handler = OnRefreshAPCategories;
                    columns.Add("CategoryCode");
                    columns.Add("Description");
                    name = "Category";
                    break;

                case TableType.GSTTypes:

                    fieldName = "GSTTypeId";
                    dispField = "Description";
                    popupFilterStr = string.Empty;
                    columns.Add("Description");
                    columns.Add("PurchaseDescription");
                    name = "GST Type";
                    break;

                case TableType.Status:

                    fieldName = "StatusId";
                    dispField = "Status";
                    maintFormName = "Status";
                    popupFilterStr = string.Empty;
                    name = "Status";
                    break;
                case TableType.StatementCycles:
                    fieldName = "StatementCycleId";
                    dispField = "Name";
                    popupFilterStr = string.Empty;
                    columns.Add("Name");
                    columns.Add("Description");
                    dataTable = StatementCyclesLookUpSource;
                    name = "Statement Cycle";
                    break;
                case TableType.StatementTypes:
                    fieldName = "StatementTypeId";
                    dispField = "Name";
                    popupFilterStr = string.Empty;
                    columns.Add("Name");
                    columns.Add("Description");
                    dataTable = StatementTypesLookUpSource;
                    name = "Statement Type";
                    break;
                case TableType.BillingCycles:
                    fieldName = "BillingCycleId";
                    dispField = "Name";
                    popupFilterStr = string.Empty;
                    columns.Add("Name");
                    columns.Add("Description");
                    dataTable = BillingCyclesLookUpSource;
                    name = "Bill Cycle";
                    break;
                case TableType.SpecialAccounts:
                case TableType.glspact:

                    fieldName = "SpecialAccountId";
                    dispField = "SpecialAccountCode";
                    columns.Add("SpecialAccountCode");
                    columns.Add("Description");
                    popupFilterStr = string.Empty;
                    name = "SA";
                    break;

                case TableType.Division:

                    fieldName = "DivisionId";
                    dispField = "Description";
                    columns.Add("DivisionCode");
                    columns.Add("Description");
                    valueField = "Id";
                    dataTable = DivisionLookupSource;
                    maintFormName = "Divisions";
                    popupFilterStr = string.Empty;
                    // Replaces the enum name otherwise passed as the constructor's second
                    // argument.
                    dispName = "Divisions";
                    name = "Division";
                    break;
                case TableType.CostCentre:
                    fieldName = "CostCentreId";
                    dispField = "CostCentreCode";
                    columns.Add("CostCentreCode");
                    columns.Add("Description");
                    dataTable = CostCentreLookupSource;
                    maintFormName = "CostCentreForm";
                    popupFilterStr = string.Empty;
                    handler = OnRefreshCostCentre;
                    name = "Cost Centre";
                    break;
                // The three transaction-code cases differ only in source table and handler. All
                // use field TransactionCodeId, display Format with a Sample column, and the
                // RunningNumbers form.
                case TableType.TransactionCodesCheque:
                    fieldName = "TransactionCodeId";
                    dispField = "Format";
                    columns.Add("Format");
                    columns.Add("Sample");
                    valueField = "Id";
                    dataTable = TransactionCodesChequeLookupSource;
                    maintFormName = "RunningNumbers";
                    popupFilterStr = string.Empty;
                    handler = OnRefreshTransactionCodesCheque;
                    dispName = "TransactionCodes";
                    name = "Format";
                    break;
                case TableType.TransactionCodesPV:
                    fieldName = "TransactionCodeId";
                    dispField = "Format";
                    columns.Add("Format");
                    columns.Add("Sample");
                    valueField = "Id";
                    dataTable = TransactionCodesPVLookupSource;
                    maintFormName = "RunningNumbers";
                    popupFilterStr = string.Empty;
                    handler = OnRefreshTransactionCodesPV;
                    dispName = "TransactionCodes";
                    name = "Format";
                    break;
                case TableType.TransactionCodesOR:
                    fieldName = "TransactionCodeId";
                    dispField = "Format";
                    columns.Add("Format");
                    columns.Add("Sample");
                    valueField = "Id";
                    dataTable = TransactionCodesORLookupSource;
                    maintFormName = "RunningNumbers";
                    popupFilterStr = string.Empty;
                    handler = OnRefreshTransactionCodesOR;
                    dispName = "TransactionCodes";
                    name = "Format";
                    break;

                // These types, and any TableType not named in the switch, leave fieldName empty
                // and so reach the exception below.
                case TableType.BankAccountSettings:
                case TableType.ChartOfAccount:
                case TableType.OpeningBalance:
                case TableType.TransactionCodes:
                case TableType.GLTransaction:
                case TableType.DefaultInterfaceAccounts:
                case TableType.CurrencyRateByPeriod:
                case TableType.APKnockOff:
                case TableType.ARKnockOff:
                case TableType.DeliveryAddresses:
                case TableType.AgentBudget:
                case TableType.ADAccountLinks:
                case TableType.CommissionRate:
                case TableType.MonthlyBudgets:
                    break;
            }

            // An empty fieldName is the only test for a missing case. For example,
            // TableType.OpeningBalance throws with a message naming OpeningBalance.
            if (fieldName == string.Empty)
                throw new Exception(string.Format("No LookUpFieldInfo was specified for table {0}", dispName));

            // Table records which TableType built the field, so later code can tell fields of the
            // same shape apart.
            _lf = new LookUpField(fieldName, dispName, valueField, dispField, sqlFilter, columns.ToArray()) {Table = table};

            if (sql != string.Empty) _lf.LookupSql = sql;

            // Each field gets a new BindingSource over the shared table, so fields keep their own
            // current position while sharing the rows.
            _lf.LookUpSource = new BindingSource {DataSource = dataTable};
            _lf.MaintenanceFormName = maintFormName;
            _lf.NullValue = nullValue;
            _lf.NullText = nullText;
            _lf.PopupFilterString = popupFilterStr;
            // A null handler, from the cases that set none, leaves the field without a refresh
            // hook.
            _lf.RefreshDataHandler = handler;
            _lf.UseDefaultValue = useDefVal;
            // The caption is overwritten only when a case set one; every case that sets a field
            // name also sets name.
            if (name != null)
            {
                _lf.Caption = name;
            }
            return _lf;
        }

        //Filter
        #region Filters

        public static string GetSpecialAccountFilter(GLAccountType accountType, bool isInclude, params SAType[] specialAccounts)
        {

            // Builds a DataView-style filter from the SAType enum: either only the listed
            // special-account codes, or every code except the listed ones.
            List<string> filterStrings = new List<string>();
            string filterString = string.Empty;

            foreach (SAType st in Enum.GetValues(typeof(SAType)))
            {
                // A value is kept when it is listed and isInclude is true, or unlisted and
                // isInclude is false; & on two bools gives the same result as &&. NONE becomes an
                // IS NULL test, and every other member is compared with its enum name in quotes.
                if ((specialAccounts.Contains(st) & isInclude) || (!specialAccounts.Contains(st) && !isInclude))
                {
                    if(st == SAType.NONE)
                        filterStrings.Add(string.Format("SpecialAccountCode IS NULL"));
                    else
                        filterStrings.Add(string.Format("SpecialAccountCode = '{0}'", st));

                }
            }
            // Example: Leaf, include, BAC and BOAC gives (IsActive = True Or IsActive IS NULL) AND
            // (SpecialAccountCode = 'BAC' OR SpecialAccountCode = 'BOAC') AND IsSubAccount = True,
            // with the terms in the enum's value order.
            filterString = String.Join(" OR ", filterStrings.ToArray());
            filterString = string.Format("(IsActive = True Or IsActive IS NULL) AND ({0})", filterString);
            // Both adds nothing, None requires IsSubAccount = False, and any other type, such as
            // Leaf, requires True.
            if (accountType != GLAccountType.Both)
                filterString += $" AND IsSubAccount = {(accountType == GLAccountType.None ? "False" : "True")}";

            return filterString;
        }

        #endregion

       
        public static ILookUpField GetOutputTaxCodeLookup()
        {
            // Takes a fresh tax field, which has already reloaded the tax table, and appends an
            // output-only clause, giving IsActive = True And IsOutPutTax = True.
            ILookUpField lookup = GetTaxCodeLookup();
            lookup.PopupFilterString += string.Format(" And IsOutPutTax = True");
            return lookup;
        }

        public static ILookUpField GetInputTaxCodeLookup()
        {
            ILookUpField lookup = GetTaxCodeLookup();
            // Input tax codes are those with IsOutPutTax false.
            lookup.PopupFilterString += string.Format(" And IsOutPutTax = False");
            return lookup;
        }

        public static ILookUpField GetTaxCodeLookup()
        {
            LookUpField lookup = new LookUpField("TaxCodeId", "Id", "TaxCode")
            {
                Caption = "Tax Code",
                PopupFilterString = "IsActive = True"
            };
            lookup.LayoutInfo.AddRange(new []{ "TaxCode", "Description"});
            // LayoutInfo.Add returns the new entry, so the rate column's format can be set on it
            // afterwards.
            var fi = lookup.LayoutInfo.Add("TaxRate");
            fi.FormatType = FormatType.Numeric;
            // The standard P specifier multiplies by 100 and adds a percent sign, so a stored 0.06
            // displays as about 6.00 %, depending on culture.
            fi.FormatString = $"p";
            lookup.LayoutInfo.Add("IsInclusive","Inclusive");
            lookup.MaintenanceFormName = "TaxCodeForm";
            // Unlike the tariff field, this one reloads tax codes every time it is built and sets
            // no refresh handler.
            RefreshTaxCodes();
            lookup.LookUpSource.DataSource = _dtTaxCodes;
            return lookup;
        }

        public static void RefreshTaxCodes()
        {
            _dtTaxCodes.Clear();
            // The inner join keeps only tax codes whose TaxTypeId matches a TaxTypes row. The
            // aliases give the cache table the plain column names Id and Description.
            LoadData(_dtTaxCodes, $"SELECT TC.Id AS Id, TaxCode, TT.TaxType AS TaxType,TC.Description AS Description,TaxRate,IsOutputTax, IsTaxInclusive,IsActive, GLAccountId, TaxDescription, TaxClass \r\nFROM TaxCodes TC\r\nJOIN TaxTypes TT ON TT.Id = TC.TaxTypeId");
            // AcceptChanges leaves the freshly loaded rows in the Unchanged state.
            _dtTaxCodes.AcceptChanges();
        }

        public static ILookUpField GetTariffCodeLookup()
        {
            LookUpField lookup = new LookUpField("TariffCodeId", "Id", "TariffCode")
            {
                Caption = "SST Tariff Code",
                PopupFilterString = "IsActive = True"
            };
            lookup.LayoutInfo.AddRange(new[] { "TariffCode", "Description" });
            lookup.MaintenanceFormName = "TariffCodeForm";
            // Tariff codes are not loaded when the field is built; it stays empty until this
            // handler or RefreshTariffCodes runs.
            lookup.RefreshDataHandler = (o, e) => RefreshTariffCodes();
            lookup.LookUpSource.DataSource = _dtTariffCodes;
            return lookup;
        }

        public static void RefreshTariffCodes()
        {
            _dtTariffCodes.Clear();
            LoadData(_dtTariffCodes, "select Id, TariffCode, Description, IsActive from TariffCodes");
            _dtTariffCodes.AcceptChanges();
        }



        #endregion

        #region RefreshDataHandler

        /// <summary>
        /// Reloads the cache behind one table type, for callers that know only the TableType.
        /// Creditors and Debtors also reload GL accounts. The listed no-op types, and any type not
        /// named, do nothing.
        /// </summary>
        public static void RefreshLookUpSource(TableType table)
        {
            switch (table)
            {
                case TableType.ChartOfAccount:
                case TableType.GLAccounts://GL Account
                    RefreshGLAccounts();
                    break;
                case TableType.Creditors:
                    RefreshCreditors();
                    RefreshGLAccounts();
                    break;
                case TableType.Debtors:
                    RefreshDebtors();
                    RefreshGLAccounts();
                    break;
                case TableType.Areas:
                    RefreshAreas();
                    break;
                case TableType.CreditorCategory:
                    RefreshAPCategories();
                    break;
                case TableType.Currencies:
                    RefreshCurrencies();
                    break;
                case TableType.DebtorCategory:
                    RefreshARCategories();
                    break;
                case TableType.Purchasers:
                    RefreshPurchasers();
                    break;
                case TableType.SalesPersons:
                    // SalesPersons, SystemUserGroups and Terms have no Refresh method, so their
                    // loads repeat the same queries GetLookUpFieldInfo's handlers use.
                    LoadData(_dtSalesPersons, "select * from salespersons");
                    break;
                case TableType.SystemUserGroups:
                    LoadData(_dtSysaVelUserRoles, "select * from SecuritySystemRole");
                    break;
                case TableType.Terms:
                    LoadData(_dt_Terms, "select * from terms");
                    break;
                case TableType.TransactionCodesCheque:
                    RefreshTransactionCodesCheque();
                    break;
                case TableType.TransactionCodesPV:
                    RefreshTransactionCodesPV();
                    break;
                case TableType.TransactionCodesOR:
                    RefreshTransactionCodesOR();
                    break;
                case TableType.OpeningBalance:
                case TableType.SpecialAccounts:
                case TableType.TransactionCodes:
                case TableType.GLTransaction:
                case TableType.DefaultInterfaceAccounts:
                case TableType.CurrencyRateByPeriod:
                case TableType.Projects:
                case TableType.Departments:
                    break;
            }
        }

        public static void RefreshCreditors()
        {
            // This is a delayed load from VW_Creditors: only the non-nullable columns and the five
            // listed ones are fetched now, and every other view column becomes a
            // DelayedDataColumn.
            DelayLoadData(_dtCreditor, "SELECT * FROM VW_Creditors", "VW_Creditors", new[] { "GLAccountId", "GLAccountCode", "CompanyCode", "CompanyName","CompanyName2" },false,"Id");
            _dtCreditor.Columns["Id"].ColumnMapping = MappingType.Hidden;
            _dtCreditor.Columns["GLAccountId"].ColumnMapping = MappingType.Hidden;
            // GSTTypeId is not among the initial columns, but DelayLoadData adds it as a delayed
            // column, so it exists to be hidden.
            _dtCreditor.Columns["GSTTypeId"].ColumnMapping = MappingType.Hidden;
        }


        public static void RefreshDebtors()
        {
            // Works the same way as creditors, with Status fetched up front because the debtor
            // field's popup filter tests it.
            DelayLoadData(_dtDebtors, "SELECT * FROM VW_Debtors", "VW_Debtors",new[] { "GLAccountId", "GLAccountCode", "CompanyCode", "CompanyName","CompanyName2","Status" }, false, "Id");
            _dtDebtors.Columns["Id"].ColumnMapping = MappingType.Hidden;
            _dtDebtors.Columns["GLAccountId"].ColumnMapping = MappingType.Hidden;
        }

        public static void RefreshStockLocations()
        {
            // A full reload comes first, then a placeholder row whose code and description are the
            // null text with a leading space; its other columns keep their defaults.
            LoadData(_dtStockLocation, "select * from StockLocations");
            var r = _dtStockLocation.NewRow();
            var nt = " " + LookUpFieldHelper.GetNullText();
            r["LocationCode"] = nt;
            r["Description"] = nt;
            r["IsActive"] = true;

            // InsertAt puts the placeholder first. A later refresh does not stack placeholders,
            // because LoadData clears all rows before filling.
            _dtStockLocation.Rows.InsertAt(r, 0);
        }

        public static void RefreshStockGroups()
        {
            LoadData(_dtStockGroups, "select * from StockGroups");
        }

        public static void RefreshStockCategories()
        {
            LoadData(_dtStockCategories, "select * from StockCategories");
        }

        public static void RefreshStockClasses()
        {
            LoadData(_dtStockClasses, "Select * From StockClasses");
        }

        public static void RefreshUOMs()
        {
            LoadData(_dtUOMs, "select * from UOMs");
        }

        public static void RefreshStocks()
        {
            var sql = "Select * From Stocks";
            // Stocks use table-qualified names in the narrowed select, such as
            // "Stocks"."StockCode".
            DelayLoadData(_dtStocks, sql, "Stocks",new[] {"StockCode","StockName","IsActive","IsBundled","CreateDate","StockControl"},true);

            // Sets Id as the key when the table has that column and no key yet; the merge in
            // RefreshStocksColumn depends on it.
            if (_dtStocks.PrimaryKey.Length == 0 && _dtStocks.Columns.Contains("Id"))
                _dtStocks.PrimaryKey = new[] { _dtStocks.Columns["Id"] };

            // Adds four code columns, each with a query that pairs a stock Id with a code from the
            // joined table. The Contains checks stop a repeated refresh from adding them twice.
            if (!_dtStocks.Columns.Contains("GroupCode")) _dtStocks.Columns.Add(new DelayedDataColumn("GroupCode") { Sql = "Select S.Id, GroupCode From Stocks S Join StockGroups Q ON S.GroupId = Q.Id" });
            if (!_dtStocks.Columns.Contains("CategoryCode")) _dtStocks.Columns.Add(new DelayedDataColumn("CategoryCode") { Sql = "Select S.Id, CategoryCode From Stocks S Join StockCategories Q ON S.CategoryId = Q.Id" });
            if (!_dtStocks.Columns.Contains("ClassCode")) _dtStocks.Columns.Add(new DelayedDataColumn("ClassCode") { Sql = "Select S.Id, ClassCode From Stocks S Join StockClasses Q ON S.ClassId = Q.Id" });
            if (!_dtStocks.Columns.Contains("LocationCode")) _dtStocks.Columns.Add(new DelayedDataColumn("LocationCode") { Sql = "Select S.Id, LocationCode From Stocks S Join StockLocations Q ON S.DefaultLocationId = Q.Id" });
        }

        /// <summary>
        /// Re-reads one column of the stock cache and merges it into the cached rows by Id. It does
        /// nothing while the table is empty or lacks the column.
        /// </summary>
        public static void RefreshStocksColumn(string columnName, string filter = null)
        {
            if (_dtStocks != null && _dtStocks.Rows.Count > 0 && _dtStocks.Columns.Contains(columnName))
            {
                // Doubling ] escapes it inside the bracketed name, so a column named a]b is sent
                // as [a]]b]. The filter is appended as written.
                var sql = $"SELECT Id, [{columnName.Replace("]", "]]")}] FROM Stocks";
                if (!string.IsNullOrEmpty(filter))
                    sql += " Where " + filter;

                // Merge matches rows by primary key and would append rows without one, so the key
                // is set before merging.
                if (_dtStocks.PrimaryKey.Length == 0 && _dtStocks.Columns.Contains("Id"))
                {
                    _dtStocks.PrimaryKey = new[] { _dtStocks.Columns["Id"] };
                    _dtStocks.Columns["Id"].ColumnMapping = MappingType.Hidden;
                }

                using (var cn = ConnectionHelper.CreateConnection())
                {
                    var dt = new DataTable();
                    IDbCommand cmd = cn.CreateCommand();
                    cmd.CommandText = sql;
                    using (var rd = cmd.ExecuteReader())
                    {
                        dt.Load(rd);
                    }

                    // With preserveChanges false, the fetched values overwrite the cached ones,
                    // including unsaved edits. An Id not yet cached arrives as a new row that
                    // holds only Id and this column.
                    _dtStocks.Merge(dt, false);
                }
            }
        }

        //Creditors,Debtors
        internal static void RefreshGLAccounts()
        {
            // Loads the whole view, then hides the key and foreign-key columns. The view must
            // return all six names, or the indexer yields null and the assignment throws.
            LoadData(_dtGLAccounts, "SELECT * FROM VW_GLAccounts");
            _dtGLAccounts.Columns["Id"].ColumnMapping = MappingType.Hidden;
            _dtGLAccounts.Columns["ParentId"].ColumnMapping = MappingType.Hidden;
            _dtGLAccounts.Columns["CurrencyId"].ColumnMapping = MappingType.Hidden;
            _dtGLAccounts.Columns["GSTTypeId"].ColumnMapping = MappingType.Hidden;
            _dtGLAccounts.Columns["SpecialAccountId"].ColumnMapping = MappingType.Hidden;
            _dtGLAccounts.Columns["AccountId"].ColumnMapping = MappingType.Hidden;
        }

        //Debtors,Creditors,Areas
        public static void RefreshCurrencies()
        {
            LoadData(_dtCurrencies, "select * from currencies");
        }

        // Areas
        public static void RefreshAreas()
        {
            LoadData(_dtAreas, "select * from areas");
        }

        //Creditors
        public static void RefreshAPCategories()
        {
            LoadData(_dtAPCategories, "select * from CreditorCategory");
        }
        //purchasers
        public static void RefreshPurchasers()
        {
            LoadData(_dtPurchasers, "select * from Purchasers");
        }
        //Debtors
        public static void RefreshARCategories()
        {
            LoadData(_dtARCategories, "select * from DebtorCategory");
        }

        internal static void RefreshProjects()
        {
            // This is to filter out Top level code ,because when adding an item to the grid lookup,
            // it wont add with the correct Id if there is more than on item in the look up and
            // when Updating Projects table unique code voilation will occur.
            LoadData(_dtProjects, "Select P1.*, P2.ProjectCode as ParentProjectCode from Projects P1 left join Projects P2 on P1.ParentId = P2.Id Where P1.Id not in ( Select IsNull(ParentId,0) From Projects ) and P1.IsActive = 1 Order by ProjectCode");
            foreach (DataColumn dc in _dtProjects.Columns)
            {
                // Marks Hidden every integer column whose name ends in Id, and every Guid column
                // whatever its name.
                if ((dc.ColumnName.EndsWith("Id") && dc.DataType==typeof(int)) || dc.DataType== typeof(Guid)) dc.ColumnMapping = MappingType.Hidden;
            }

            // Adds the same kind of placeholder row as stock locations, with a leading space
            // before the null text; ParentProjectCode and the ids stay unset.
            var r = _dtProjects.NewRow();
            var nt = " " + LookUpFieldHelper.GetNullText();
            r["ProjectCode"] = nt;
            r["Description"] = nt;
            
            _dtProjects.Rows.InsertAt(r, 0);
        }

        internal static void RefreshCostCentre()
        {
            // This is to filter out Top level code ,because when adding an item to the grid lookup,
            // it wont add with the correct Id if there is more than on item in the look up and
            // when Updating CostCentre table unique code voilation will occur.
            LoadData(_dtCostCentre, "Select * from CostCentre Where Id not in  ( Select IsNull(ParentId,0) From CostCentre ) and IsActive = 1 Order by CostCentreCode");
            // Uses the same placeholder pattern, but without the leading space.
            var r = _dtCostCentre.NewRow();
            var nt = LookUpFieldHelper.GetNullText();
            r["CostCentreCode"] = nt;
            r["Description"] = nt;
            _dtCostCentre.Rows.InsertAt(r, 0);
        }

        internal static void RefreshDivisions()
        {
            LoadData(_dtDivisions, "Select * from Divisions");
        }

        internal static void RefreshTransactionCodesCheque()
        {
            // Loads the codes for one TableId, adds the computed Sample column once, then fills it
            // for each row.
            LoadData(_dtTransactionCodesCheque, "select * from TransactionCodes where TableId = 97");

            if (!_dtTransactionCodesCheque.Columns.Contains("Sample"))
                _dtTransactionCodesCheque.Columns.Add("Sample", typeof(string));

            for (int i = 0; i < _dtTransactionCodesCheque.Rows.Count; i++)
            {
                var row = _dtTransactionCodesCheque.Rows[i];
                // The row indexer returns DBNull for a NULL, never null, and DBNull.ToString() is
                // empty, so a NULL Format or SuffixFillChar still becomes an empty string.
                var formatObj = row["Format"];
                var fillCharObj = row["SuffixFillChar"];
                var nextNumObj = row["NextNumber"];

                // Samples use the current time, read again for each row.
                var date = DateTime.Now;
                var format = formatObj == null ? "" : formatObj.ToString();
                var fillChar = fillCharObj == null ? "" : fillCharObj.ToString();
                // A DB NULL is a DBNull, not null, so it is tested as well and falls back to 1.
                var nextNumber = nextNumObj == null || nextNumObj == DBNull.Value ? 1 : Convert.ToInt32(nextNumObj);
                // For example, a row whose NextNumber is NULL is rendered with number 1; the last
                // two arguments are always empty strings.
                var sample = TransactionCodeHelper.GetTransactionCode(format, nextNumber, fillChar, date, "", "");
                row["Sample"] = sample;
            }
        }

        internal static void RefreshTransactionCodesPV()
        {
            // The PV set covers two TableId values, joined with OR.
            LoadData(_dtTransactionCodesPV, "select * from TransactionCodes where TableId = 2 or TableId = 14");

            if (!_dtTransactionCodesPV.Columns.Contains("Sample"))
                _dtTransactionCodesPV.Columns.Add("Sample", typeof(string));

            for (int i = 0; i < _dtTransactionCodesPV.Rows.Count; i++)
            {
                var row = _dtTransactionCodesPV.Rows[i];
                var formatObj = row["Format"];
                var fillCharObj = row["SuffixFillChar"];
                var nextNumObj = row["NextNumber"];

                var date = DateTime.Now;
                var format = formatObj == null ? "" : formatObj.ToString();
                var fillChar = fillCharObj == null ? "" : fillCharObj.ToString();
                var nextNumber = nextNumObj == null || nextNumObj == DBNull.Value ? 1 : Convert.ToInt32(nextNumObj);
                var sample = TransactionCodeHelper.GetTransactionCode(format, nextNumber, fillChar, date, "", "");
                row["Sample"] = sample;
            }
        }

        internal static void RefreshTransactionCodesOR()
        {
            // Runs the same routine as the cheque and PV versions, for one TableId.
            LoadData(_dtTransactionCodesOR, "select * from TransactionCodes where TableId = 3");

            if (!_dtTransactionCodesOR.Columns.Contains("Sample"))
                _dtTransactionCodesOR.Columns.Add("Sample", typeof(string));

            for (int i = 0; i < _dtTransactionCodesOR.Rows.Count; i++)
            {
                var row = _dtTransactionCodesOR.Rows[i];
                var formatObj = row["Format"];
                var fillCharObj = row["SuffixFillChar"];
                var nextNumObj = row["NextNumber"];

                var date = DateTime.Now;
                var format = formatObj == null ? "" : formatObj.ToString();
                var fillChar = fillCharObj == null ? "" : fillCharObj.ToString();
                var nextNumber = nextNumObj == null || nextNumObj == DBNull.Value ? 1 : Convert.ToInt32(nextNumObj);
                var sample = TransactionCodeHelper.GetTransactionCode(format, nextNumber, fillChar, date, "", "");
                row["Sample"] = sample;
            }
        }

        /// <summary>
        /// Builds the narrowed SELECT for DelayLoadData from every non-nullable schema column plus
        /// the initial columns, in double quotes. Example: non-nullable Id and CompanyCode, with
        /// initial CompanyCode and Status on VW_Debtors, give SELECT "Id", "CompanyCode", "Status"
        /// FROM "VW_Debtors".
        /// </summary>
        internal static string GetRequiredColumnsSql(DataTable dataTable, string tableName, string[] initialColumns, bool useFullQualifiedName = false)
        {
            List<string> selectedColumns = new List<string>();
            foreach (DataColumn dataCol in dataTable.Columns)
            {
                if (!dataCol.AllowDBNull) selectedColumns.Add(GetQualifiedColumnName(tableName, dataCol.ColumnName, useFullQualifiedName));
            }

            foreach (string str in initialColumns)
            {
                string qualifiledName = GetQualifiedColumnName(tableName, str, useFullQualifiedName);
                // Both sides are lowercased before comparing, so CompanyCode and companycode count
                // as one column and the first spelling is kept.
                if (selectedColumns.Find(s => s.ToLower() == qualifiledName.ToLower()) == null) selectedColumns.Add(qualifiledName);
            }

            // SQL Server reads double quotes as identifier delimiters when QUOTED_IDENTIFIER is
            // on, which is the default for SqlClient connections.
            string sql = string.Format("SELECT {0} FROM \"{1}\"", string.Join(", ", selectedColumns), tableName);

            return sql;
        }


        /// <summary>
        /// Quotes a column name, adding the quoted table name when asked, for example
        /// "Stocks"."StockCode" instead of "StockCode".
        /// </summary>
        private static string GetQualifiedColumnName(string tableName, string columnName,bool useFullQualifiedName= false)
        {
            string str = columnName;
            if (useFullQualifiedName)
                str = string.Format("\"{0}\".\"{1}\"", tableName, columnName);
            else
                str = string.Format("\"{0}\"", columnName);


            return str;
        }


        /// <summary>
        /// Fetches only a narrowed set of columns now and records the rest as DelayedDataColumns
        /// that know their table and key. FillSchema first reads the full shape of delaySql without
        /// rows; the adapter's command is then replaced by the narrowed select before Fill runs.
        /// </summary>
        internal static void DelayLoadData(DataTable dataTable, string delaySql,string tableName, string[] initialColumns, bool useFullQualifiedName = false, string primaryKey = "Id")
        {
            if (_queue.Contains(dataTable)) return;
            try
            {
                _queue.Add(dataTable);

                // Clearing removes rows but keeps columns, so DelayedDataColumns from earlier
                // loads survive.
                dataTable.Clear();

                // A table that has been detached from any DataSet is put back into _dsLookup.
                if (dataTable.DataSet == null)
                {
                    _dsLookup.Tables.Add(dataTable);
                }

                DataTable schemaTable = new DataTable();

                using (IDbConnection cn = ConnectionHelper.CreateConnection())
                {
                    // DbDataAdapter opens a closed connection for FillSchema and Fill and closes
                    // it afterwards, so this code does not open it.
                    SqlDataAdapter sqlDA = new SqlDataAdapter(delaySql, (SqlConnection)cn);
                    // SchemaType.Source keeps the source names and nullability that
                    // GetRequiredColumnsSql tests.
                    sqlDA.FillSchema(schemaTable, SchemaType.Source);
                    string selectSql = GetRequiredColumnsSql(schemaTable, tableName, initialColumns, useFullQualifiedName);
                    sqlDA.SelectCommand.CommandText = selectSql;
                    sqlDA.Fill(dataTable);
                }

                // The primaryKey column must be among the fetched columns; otherwise the indexer
                // returns null and this statement throws.
                dataTable.Columns[primaryKey].ColumnMapping = System.Data.MappingType.Hidden;

                dataTable.PrimaryKey = new[] { dataTable.Columns[primaryKey] };

                // Columns that Fill created stay plain columns. An earlier DelayedDataColumn is
                // marked not loaded, to match the rows just cleared. Any other source column is
                // added as a new delayed column.
                foreach (DataColumn col in schemaTable.Columns)
                {

                    if (dataTable.Columns.Contains(col.ColumnName))
                    {
                        var c = dataTable.Columns[col.ColumnName] as DelayedDataColumn;
                        if (c != null)
                        {
                            c.IsLoaded = false;
                        }
                    }
                    else
                    {
                        var dlDC = new DelayedDataColumn(col.ColumnName, col.DataType, tableName, primaryKey);

                        dataTable.Columns.Add(dlDC);
                    }
                }
            }
            finally
            {
                // The table leaves the queue even when the query throws, so a later load of it is
                // not blocked.
                _queue.Remove(dataTable);
            }
        }

        /// <summary>
        /// Clears and refills a table from any query for the simple lookups. Fill creates missing
        /// columns from the result and keeps existing ones such as Sample or UserId, which is why
        /// an empty Columns collection means "never loaded".
        /// </summary>
        public static void LoadData(DataTable dataTable, string sql)
        {
            // Returns at once when the table is already being loaded, leaving its current rows as
            // they are.
            if (_queue.Contains(dataTable)) return;
            _queue.Add(dataTable);

            try
            {
                dataTable.Clear();
                using (IDbConnection cn = ConnectionHelper.CreateConnection())
                {
                    using (SqlDataAdapter adpCurrency = new SqlDataAdapter(sql, (SqlConnection)cn))
                    {
                        adpCurrency.Fill(dataTable);
                    }
                }
            }
            finally
            {
                // The table leaves the queue in finally, so a failed query does not block every
                // later load of it.
                _queue.Remove(dataTable);
            }
        }

        #endregion
    }
}
