/*
 * Maintenance record that groups a code, a description, an optional default project and five
 * required GL account references: sales, sales return, cash sales, purchase and purchase return.
 * Every account property uses the same lookup filter and the same required rule, so a group cannot
 * be saved until all five are chosen from active accounts that are not sub-accounts. Values live
 * in XPO's property store through GetPropertyValue and SetPropertyValue, with no backing fields.
 * Records are shown and referenced by PostingAccountGroupCode, the class is tagged with the
 * inventory, sales and customer-meter module values, and RuleObjectNotInUse is applied to the
 * whole class.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.BaseImpl;
using System.ComponentModel;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.ValidationRules;
using PelriNo.Attributes;

namespace PelriNo.BO.Maint
{
    [NavigationItem("Maintenance")]
    [ImageName("BO_COA")]
    [System.ComponentModel.DisplayName("Posting Account Groups")]
    [SysaVelModule(ModuleValue.InventoryManage, 
               ModuleValue.SalesManage, 
               ModuleValue.CustomerMeter, 
               ModuleValue.SalesManageNP)]
    [DefaultProperty("PostingAccountGroupCode")]
    [FriendlyKeyProperty("PostingAccountGroupCode")]
    [RuleObjectNotInUse()]
    public class PostingAccountGroups : XPBaseObject
    {
        public PostingAccountGroups(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        /// <summary>
        /// Key(true) on a Guid has XPO create a new Guid on save; the key is hidden from both list
        /// and detail views.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id { get => GetPropertyValue<Guid>("Id"); set => SetPropertyValue<Guid>("Id", value); }

        /// <summary>
        /// Size(20) caps the code column. Unlike the account fields below, no required or unique
        /// rule is attached to it.
        /// </summary>
        [Size(20)]
        [ExcelTemplateMember]
        public string PostingAccountGroupCode { get => GetPropertyValue<string>("PostingAccountGroupCode"); set => SetPropertyValue<string>("PostingAccountGroupCode", value); }

        [ExcelTemplateMember]
        public string Description { get => GetPropertyValue<string>("Description"); set => SetPropertyValue<string>("Description", value); }
        /// <summary>
        /// Only active projects appear in the lookup. No required rule is attached, so the group
        /// may have no project, and the value is stored in column ProjectId.
        /// </summary>
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        [ToolTip("This default project will be replaced by User/User Role Default Settings if the features are enabled.")]
        [Persistent("ProjectId")]
        [SysaVelModule1Member(ModuleValue.All)]
        public Project Project { get => GetPropertyValue<Project>("Project"); set => SetPropertyValue<Project>("Project", value); }

        /// <summary>
        /// Every account lookup in this class shares this filter: active, not a sub-account, and
        /// SpecialAccount either null or one of the listed ids. An account tagged with any other
        /// special account id cannot be picked.
        /// </summary>
        [VisibleInListView(false)]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [Persistent("SalesAccountId")]
        public GLAccount SalesAccount { get => GetPropertyValue<GLAccount>("SalesAccount"); set => SetPropertyValue<GLAccount>("SalesAccount", value); }

        [VisibleInListView(false)]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [Persistent("SalesReturnAccountId")]
        public GLAccount SalesReturnAccount { get => GetPropertyValue<GLAccount>("SalesReturnAccount"); set => SetPropertyValue<GLAccount>("SalesReturnAccount", value); }

        /// <summary>
        /// DevExpress.Xpo.DisplayName is written out in full because System.ComponentModel is also
        /// imported and declares an attribute of the same name, which would make a bare DisplayName
        /// ambiguous.
        /// </summary>
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Cash Sales Acc")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [Persistent("CashSalesAccountId")]
        public GLAccount CashSalesAccount { get => GetPropertyValue<GLAccount>("CashSalesAccount"); set => SetPropertyValue<GLAccount>("CashSalesAccount", value); }

        /// <summary>
        /// Same filter and required rule as the sales-side accounts, stored in column
        /// PurchaseAccountId; PurchaseReturnAccount below follows the same pattern with its
        /// attributes in a different order, which changes nothing.
        /// </summary>
        [VisibleInListView(false)]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [Persistent("PurchaseAccountId")]
        public GLAccount PurchaseAccount { get => GetPropertyValue<GLAccount>("PurchaseAccount"); set => SetPropertyValue<GLAccount>("PurchaseAccount", value); }

        [VisibleInListView(false)]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [ExcelTemplateMember]
        [RuleRequiredField]
        [Persistent("PurchaseReturnAccountId")]
        public GLAccount PurchaseReturnAccount { get => GetPropertyValue<GLAccount>("PurchaseReturnAccount"); set => SetPropertyValue<GLAccount>("PurchaseReturnAccount", value); }


    }
}
