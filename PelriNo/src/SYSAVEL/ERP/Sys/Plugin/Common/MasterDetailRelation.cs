/*
 * Describes a parent-child link between two tables by table and column names. Constructors that
 * take TableType store the enum's name in ParentTable and ChildTable and also keep the enum
 * values. The all-string constructor leaves the TableType properties at their default.
 */
using System;
using PelriNo.Common;

namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    public class MasterDetailRelation
    {
        /// <summary>
        /// Only this constructor takes the relation name from the caller.
        /// </summary>
        public MasterDetailRelation(string relationName, TableType parentTable, string parentColumnName, TableType childTable, string childColumnName)
        {
            RelationName = relationName;
            ParentTable = parentTable.ToString();
            ParentColumnName = parentColumnName;
            ChildTable = childTable.ToString();
            ChildColumnName = childColumnName;
            ParentTransactionTable = parentTable;
            ChildTransactionTable = childTable;
        }

        public MasterDetailRelation(string parentTable, string parentColumnName, string childTable, string childColumnName)
        {
            // Without an explicit name, the relation is named parent then child joined by " - ",
            // so tables Orders and Lines give "Orders - Lines".
            RelationName = String.Format("{0} - {1}", parentTable.ToString(), childTable.ToString());
            ParentTable = parentTable;
            ParentColumnName = parentColumnName;
            ChildTable = childTable;
            ChildColumnName = childColumnName;
        }

        /// <summary>
        /// Works like the first constructor except that the name is built from the two table names.
        /// </summary>
        public MasterDetailRelation(TableType parentTable, string parentColumnName, TableType childTable, string childColumnName)
        {
            RelationName = String.Format("{0} - {1}", parentTable.ToString(), childTable.ToString());
            ParentTable = parentTable.ToString();
            ParentColumnName = parentColumnName;
            ChildTable = childTable.ToString();
            ChildColumnName = childColumnName;
            ParentTransactionTable = parentTable;
            ChildTransactionTable = childTable;
        }

        public string RelationName { get; set; }
        public string ParentTable { get; set; }
        public string ParentColumnName { get; set; }
        public string ChildTable { get; set; }
        public string ChildColumnName { get; set; }
        public TableType ParentTransactionTable { get; set; }
        public TableType ChildTransactionTable { get; set; }
    }
}
