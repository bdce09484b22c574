/*
 * Provides a most-recently-used text editor whose drop-down lists the Description of every
 * PaymentReceiptInfo in the given object space. It keeps the bound object's PaymentReceiptInfo
 * reference in step with the typed text. The list loads once, on control creation or the first
 * drop-down click, and reloads after a record is saved from the extra button. When the session
 * reports a CreditorName or DebtorName change, the text is mapped to a matching record, to one new
 * record, or to null. CurrentObject must be set before the control is created, because
 * OnCreateControl subscribes to its session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using PelriNo.BO.GL;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Win.Core;
using PelriNo.Sys.Helpers;
using System.ComponentModel;

namespace PelriNo.GL.Win.Controls
{
    public class PaymentReceiptInfoEdit : MRUEdit
    {
        private IXPSimpleObject _CurrentObject;
        private IObjectSpace _ObjectSpace;
        private XafApplication _Application;

        /// <summary>
        /// Set to false after the first RefreshItems, so later drop-down clicks reuse the loaded
        /// list.
        /// </summary>
        bool _firstTimeLoad = true;
        public PaymentReceiptInfoEdit(IObjectSpace objectSpace, XafApplication application)
        {
            _ObjectSpace = objectSpace;
            _Application = application;
            InitEditor();

        }
        [Browsable(false)]
        public IXPSimpleObject CurrentObject
        {
            get { return _CurrentObject; }
            set { _CurrentObject = value; }
        }
        public void RefreshItems()
        {
            // Clearing first keeps a reload after a save from duplicating entries.
            Properties.Items.Clear();
            var dic = GetPaymentReceiptInfo();
            Properties.Items.AddRange(dic.Values);
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (_firstTimeLoad)
            {
                RefreshItems();
                _firstTimeLoad = false;
            }
            CurrentObject.Session.ObjectChanged += new ObjectChangeEventHandler(Session_ObjectChanged);
        }
        private void Session_ObjectChanged(object sender, ObjectChangeEventArgs e)
        {
            if (CurrentObject != null)
            {
                if (CurrentObject is PelriNo.Interfaces.ISupportPaymentReceiptInfo)
                {
                    // Only these two property names trigger the mapping, for any object in the
                    // session that reports them.
                    if (e.PropertyName == "CreditorName" || e.PropertyName == "DebtorName")
                    {
                        var target = CurrentObject as PelriNo.Interfaces.ISupportPaymentReceiptInfo;
                        // Text is matched to an existing record by exact Description. With no
                        // match, a single new record is created and reused through newInfo for
                        // later unmatched texts, so repeated edits rename it rather than add more.
                        // Empty text clears the reference.
                        if (!String.IsNullOrEmpty(Convert.ToString(EditValue)))
                        {
                            PaymentReceiptInfo obj = (from o in _ObjectSpace.GetObjects<PaymentReceiptInfo>()
                                                      where (o.Description == EditValue.ToString())
                                                      select o).FirstOrDefault();
                            if (obj != null)
                                target.PaymentReceiptInfo = obj;
                            else
                            {
                                if (newInfo == null)
                                    newInfo = _ObjectSpace.CreateObject<PaymentReceiptInfo>();
                                newInfo.Description = EditValue.ToString();
                                target.PaymentReceiptInfo = newInfo;
                            }
                        }
                        else
                            target.PaymentReceiptInfo = null;
                    }
                }
            }
        }
        /// <summary>
        /// Record created for unmatched text; null until the first unmatched change.
        /// </summary>
        PelriNo.BO.GL.PaymentReceiptInfo newInfo = null;

        protected override void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            base.OnClickButton(buttonInfo);
            // Index 0 is the built-in drop-down button, whose list loads lazily; index 1 is the
            // button added in InitEditor.
            if (buttonInfo.Button.Index == 0 && _firstTimeLoad)
            {
                RefreshItems();
                _firstTimeLoad = false;
            }
            else if (buttonInfo.Button.Index == 1)
            {
                // The new record is edited in its own object space, separate from the editor's.
                IObjectSpace objectSpace = _Application.CreateObjectSpace();
                PaymentReceiptInfo newPaymentInfo = objectSpace.CreateObject<PaymentReceiptInfo>();
                ViewHelper.ShowDetailView(objectSpace, newPaymentInfo);
                objectSpace.Committed += (o, e) =>
                {
                    // After commit, the record is looked up by Id in the editor's own object
                    // space. If found, its Description becomes the text; otherwise the new
                    // object's session transaction is rolled back. The list reloads either way.
                    PaymentReceiptInfo savedPaymentInfo = _ObjectSpace.GetObjectByKey<PaymentReceiptInfo>(newPaymentInfo.Id);
                    if (savedPaymentInfo != null)
                    {
                        EditValue = savedPaymentInfo.Description;
                    }
                    else
                        newPaymentInfo.Session.RollbackTransaction();
                    RefreshItems();
                };
            }
        }
        /// <summary>
        /// Keys are record Ids, so two records with the same Description both appear in the list.
        /// </summary>
        private Dictionary<Guid, string> GetPaymentReceiptInfo()
        {
            IList<PaymentReceiptInfo> paymentInfoList = _ObjectSpace.GetObjects<PaymentReceiptInfo>();
            Dictionary<Guid, string> dic = new Dictionary<Guid, string>();
            foreach (PaymentReceiptInfo info in paymentInfoList)
            {
                dic.Add(info.Id, info.Description);
            }
            return dic;
        }

        private void InitEditor()
        {
            // The added button comes after the default one and is handled as index 1. MaxLength
            // matches the 250 used by the property editor's repository item.
            Properties.Buttons.Add(new EditorButton());
            Properties.MaxLength = 250;
        }
    }
}
