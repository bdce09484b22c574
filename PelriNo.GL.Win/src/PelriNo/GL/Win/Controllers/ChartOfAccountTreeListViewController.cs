/*
 * Turns the chart-of-account tree list into a read-only, unsorted tree in which a GL account is
 * moved to another parent by dragging its node. Once the TreeList exists, sorting and editing are
 * switched off and single-node dragging is hooked to treeList_DragDrop. A drop passes the dragged
 * node and the node under the cursor to MoveGLAccount. MoveGLAccount refuses accounts in use,
 * checks that the account types match when any leaf below is in use, and asks for confirmation. It
 * then reassigns the parent, the account type and the special account, and commits. Finally the
 * in-memory tree items are relinked, both parent nodes are rebuilt and the moved node is focused.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Trees;
using DevExpress.ExpressApp.TreeListEditors.Win;
using DevExpress.ExpressApp.Win.Controls;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraNavBar;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using PelriNo.BO.GL;
using PelriNo.Sys.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.GL.Win.Controllers
{
    public class ChartOfAccountTreeListViewController : ViewController<ListView>
    {
        public ChartOfAccountTreeListViewController()
        {
            TargetObjectType = typeof(ChartOfAccountTreeDataItem);
        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // The TreeList may not exist yet when the view's controls are created; in that case
            // customization waits for the editor's ControlsCreated event.
            TreeListEditor listEditor = View.Editor as TreeListEditor;
            if (listEditor != null)
            {
                if (listEditor.TreeList != null)
                    CustomizeCOATreeList(listEditor.TreeList);
                else
                    listEditor.ControlsCreated += delegate (object s, EventArgs e) {
                        CustomizeCOATreeList(listEditor.TreeList);
                    };
            }
        }
        private void CustomizeCOATreeList(TreeList treeList)
        {
            // Sorting is cleared and disabled on every column so nodes keep their data order and a
            // drop lands where the user sees it.
            treeList.ClearSorting();
            treeList.OptionsBehavior.Editable = false;
            treeList.OptionsDragAndDrop.DragNodesMode = DragNodesMode.Single;
            treeList.DragDrop += new DragEventHandler(treeList_DragDrop);
            foreach (TreeListColumn col in treeList.Columns)
            {
                col.OptionsColumn.AllowSort = false;
                col.SortIndex = -1;
                col.SortOrder = SortOrder.None;
            }
        }

        private void treeList_DragDrop(object sender, DragEventArgs e)
        {
            TreeList treeList = (TreeList)sender;
            // The dragged node comes from the drag data; the drop target is the node under the
            // cursor, converted from screen to tree coordinates.
            ObjectTreeListNode draggedNode = e.Data.GetData(typeof(ObjectTreeListNode)) as ObjectTreeListNode;
            Point cp = treeList.PointToClient(Cursor.Position);

            ObjectTreeListNode dropNode = treeList.CalcHitInfo(cp).Node as ObjectTreeListNode;


            // A drop on empty space gives no target node, and nothing happens.
            if (draggedNode != null && dropNode != null)
            {
                // Root nodes (no parent) are never moved; the message names the node by its first
                // column value.
                if (draggedNode.ParentNode == null)
                {
                    (Application as ISysaVelApplication).ShowInformation(string.Format("You cannot move {0} because it is a system default GLAccount", draggedNode.GetValue(0)));
                }
                else
                    MoveGLAccount(draggedNode, dropNode);
            }

        }

        private void MoveGLAccount(ObjectTreeListNode node, ObjectTreeListNode targetNode)
        {
            if (node.Level == 0)
                return;
            ChartOfAccountTreeDataItem nodeStoredDataObject = node.Object as ChartOfAccountTreeDataItem;
            ChartOfAccountTreeDataItem targetNodeStoredDataObject = targetNode.Object as ChartOfAccountTreeDataItem;

            // The dragged tree item's ID is the key of its GLAccount in this controller's object
            // space.
            GLAccount draggedGLAccount = ObjectSpace.GetObjectByKey<GLAccount>(nodeStoredDataObject.ID);

            string message = "";
            // An account reported as in use is not moved; the message filled in by
            // IsGLAccountInUse is shown.
            if (GLAccount.IsGLAccountInUse(draggedGLAccount, out message))
            {
                ShowMessage(message);
                return;
            }
            object targetAccount;
            // A target tree item is either an account type or a GL account, and its ID is loaded
            // as that type.
            if (targetNodeStoredDataObject.IsAccountType)
                targetAccount = ObjectSpace.GetObjectByKey<AccountType>(targetNodeStoredDataObject.ID);
            else
                targetAccount = ObjectSpace.GetObjectByKey<GLAccount>(targetNodeStoredDataObject.ID);
            // The type-match check runs only when some leaf below the dragged node is in use. For
            // a childless dragged node this repeats the check that just passed above, so the move
            // goes ahead without a type match.
            if (IsDescentGLInUse(node) && !GLAccount.IsAccountTypeMatch(draggedGLAccount, targetAccount))
            {
                ShowMessage("Can not hook a GL Account to another GL Account that has different special type or different Account type.");
                return;
            }


            if ((Application as ISysaVelApplication).AskConfirmation(string.Format("Are you sure you want to move {0} to {1}", nodeStoredDataObject.Name, targetNodeStoredDataObject.Name)) == DevExpress.ExpressApp.ConfirmationResult.No)
                return;

            try
            {

                // ParentId takes the target's ID whether the target is an account type or a GL
                // account.
                draggedGLAccount.ParentId = targetNodeStoredDataObject.ID;
                // Dropping on an account type adopts that type and clears the special account.
                if (targetAccount is AccountType)
                {
                    draggedGLAccount.AccountType = (AccountType)targetAccount;
                    draggedGLAccount.SpecialAccount = null;
                }
                else
                {
                    GLAccount toGLAccount = (GLAccount)targetAccount;
                    draggedGLAccount.AccountType = toGLAccount.AccountType;
                    // Under a transactable parent account the special account is cleared; under
                    // any other GL account it is copied from the new parent along with its account
                    // type.
                    if (toGLAccount.SACode == PelriNo.Common.SAType.TransactableParentAccount)
                        draggedGLAccount.SpecialAccount = null;
                    else
                        draggedGLAccount.SpecialAccount = toGLAccount.SpecialAccount;
                }

                ObjectTreeList treeList = (ObjectTreeList) node.TreeList;

                ObjectTreeListNode oldParentNode = (ObjectTreeListNode) node.ParentNode;
                ObjectTreeListNode newParentNode = targetNode;
                // Node reloads stay locked while the tree items are relinked. The lock is released
                // once both parents are rebuilt, or when the move fails.
                treeList.LockReloadNodes();
                try
                {
                    // The commit comes first: if it throws, control jumps to the catch below and
                    // the tree items are left as they were.
                    ObjectSpace.CommitChanges();

                    // The tree data items are relinked by hand so the in-memory tree matches the
                    // committed parent before the two parents' child nodes are rebuilt.
                    nodeStoredDataObject.Parent.Children.Remove(nodeStoredDataObject);
                    targetNodeStoredDataObject.Children.Add(nodeStoredDataObject);
                    nodeStoredDataObject.Parent = targetNodeStoredDataObject;


                    treeList.ReBuildChildNodes(oldParentNode);
                    treeList.ReBuildChildNodes(newParentNode);
                }
                finally
                {
                    treeList.UnlockReloadNodes();
                }

                //  Focus the corresponding node automatically:
                foreach (ObjectTreeListNode child in newParentNode.Nodes)
                {
                    if (child.Object == nodeStoredDataObject)
                    {
                        treeList.FocusedNode = child;
                        break;
                    }
                }
            }
            catch (Exception exception1)
            {
                ShowMessage(exception1.Message);
            }

        }

        /// <summary>
        /// A leaf is checked with IsGLAccountInUse; a node with children is never checked itself,
        /// only its descendants, and the first in-use leaf stops the search. Example: a node with a
        /// free leaf A and a child B whose leaf C is in use returns true once C is reached.
        /// </summary>
        private bool IsDescentGLInUse(ObjectTreeListNode node)
        {
            if (!node.HasChildren)
            {
                ChartOfAccountTreeDataItem nodeStoredDataObject = node.Object as ChartOfAccountTreeDataItem;
                string message = string.Empty;
                GLAccount draggedGLAccount = ObjectSpace.GetObjectByKey<GLAccount>(nodeStoredDataObject.ID);

                return GLAccount.IsGLAccountInUse(draggedGLAccount, out message);

            }
            else
            {
                foreach (ObjectTreeListNode cNode in node.Nodes)
                {
                    if (IsDescentGLInUse(cNode))
                        return true;
                }
                return false;
            }
        }
        private void ShowMessage(string message)
        {
            (Application as ISysaVelApplication).ShowInformation(message);
        }
    }
}
