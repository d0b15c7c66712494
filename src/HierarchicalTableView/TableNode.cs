/*
 * Models one row of a tree-shaped table: a node links to its parent and child nodes, carries
 * expansion, visibility and enabled flags, and holds a keyed set of cells filled on demand. Cells
 * stay null until LoadCells creates an empty dictionary and asks the ICellProvider to populate it.
 * The provider spreads down the tree: setting it pushes it to children whose provider differs, and
 * setting Parent copies the parent's provider. Changing IsExpanded wraps its own notification in
 * begin and finished notices unless those are suppressed. Edit support snapshots every cell's text
 * so a cancel can restore it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ElneTo.HierarchicalTableView
{    
    // Represents a row in the hierarchical table
    public class TableNode : INotifyPropertyChanged, IEditableObject
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Clears the links directly without notifications. Afterwards Children, Descendants and
        /// the edit methods meet null references, so call it only once the node is out of use.
        /// </summary>
        public void ReleaseResources()
        {
            cells = null;
            children = null;
            parent = null;
            DGExtension = null;
        }

        public ICellProvider CellProvider
        {
            get { return cellProvider; }

            set
            {
                // The equality check also ends the recursion, so a subtree already using this
                // provider is not walked again.
                if (cellProvider != value)
                {
                    cellProvider = value;
                    if (Children != null)
                    {
                        foreach (var tablenode in Children)
                            tablenode.CellProvider = value;
                    }
                }
            }
        }

        public ObservableDictionary<string, TableCell> Cells
        {
            get { return cells; }

            private set
            {
                if (cells != value)
                {
                    cells = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public TableNode Parent
        {
            get { return parent; }

            // Setting a non-null parent copies its provider, which then cascades to this node's
            // own children. Setting null keeps the current provider. Neither case adds or removes
            // the node in the parent's Children.
            set
            {
                if (parent != value)
                {
                    parent = value;
                    if (parent != null)
                        CellProvider = parent.CellProvider;
                }
            }
        }

        public ITableNodeExtension DGExtension { get; set; }

        public ObservableCollection<TableNode> Children
        {
            get { return children; }

            // Notifies on every assignment, even of the same collection, and does not set Parent
            // on the items it contains.
            set
            {
                children = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Depth-first pre-order, rebuilt lazily on each enumeration: each child comes before its
        /// own descendants. For children A (with child A1) and B, it yields A, A1, B.
        /// </summary>
        public IEnumerable<TableNode> Descendants
        {
            get { return Children.SelectMany(x => (new[] { x }).Concat(x.Descendants)); }
        }

        /// <summary>
        /// Ignored unless the value changes and HasChild is true, so a leaf stays collapsed. The
        /// order is the begin notice, then the IsExpanded change, then the finished notice.
        /// Handlers of the begin notice still read the old value.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }

            set
            {
                if ((isExpanded != value) && HasChild)
                {
                    if (!IsExpandCollapseNotificationDisabled)
                    {
                        if (value)
                            NotifyPropertyChanged("UIExpandBegin");
                        else
                            NotifyPropertyChanged("UICollapseBegin");
                    }

                    isExpanded = value;
                    NotifyPropertyChanged();

                    if (!IsExpandCollapseNotificationDisabled)
                    {
                        if (value)
                            NotifyPropertyChanged("UIExpandFinished");
                        else
                            NotifyPropertyChanged("UICollapseFinished");
                    }
                }
            }
        }

        /// <summary>
        /// Computed on read; no notification is ever raised under this name.
        /// </summary>
        public bool IsExpandedAndVisible { get { return IsExpanded && IsVisible; } }

        /// <summary>
        /// While true, IsExpanded raises only its own property notification, without the begin and
        /// finished names.
        /// </summary>
        public bool IsExpandCollapseNotificationDisabled { get; set; }

        /// <summary>
        /// Still goes through the HasChild check, so on a leaf it does nothing.
        /// </summary>
        public void SilentExpand()
        {
            IsExpandCollapseNotificationDisabled = true;
            IsExpanded = true;
            IsExpandCollapseNotificationDisabled = false;
        }
        
        public void SilentCollapse()
        {
            IsExpandCollapseNotificationDisabled = true;
            IsExpanded = false;
            IsExpandCollapseNotificationDisabled = false;
        }
        
        /// <summary>
        /// Unlike IsEnabled, raises no PropertyChanged, so bindings see a new value only when they
        /// re-read it.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            
            set
            {
                if (isVisible != value)
                    isVisible = value;
            }
        }

        public bool IsInited
        {
            get { return isInited; }
            
            set
            {
                if (isInited != value)
                    isInited = value;
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Depth measured from the root, which is -1; its children are 0 and grandchildren 1. Each
        /// read walks the whole parent chain.
        /// </summary>
        public int Level
        {
            get
            {
                if (Parent != null)
                    return Parent.Level + 1;
                return -1;
            }
        }

        public bool IsRoot
        {
            get { return Parent == null; }
        }

        /// <summary>
        /// Set independently of Children, so it can be true before any child is loaded; it gates
        /// IsExpanded. Notifies on every assignment.
        /// </summary>
        public bool HasChild
        {
            get { return hasChild; }

            set
            {
                hasChild = value;
                NotifyPropertyChanged();
            }
        }

        private bool isEnabled = true;
        private ObservableCollection<TableNode> children = new ObservableCollection<TableNode>();
        private bool isExpanded;
        private bool isVisible;
        private bool hasChild;
        private bool isInited;

        private ObservableDictionary<string, TableCell> cells = null;
        private ICellProvider cellProvider = null;
        private TableNode parent = null;

        /// <summary>
        /// True once LoadCells has run, until ReleaseResources clears the cells.
        /// </summary>
        public bool IsLoaded
        {
            get { return cells != null; }
        }

        /// <summary>
        /// Replaces any existing cells with an empty dictionary, without a Cells notification, then
        /// lets the provider fill it in place. With no provider the node counts as loaded but has
        /// no cells. Calling it again discards earlier cells.
        /// </summary>
        public void LoadCells()
        {
            cells = new ObservableDictionary<string, TableCell>();
            if (CellProvider != null)
                CellProvider.GetCellForNode(this);
        }

        /// <summary>
        /// Walks up the parent chain. For R &gt; A &gt; B, B.IsAncestor(R) is true and
        /// R.IsAncestor(B) is false. Passing null returns true for any node, since every walk ends
        /// at a null Parent.
        /// </summary>
        public bool IsAncestor(TableNode a)
        {
            return (Parent == a) || (Parent != null && Parent.IsAncestor(a));
        }

        /// <summary>
        /// Holds each cell's text under the same keys as the cells; it exists only between
        /// BeginEdit and the next EndEdit or CancelEdit.
        /// </summary>
        private Dictionary<string, string> backupStrings;
        private bool inEditMode;

        /// <summary>
        /// Takes the snapshot on the first call only; repeated calls before EndEdit or CancelEdit
        /// leave it untouched. Cells must be loaded, or enumerating them throws.
        /// </summary>
        public void BeginEdit()
        {
            if (!inEditMode && backupStrings == null)
            {
                backupStrings = new Dictionary<string, string>();
                foreach (var kv in cells)
                {
                    backupStrings.Add(kv.Key, kv.Value.Text);
                }
                inEditMode = true;
            }
        }

        /// <summary>
        /// Keeps the current texts and only drops the snapshot.
        /// </summary>
        public void EndEdit()
        {
            if (inEditMode)
            {
                backupStrings = null;
                inEditMode = false;
            }
        }

        /// <summary>
        /// Writes each saved text back through Text, so only cells whose text changed raise
        /// PropertyChanged. The cell keys must match those at BeginEdit; a key added since has no
        /// snapshot entry, and the lookup throws. The snapshot and mode are cleared even when no
        /// edit was active.
        /// </summary>
        public void CancelEdit()
        {
            if (inEditMode)
            {
                if (backupStrings != null)
                {
                    foreach (var kv in cells)
                    {
                        cells[kv.Key].Text = backupStrings[kv.Key];
                    }
                }
            }
            backupStrings = null;
            inEditMode = false;
        }
    }
}
