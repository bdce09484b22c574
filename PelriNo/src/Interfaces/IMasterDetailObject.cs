/*
 * Lets a detail record get and set the master object it belongs to.
 */
namespace PelriNo.Interfaces
{
    public interface IMasterDetailObject
    {
        IMasterObject MasterObject { get; set; }
    }
}
