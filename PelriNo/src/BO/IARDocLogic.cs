/*
 * Attaches an empty domain-logic class to IARDoc; it adds no behavior.
 */
using PelriNo.BO;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys;

namespace PelriNo.BO
{
    [DomainLogic(typeof(IARDoc))]
    public class IARDocLogic
    {

    }
}
