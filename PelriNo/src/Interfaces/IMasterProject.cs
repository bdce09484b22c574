/*
 * Pairs a master record's project with its list of project detail lines.
 */
using System.Collections.Generic;
using PelriNo.BO.Others;

namespace PelriNo.Interfaces
{
    public interface IMasterProject
    {
        Project Project { get; }
        IList<IDetailProject> Details { get; } 
    }
}
