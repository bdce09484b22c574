/*
 * Master side of a master-detail pair, which exposes its details as a non-generic IList.
 */
using System.Collections;

namespace PelriNo.Interfaces
{
    public interface IMasterObject
    {
        IList DetailsCollection { get; } 
    }
}
