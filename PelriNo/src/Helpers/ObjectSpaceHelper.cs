using DevExpress.Xpo;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Where an object stands in its object space.
    /// </summary>
    public static class ObjectSpaceHelper
    {
        /// <summary>
        /// True when the object's session is not nested in another unit of work, so its commit is
        /// the one that writes the object to the database.
        /// </summary>
        public static bool IsRoot(this XPBaseObject obj)
        {
            return obj != null && !(obj.Session is NestedUnitOfWork);
        }

        public static bool IsNew(XPBaseObject obj)
        {
            return obj.Session.IsNewObject(obj);
        }
    }
}
