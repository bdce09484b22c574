/*
 * A detail's settable project plus its IMasterProject master object.
 */
using PelriNo.BO;
using PelriNo.BO.Others;

namespace PelriNo.Interfaces
{
    public interface IDetailProject
    {
        Project Project { get; set; }
        IMasterProject MasterObject { get; }
    }
}
