/*
 * A stock category master record identified by a required, unique code, with a description and an
 * active flag. New categories start active. The merge interface exposes the code as the code and
 * the description as the name, and TableTypes names the one category table.
 */
namespace PelriNo.BO.Stock {
    using DevExpress.ExpressApp.ConditionalAppearance;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using Helpers;
    using PelriNo.BO.Stock;
    using PelriNo.Common;
    using PelriNo.Sys;
    using PelriNo.Sys.Interfaces;
    using PelriNo.Sys.Security;
    using PelriNo.ValidationRules;
    using System.Linq;
    using Attributes;

    [SysaVelStarterPackPlusModule("")]
    [SysaVelModule(ModuleValue.StarterPack, ModuleValue.Professional, ModuleValue.Enterprise)]
    [NavigationItem("Stocks"), VisibleInReports, System.ComponentModel.DisplayName("Stock Categories"), ImageName("DocumentMap"), System.ComponentModel.DefaultProperty("CategoryCode"), FriendlyKeyProperty("CategoryCode"), DefaultClassOptions(), ModelDefault("IsCloneable", "True")]
    [SalesPermissions("Navigate;Read"), PurchasePermissions("Navigate;Read"), ManagerPermissions("Navigate;Read")]
    [RuleObjectNotInUse]
    [OnlineVideo(typeof(StockCategories))]
    public class StockCategories: XPBaseObject, IMergable, IUserDefineField , INotifyMessage {
         
         private System.Guid fId;
        /// <summary>
        /// Key(true) has XPO generate the Guid when the object is first saved.
        /// </summary>
        [Key(true)]
        public System.Guid Id {
            get { return fId; }
            set { SetPropertyValue(nameof(this.Id), ref fId, value); }
        }
        
        
        /// <summary>
        /// The code is required and unique, limited to 20 characters, and excluded from cloning, so
        /// a copied category must be given a new code before it passes validation.
        /// </summary>
        private string fCategoryCode;
        [NonCloneable, Size(20), 
        ]
        [
            RuleUniqueValue(), RuleRequiredField()
        ]
        [ExcelTemplateMember]
        public string CategoryCode {
            get { return fCategoryCode; }
            set { SetPropertyValue(nameof(this.CategoryCode), ref fCategoryCode, value); }
        }
        
        
        private string fDescription;
        [Size(100)]
        [ExcelTemplateMember]
        public string Description {
            get { return fDescription; }
            set { SetPropertyValue(nameof(this.Description), ref fDescription, value); }
        }
        
        
        /// <summary>
        /// This flag is set to true in AfterConstruction; a loaded category keeps its stored value.
        /// </summary>
        private bool fIsActive;
        [DisplayName("Active")]
        [ExcelTemplateMember]
        public bool IsActive {
            get { return fIsActive; }
            set { SetPropertyValue(nameof(this.IsActive), ref fIsActive, value); }
        }
        
        string IMergable.Code {
         // Merging matches categories by their code and shows the description as the name.
         get { 
               return CategoryCode;

      }
      }
      
      
      string IMergable.Name {
         get { 
               return Description;

      }
      }
      /// <summary>
      /// The session passed in is the unit of work that loads and saves this category.
      /// </summary>
      public StockCategories(Session session)
            : base(session) {

        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // New categories start active, so they can be picked at once wherever only active
            // records are listed.
            this.IsActive = true;
        }

        public TableType[] TableTypes() {
            // Lists the single table this category maps to.
            return new System.Collections.Generic.List<TableType> {
            TableType.StockCategories    
            }.ToArray();
        }

        /// <summary>
        /// The message is non-persistent and hidden from both views; when shown, it appears in red
        /// bold text.
        /// </summary>
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold)]
        public string Message { get; set; }
    }
}
