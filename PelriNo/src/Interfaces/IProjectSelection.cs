/*
 * Exposes, read-only, the project type that a record selects.
 */
using PelriNo.Enums;

namespace PelriNo.Interfaces
{
    public interface IProjectSelection
    {
        ProjectTypes ProjectType { get; }
    }
}
