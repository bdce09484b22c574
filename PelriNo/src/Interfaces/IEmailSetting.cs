/*
 * A settable email address alongside a read-only object Id.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using System;

namespace PelriNo.Interfaces
{
    public interface IEmailSetting
    {
        Guid ObjectId { get;}
        string Email { get; set; }
    }
}
