/*
 * Read-only flag telling whether a record posts to accounting.
 */
namespace PelriNo.Interfaces
{
    public interface IPostToAccounting
    {
        bool IsPostToAccounting { get; }
    }
}
