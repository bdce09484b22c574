using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace PelriNo.Report.Utils
{
    /// <summary>
    /// Reads the rows of the database views that report results are mapped to.
    /// </summary>
    public static class QueryHelper
    {
        public static ICollection<T> GetObjectsFromView<T>(Session session, CriteriaOperator criteria)
        {
            return new XPCollection<T>(session, criteria);
        }

        /// <summary>
        /// The rows of the named view, as objects of the result type that the view is mapped to.
        /// </summary>
        public static ICollection GetObjectsFromView(Session session, Type resultType, string viewName, CriteriaOperator criteria)
        {
            return new XPCollection(session, resultType, criteria);
        }
    }
}
