/*
 * Keeps a flat, depth-first list of the visible rows of a lazily loaded node tree in step with
 * expand, collapse and child changes. SetNodeProvider fills the list from the children of
 * VirtualRoot, loading children through the node provider the first time a node is opened. After
 * that, handlers on each node's property changes and child collections insert or remove the
 * affected rows at computed positions. The list depends on a node's visible descendants sitting
 * directly after it, in pre-order. Collapse work raises StartCollapseForSelection before it and
 * EndCollapseForSelection after it.
 */
using ElneTo.HierarchicalTableView;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ElneTo
{
    public class HierarchicalDataGridDataProviderModel
    {
        /// <summary>
        /// for internal structuring - FlatModel will be converted to some TreeView layout
        /// actually will be used here for performance reasons, because of O(1) access
        /// </summary>
        public ObservableRangeCollection<TableNode> FlatModel { get; private set; }
        /// <summary>
        /// Never inserted into FlatModel itself, so its children are the top-level rows and IndexOf
        /// on it gives -1, making the start index 0. It must be assigned before SetNodeProvider or
        /// SetCellProvider is called.
        /// </summary>
        public TableNode VirtualRoot { get; set; }
        public delegate void UIInteraction_NodeExpandStartingEventHandler(TableNode node);
        public event UIInteraction_NodeExpandStartingEventHandler UIInteraction_NodeExpandStarting;
        public delegate void UIInteraction_NodeExpandFinishedEventHandler(TableNode node);
        public event UIInteraction_NodeExpandFinishedEventHandler UIInteraction_NodeExpandFinished;
        public delegate void UIInteraction_NodeCollapseStartingEventHandler(TableNode node);
        public event UIInteraction_NodeCollapseStartingEventHandler UIInteraction_NodeCollapseStarting;
        public delegate void UIInteraction_NodeCollapseFinishedEventHandler(TableNode node);
        public event UIInteraction_NodeCollapseFinishedEventHandler UIInteraction_NodeCollapseFinished;
        /// <summary>
        /// Given empty handlers so the class can raise these two events without a null check.
        /// </summary>
        public event EventHandler<int> StartCollapseForSelection = (a, b) => { };
        public event EventHandler<int> EndCollapseForSelection = (a, b) => { };

        private List<DataGridBoundTemplateColumn> columns = new List<DataGridBoundTemplateColumn>();
        private INodeProvider nodeProvider;
        private ICellProvider cellProvider;

        public HierarchicalDataGridDataProviderModel()
        {
            this.FlatModel = new ObservableRangeCollection<TableNode>();
        }

        /// <summary>
        /// Does nothing for a node that is not shown, since its position in FlatModel would not be
        /// found.
        /// </summary>
        public void ExpandAll(TableNode parent, bool isProgrammaticExpand = true)
        {
            if (!parent.IsVisible)
            {
                return;
            }

            if (isProgrammaticExpand)
            {
                // A programmatic expand uses SilentExpand instead of setting IsExpanded, which the
                // property listener would answer with its own OnIsExpandedChanged pass.
                parent.SilentExpand();
            }
            else
            {
                parent.IsExpanded = true;
            }

            using (FlatModel.BeginSilentOperation())
            {
                // Rows already shown are only skipped over by ShowSubTree, so a subtree partly
                // displayed by an earlier pass is not inserted twice.
                var startingIndex = FlatModel.IndexOf(parent) + 1;
                ShowSubTree(parent, true, ref startingIndex);
            }
        }

        public void CollapseAll(TableNode parent)
        {
            if (!parent.IsVisible)
            {
                return;
            }

            // VirtualRoot itself stays expanded; only its top-level children are collapsed, each
            // with its own start index.
            if (parent != VirtualRoot) //except virtual root node
            {
                parent.SilentCollapse();
                StartCollapseForSelection(this, 0);
                using (FlatModel.BeginSilentOperation())
                {
                    int startingIndex = FlatModel.IndexOf(parent) + 1;
                    HideSubTree(parent, true, startingIndex);
                }

                EndCollapseForSelection(this, 0);
            }
            else //collapse all children of the virtual root node - top level
            {
                StartCollapseForSelection(this, 0);
                using (FlatModel.BeginSilentOperation())
                {
                    foreach (var child in parent.Children)
                    {
                        child.SilentCollapse();
                        // Each child's index is looked up inside the loop because hiding the
                        // previous child's subtree shifts the later rows up.
                        var startingIndex = FlatModel.IndexOf(child) + 1;
                        HideSubTree(child, true, startingIndex);
                    }
                }

                EndCollapseForSelection(this, 0);
            }
        }

        public bool IsVisible(TableNode parent)
        {
            return parent.IsVisible;
        }

        /// <summary>
        /// Unlike EnableAll, this loads children that were never fetched, so the whole tree below
        /// the node is disabled, not just the loaded part.
        /// </summary>
        public void DisableAll(TableNode node)
        {
            node.IsEnabled = false;
            //get children from db - lazy loading
            if (!node.IsInited)
            {
                GetChildrenFromDataProvider(node);
                node.IsInited = true;
            }
            foreach (var child in node.Children)
            {
                DisableAll(child);
            }
        }

        public void EnableAll(TableNode node)
        {
            node.IsEnabled = true;
            foreach (var child in node.Children)
            {
                EnableAll(child);
            }
        }

        /// <summary>
        /// Replacing an earlier provider empties FlatModel first. The virtual root is then marked
        /// expanded and visible so ShowSubTree inserts its children starting at row 0.
        /// </summary>
        public void SetNodeProvider(INodeProvider provider)
        {
            if (nodeProvider != null)
            {
                this.FlatModel.Clear();
            }
            int index = 0;
            this.nodeProvider = provider;
            this.VirtualRoot.IsExpandCollapseNotificationDisabled = true;
            this.VirtualRoot.IsExpanded = true;
            this.VirtualRoot.IsVisible = true;
            this.SetUpNodePropertyListener(VirtualRoot);
            using (FlatModel.BeginSilentOperation())
            {
                this.ShowSubTree(VirtualRoot, false, ref index);
            }
        }

        public void SetCellProvider(ICellProvider provider)
        {
            this.cellProvider = provider;
            VirtualRoot.CellProvider = this.cellProvider;
        }

        public void LoadCells(TableNode node)
        {
            // Does nothing while no cell provider has been set.
            this.cellProvider?.GetCellForNode(node);
        }

        public void AddColumn(DataGridBoundTemplateColumn col)
        {
            this.columns.Add(col);
            // The cell provider is reset so cells are rebuilt for the new column set.
            this.cellProvider?.Reset();
        }

        public void ReloadCells()
        {
            this.cellProvider?.Reset();
        }

        /// <summary>
        /// The children listener is detached while the provider fills the collection, so those
        /// additions are not also inserted by OnNodeChildrenCollectionChanged. ShowSubTree places
        /// them instead. Requires a node provider to be set.
        /// </summary>
        private void GetChildrenFromDataProvider(TableNode parent)
        {
            RemoveChildrenListener(parent);
            this.nodeProvider.GetChildrenForNode(parent); //load from nodeProvider
            SetUpChildrenListener(parent);
        }

        private void SetUpChildrenListener(TableNode node)
        {
            node.Children.CollectionChanged += OnNodeChildrenCollectionChanged;
        }

        private void RemoveChildrenListener(TableNode node)
        {
            node.Children.CollectionChanged -= OnNodeChildrenCollectionChanged;
        }

        private void SetUpNodePropertyListener(TableNode node)
        {
            node.PropertyChanged += NodePropertyChangedEventHandler;
        }

        private void RemoveNodePropertyListener(TableNode node)
        {
            node.PropertyChanged -= NodePropertyChangedEventHandler;
        }

        private void NodePropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The property names compared here are the ones the node raises; an unmatched name is
            // ignored.
            if(e.PropertyName == "IsExpanded")
            {
                this.OnIsExpandedChanged(sender as TableNode);
            }
            else if (e.PropertyName == "Children")
            {
                // ToList takes a copy first because RemoveNode changes FlatModel while it is being
                // walked. Every shown descendant of the sender is dropped, and the new collection
                // gets the children listener.
                this.FlatModel.Where(x => x.IsAncestor(sender as TableNode)).ToList().ForEach(x => this.RemoveNode(x));
                this.SetUpChildrenListener(sender as TableNode);
            }
            else if(e.PropertyName == "UIExpandBegin")
            {
                this.UIInteraction_NodeExpandStarting?.Invoke(sender as TableNode);
            }
            else if (e.PropertyName == "UIExpandFinished")
            {
                this.UIInteraction_NodeExpandFinished?.Invoke(sender as TableNode);
            }
            else if (e.PropertyName == "UICollapseBegin")
            {
                this.UIInteraction_NodeCollapseStarting?.Invoke(sender as TableNode);
            }
            else if (e.PropertyName == "UICollapseFinished")
            {
                this.UIInteraction_NodeCollapseFinished?.Invoke(sender as TableNode);
            }
        }

        private void RemoveNode(TableNode node)
        {
            RemoveNodePropertyListener(node);
            RemoveChildrenListener(node);
            this.FlatModel.Remove(node);
        }

        public void SilentRemoveNode(TableNode node)
        {
            RemoveNodePropertyListener(node);
            RemoveChildrenListener(node);
            this.FlatModel.SilentRemoveItem(node);
        }
        /// <summary>
        /// Removes by position, for HideSubTree, which works out where the row is instead of
        /// searching for it.
        /// </summary>
        private void SilentRemoveNode(TableNode node, int index)
        {
            RemoveNodePropertyListener(node);
            RemoveChildrenListener(node);
            this.FlatModel.SilentRemoveItem(index);
        }

        /// <summary>
        /// Counts the rows a node's subtree fills below it: each child, plus the descendants of
        /// children that are expanded. Example: children A (expanded, two children) and B give 4.
        /// </summary>
        private int GetExpandedDescendantsCount(TableNode node)
        {
            int count = 0;
            foreach (var child in node.Children)
            {
                ++count;
                if (child.IsExpanded)
                {
                    count += GetExpandedDescendantsCount(child);
                }
            }
            return count;
        }

        /// <summary>
        /// Inserts in pre-order and advances the shared index, so the caller's index ends just
        /// after the last inserted row.
        /// </summary>
        private void InsertMissingDescendants(TableNode node, ref int indexInFlatModel)
        {
            foreach (var child in node.Children)
            {
                this.FlatModel.Insert(indexInFlatModel, child);
                ++indexInFlatModel;
                if (child.IsExpanded)
                {
                    InsertMissingDescendants(child, ref indexInFlatModel);
                }
            }
        }

        #region NODE OBSERVER RELATED METHODS
        private void OnNodeChildrenCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (TableNode newChild in e.NewItems)
                {
                    // Clearing IsInited on the parent makes the next ShowSubTree on it load its
                    // children from the provider again.
                    newChild.Parent.IsInited = false;
                    if (newChild.Parent.IsExpandedAndVisible)
                    {
                        // The new row goes after the previous sibling's displayed subtree, or
                        // directly after the parent when it is the first child.
                        TableNode previousSibling = e.NewStartingIndex > 0 ? ((ObservableCollection<TableNode>)sender)[e.NewStartingIndex - 1] : newChild.Parent;
                        int newStartingIndex = FlatModel.IndexOf(previousSibling); //the parent node is always expanded and has to be included in the FlatModel
                        // A parent not in FlatModel (the virtual root) gives -1, so insertion
                        // starts at row 0.
                        newStartingIndex = newStartingIndex != -1 ? ++newStartingIndex : 0;
                        if ((newChild.Parent != previousSibling) && previousSibling.IsExpandedAndVisible) // if the first item gets added (collection was empty) the parent is the previous sibling
                        {
                            // Example: parent at row 2, sibling A at row 3 expanded with two
                            // children, new child added after A. The index is 3 + 1 + 2 = 6.
                            newStartingIndex += GetExpandedDescendantsCount(previousSibling);
                        }
                        this.FlatModel.Insert(newStartingIndex, newChild);
                        newStartingIndex++; //move to next position - successor of newly inserted node
                        if (newChild.IsExpandedAndVisible) // if the newly added node is visible and expanded, add all children of the node in the FlatModel
                        {
                            InsertMissingDescendants(newChild, ref newStartingIndex);
                            SetUpChildrenListener(newChild);
                        }
                        newChild.IsVisible = true;
                        SetUpNodePropertyListener(newChild);
                        OnIsExpandedChanged(newChild); //determines if the node has to be present in FlatModel
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (TableNode oldChild in e.OldItems)
                {
                    // Only a shown node has rows to remove; its subtree is collapsed and hidden
                    // first so that no orphaned descendant rows remain.
                    if (oldChild.IsVisible)
                    {
                        CollapseAll(oldChild);
                        FlatModel.Remove(oldChild);
                    }
                }
            }
        }

        private void OnIsExpandedChanged(TableNode node)
        {
            if (node.IsExpanded)
            {
                var index = FlatModel.IndexOf(node) + 1;
                using (FlatModel.BeginSilentOperation())
                {
                    // Inserts the node's now-visible descendants directly after its own row.
                    ShowSubTree(node, false, ref index);
                }
            }
            else
            {
                using (FlatModel.BeginSilentOperation())
                {
                    StartCollapseForSelection(this, 0);
                    // Hiding starts from the row after the node, where its first child must sit.
                    int index = FlatModel.IndexOf(node) + 1;
                    HideSubTree(node, false, index);
                    EndCollapseForSelection(this, 0);
                }
            }
        }

        /// <summary>
        /// Walks the tree in pre-order with an explicit stack; children are pushed in reverse so
        /// the first child is popped first. Example: a node at row 3 with children A (expanded,
        /// child A1) and B gives A at 4, A1 at 5, B at 6.
        /// </summary>
        private void ShowSubTree(TableNode node, bool expandAll, ref int index)
        {
            //https://stackoverflow.com/questions/27041385/conversion-of-recursion-to-iteration-in-nested-preordertraversal
            var stack = new Stack<TableNode>();
            if (!node.IsInited) //get children from db - lazy loading
            {
                GetChildrenFromDataProvider(node);
                node.IsInited = true;
            }
            foreach (var child in node.Children.Reverse())
            {
                stack.Push(child);
            }
            while (stack.Count > 0)
            {
                bool trigger = false;
                var currentNode = stack.Pop();
                if (!currentNode.IsVisible)
                {
                    // Rows already shown are assumed to be at the current index and are only
                    // stepped over; the index advances in either case.
                    FlatModel.SilentInsertItem(currentNode, index);
                    currentNode.IsVisible = true;
                    trigger = true;
                }
                ++index;
                if (expandAll && !currentNode.IsExpanded)
                {
                    // The listener is removed before SilentExpand and added back afterwards.
                    // Removing a handler that was never attached does nothing, so a node ends up
                    // with one subscription.
                    RemoveNodePropertyListener(currentNode);
                    currentNode.SilentExpand();
                    trigger = true;
                }
                if (trigger)
                {
                    SetUpNodePropertyListener(currentNode);
                }
                // Children of collapsed nodes are neither loaded nor walked, so they stay out of
                // FlatModel.
                if (currentNode.IsExpanded)
                {
                    //get children from db - lazy loading
                    if (!currentNode.IsInited)
                    {
                        GetChildrenFromDataProvider(currentNode);
                        currentNode.IsInited = true;
                    }

                    foreach (var child in currentNode.Children.Reverse())
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// Relies on a node's shown descendants following it contiguously in pre-order. Each
        /// child's subtree is removed first, deeper rows at index + 1, so the child itself is then
        /// at index. Example: rows A, A1, B after the node: A1 goes at index + 1, then A at index,
        /// then B, which has moved up, at index.
        /// </summary>
        private void HideSubTree(TableNode node, bool collapseAll, int index)
        {
            // For a collapse-all the walk continues even through hidden nodes, so expanded
            // descendants are still collapsed.
            if (!node.IsVisible && !collapseAll)
            {
                return;
            }

            foreach (var child in node.Children)
            {
                HideSubTree(child, collapseAll, index + 1);
                if (child.IsVisible)
                {
                    child.IsVisible = false;
                    SilentRemoveNode(child, index);
                }
                if (child.IsExpanded && collapseAll)
                {
                    child.SilentCollapse();
                }
            }
        }
        #endregion
    }
}
