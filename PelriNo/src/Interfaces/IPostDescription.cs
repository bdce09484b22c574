/*
 * Settable switch for posting a GL description, plus the read-only texts to post.
 */
namespace PelriNo.Interfaces
{
    public interface IPostDescription
    {
        bool PostGLDescription { get; set; }
        string PostDescription { get; }
        string PostPayReceiveDescription { get; }
    }
}
