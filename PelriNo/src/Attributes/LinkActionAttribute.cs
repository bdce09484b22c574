/*
 * Attribute for properties that holds an action identifier and, optionally, a choice-item path.
 * With the one-argument constructor, ChoiceItemIdPath stays null. At most one is allowed per
 * property, and the attribute is marked inheritable.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LinkActionAttribute : Attribute
    {
        private string actionID;
        private string choiceIdPath;
    
        public LinkActionAttribute(string actionID)
        {
            this.actionID = actionID;
        }
    
        public LinkActionAttribute(string actionID, string choiceIdPath)
        {
            this.actionID = actionID;
            this.choiceIdPath = choiceIdPath;
        }
    
        public string ActionID { get { return actionID; } }
        public string ChoiceItemIdPath { get { return choiceIdPath; } }
    }
}
