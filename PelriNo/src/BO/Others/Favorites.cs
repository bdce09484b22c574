/*
 * A persistent favorite entry that ties a user name to a view id and caption, with a report flag,
 * an image name and report type text of unlimited size.
 */
using DevExpress.Xpo;
using System;
using System.ComponentModel;

namespace PelriNo.BO.Others
{
    public class Favorites : PersistentBase
    {
        public Favorites(Session session) : base(session)
        {
        }

        /// <summary>
        /// These are plain auto-properties, so changes raise no change notification. The Guid key
        /// has no generated value and stays empty unless the creator assigns it.
        /// </summary>
        [Key, Browsable(false)]
        public Guid Id { get; set; }

        public string UserName { get; set; }

        public string ViewId { get; set; }

        public string ViewName { get; set; }

        public bool IsReport { get; set; }

        public string ImageName { get; set; }

        [Size(SizeAttribute.Unlimited)]
        public string ReportType { get; set; }
    }
}
