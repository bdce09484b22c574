/*
 * Project selection modes AllProjects, NoProject and Projects, numbered 0 to 2.
 */
namespace PelriNo.Enums
{
    public enum ProjectTypes
    {
        AllProjects,
        NoProject,
        Projects
    }
}
