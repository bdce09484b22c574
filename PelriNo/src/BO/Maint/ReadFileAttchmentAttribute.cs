/*
 * Class-level attribute that inherits FileAttachmentAttribute unchanged, naming the file-data
 * property, allowed once per class.
 */
using System;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;

namespace PelriNo.BO.Maint
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]

    public class ReadFileAttchmentAttribute : FileAttachmentAttribute
    {
        public ReadFileAttchmentAttribute(string fileDataPropertyName) : base(fileDataPropertyName) { }
    }
}
