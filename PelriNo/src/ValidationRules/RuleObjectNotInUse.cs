/*
 * Delete-time validation that blocks removing an object while other data still refers to it. The
 * attribute is placed on a class and registers RuleObjectNotInUse with
 * RuleObjectNotInUseProperties, optionally carrying tables to ignore. When validated, the rule
 * asks ValidationHelper.ObjectInUseBy for a referencing table name. It then turns that name into a
 * readable label, stored in InUseBy for use by the failure message.
 */
using DevExpress.Data.Helpers;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.Helpers;
using System;
using System.ComponentModel;

namespace PelriNo.ValidationRules;

public class RuleObjectNotInUseProperties : RuleBaseProperties, IRuleObjectNotInUseProperties {
    [Browsable(false)]
    public string InUseBy { get; set; }
    public string MessageTemplateFailed { get; set; }
    public string ExcludeTables { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class RuleObjectNotInUseAttribute : RuleBaseAttribute {
    public RuleObjectNotInUseAttribute() : base(DefaultContexts.Delete) { }
    public RuleObjectNotInUseAttribute(string excludeTables) : base(DefaultContexts.Delete) {
        Properties.ExcludeTables = excludeTables;
    }
    protected override Type RuleType { get { return typeof(RuleObjectNotInUse); } }
    protected override Type PropertiesType { get { return typeof(RuleObjectNotInUseProperties); } }
    protected RuleObjectNotInUseProperties Properties { get { return (RuleObjectNotInUseProperties)base.Properties; } }
}

public class RuleObjectNotInUse : RuleBase {
    #region IRuleObjectNotInUseProperties Members
    public RuleObjectNotInUse(IRuleObjectNotInUseProperties properties)
        : base(properties) { }

    public IRuleObjectNotInUseProperties Properties {
        get { return (IRuleObjectNotInUseProperties)base.Properties; }
    }

    public override Type PropertiesType {
        get { return typeof(RuleObjectNotInUseProperties); }
    }

    #endregion

    protected override bool IsValidInternal(object target, out string errorMessageTemplate) {
        // Requires an XPO object space; any other kind fails this cast.
        XPObjectSpace objectSpace = (XPObjectSpace)targetObjectSpace;
        Session session = objectSpace.Session;
        string tableName = null;
        if (Properties.ExcludeTables != null) {
            // Entries are split on ',' or ';' without trimming, so "A, B" yields "A" and " B".
            tableName = ValidationHelper.ObjectInUseBy(session, target, Properties.ExcludeTables.Split(',', ';'));
        } else {
            tableName = ValidationHelper.ObjectInUseBy(session, target);
        }
        errorMessageTemplate = Properties.MessageTemplateFailed;

        // A non-null table name means a reference was found; the first persistent class mapped to
        // that table supplies its caption as the label.
        if (tableName != null) {
            foreach (XPClassInfo ci in session.Dictionary.Classes) {
                if (ci.TableName == tableName) {
                    Properties.InUseBy = CaptionHelper.GetClassCaption(ci.FullName);
                    break;
                }
            }
            // When no caption is stored, the table name split at its capitals becomes the label.
            if (string.IsNullOrEmpty(Properties.InUseBy))
                Properties.InUseBy = SplitStringHelper.SplitPascalCaseString(tableName);

            return false;
        }

        return true;
    }
}
