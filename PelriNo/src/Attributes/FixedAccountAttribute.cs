/*
 * Two class-level string tags, each applied once per class: DocTypeAttribute holds a document type
 * and is inherited by default, while JournalTypeAttribute holds a journal type and is not
 * inherited.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DocTypeAttribute : System.Attribute
    {
        public string DocType { get; private set; }

        public DocTypeAttribute(string docType)
        {
            DocType = docType;
        }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class JournalTypeAttribute : System.Attribute
    {
        public string JournalType { get; private set; }

        public JournalTypeAttribute(string journalType)
        {
            JournalType = journalType;
        }
    }
}
