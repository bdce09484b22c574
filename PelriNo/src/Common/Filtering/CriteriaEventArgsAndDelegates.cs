/*
 * Declares the handler signature taking a sender and a CustomGetCriteriaEventArgs.
 */
using DevExpress.Data.Filtering;

namespace PelriNo.Common.Filtering
{
    public delegate void CustomGetCriteriaEventHandler(object sender, CustomGetCriteriaEventArgs e);
}
