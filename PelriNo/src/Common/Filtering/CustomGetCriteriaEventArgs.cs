using System;
using DevExpress.Data.Filtering;

namespace PelriNo.Common.Filtering
{
    /// <summary>
    /// Lets a handler supply the criteria of a field filter in place of the one it would build.
    /// </summary>
    public class CustomGetCriteriaEventArgs : EventArgs
    {
        public CriteriaOperator Criteria { get; set; }
    }
}
