/*
 * Wraps an inner hierarchical data grid in a user control that exposes selection, column, scroll,
 * DPI and geometry calls and re-raises the inner grid's events under its own names. The private
 * constructor loads the XAML and subscribes one forwarding handler per inner event, and the public
 * constructor then gives the inner grid its data provider model. Most public methods pass straight
 * through to the inner grid. ActivateTextEditMode instead finds the row and cell itself before
 * starting an edit. AlwaysEnabled is a content host that stays enabled and out of the focus order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ElneTo.HierarchicalTableView;

namespace ElneTo
{
    /// <summary>
    /// Routed event arguments with no extra data; ActivateTextEditMode passes a default instance to
    /// BeginEdit.
    /// </summary>
    public class HierarchicalDataGridRoutedEventArgs : RoutedEventArgs
    {
        public HierarchicalDataGridRoutedEventArgs() { }

        /// <summary>
        /// Binds the arguments to the given routed event through the base constructor.
        /// </summary>
        public HierarchicalDataGridRoutedEventArgs(RoutedEvent e) : base(e) { }
    }

    /// <summary>
    /// Content host that keeps its content usable when an ancestor is disabled.
    /// </summary>
    public class AlwaysEnabled : ContentControl
    {
        static AlwaysEnabled()
        {
            // Default true, and the coercion returns the base value unchanged, so an ancestor's
            // disabled state is not pushed down through coercion; the content goes disabled only
            // if IsEnabled itself is set false.
            IsEnabledProperty.OverrideMetadata(
                typeof(AlwaysEnabled),
                new UIPropertyMetadata(
                    true,
                    (_, __) => { },
                    (_, x) => x));
        }

        /// <summary>
        /// Cannot take keyboard focus or a tab stop, so keyboard navigation passes to the hosted
        /// content instead of stopping on the wrapper.
        /// </summary>
        public AlwaysEnabled()
        {
            Focusable = false;
            IsTabStop = false;
        }
    }

    /// <summary>
    /// Interaction logic for HierarchicalDataGrid.xaml
    /// </summary>
    public partial class HierarchicalDataGrid : UserControl
    {
        /// <summary>
        /// Per-drag state plus two enums whose explicit numbers the doc comments tie to native
        /// enums, so renumbering or reordering their members would change what the native side
        /// receives.
        /// </summary>
        public struct DragInfo
        {
            /// <summary>
            ///  Where the mouse was clicked on the item (in dataGrid client's coordinates)
            /// </summary>
            public Point mouseClickPt;
            /// <summary>
            ///  In ApprenticeDataGrid.OnPreviewMouseMove, set to false if rows have been inserted or deleted since last drag end.
            /// </summary>
            public bool canStartDrag;
            /// <summary>
            ///  Need to hold onto this, because it's possible to select and start drag of a row with one click, and that messes with the
            ///  selection after mouse up unless we remember and restore the selection state ourselves in OnMouseUp
            /// </summary>
            public bool wasNodeSelectedOnMouseDown;
            /// <summary>
            ///  Did Maya reject the last drag operation that was attempted? If so don't permit any new drags due to the possibility of insert
            ///  state confusion from the delay in Maya receiving and processing drag/drop messages; wait for the next dirty flag notification.
            /// </summary>
            public bool dragWasRejected;
            /// <summary>
            ///  Holds current dpi forscaling factor
            /// </summary>
            public double scale;
            /// <summary>
            ///  Values correspond directly to the underlying TargetFeedback enum defined in ApprenticeDataGridPluginCS.cpp
            /// </summary>
            public enum TargetFeedback
            {
                /// <summary>
                ///  Show the selection highlight around the target
                /// </summary>
                Selection = 0,
                /// <summary>
                ///  Show the insertion marker line above or below the target
                /// </summary>
                Insertion = 1,
                /// <summary>
                ///  Give no feedback on target items within the applicable Maya plugin
                /// </summary>
                None = 2
            };

            /// <summary>
            ///  Values correspond directly to the underlying PlacementRelativeToNode enum defined in ApprenticeDataGridPluginCS.cpp
            /// </summary>
            public enum RelativePosition
            {
                /// <summary>
                /// Insert nodes as children of the destination node.
                /// </summary>
                InsertOn = 0,

                /// <summary>
                /// Insert nodes directly below the mouse cursor in the destination node's parent.
                /// </summary>
                InsertBelow = 1,

                /// <summary>
                /// Insert nodes directly above the mouse cursor in the destination node's parent.
                /// </summary>
                InsertAbove = 2
            };
        };

        /// <summary>
        /// Each public event mirrors one inner grid event and is raised only from its matching On
        /// handler below; SelectionChanged is fed by the inner CustomSelectionChanged event.
        /// </summary>
        public event HierarchicalTableView.SelectionChangedEventHandler SelectionChanged;
        public event IconClickedEventHandler IconClicked;
        public event IconClickedEventHandler IconDoubleClicked;
        public event TextClickedEventHandler TextClicked;
        public event TextClickedEventHandler TextDoubleClicked;
        public event ClickedEventHandler Clicked;
        public event ClickedEventHandler DoubleClicked;
        public event HeaderClickedEventHandler HeaderClicked;
        public event ContextMenuRequestedEventHandler ContextMenuRequested;
        public event ToolTipRequestedEventHandler ToolTipRequested;
        /// <summary>
        /// IsTextEditable, TextEditingStartRequested and DragStarting return an answer and their
        /// handlers call them without a null check, so each needs a subscriber before the inner
        /// grid raises it, or a NullReferenceException follows.
        /// </summary>
        public event IsTextEditableEventHandler IsTextEditable;
        public event TextEditingStartRequestedEventHandler TextEditingStartRequested;
        public event TextEditingEndRequestedEventHandler TextEditingEndRequested;
        public event TextEditingChangeRequestedEventHandler TextEditingChangeRequested;
        public event TextEditingFinishedEventHandler TextEditingFinished;
        public event DragStartingEventHandler DragStarting;
        /// <summary>
        /// DragStarted returns the COM data object for the drag; with no subscriber the handler
        /// returns null.
        /// </summary>
        public event DragStartedEventHandler DragStarted;
        public event DragEndEventHandler DragEnd;
        public event DragTargetMoveOnEventHandler DragTargetMoveOn;
        public event DragTargetDropOnEventHandler DragTargetDropOn;
        public event FocusNextItemEventHandler FocusNextDialogItem;
        public event DataGridScrollChangedEventHandler ScrollChanged;
        public event DataGridNodeExpandStartingEventHandler NodeExpandStarting;
        public event DataGridNodeExpandFinishedEventHandler NodeExpandFinished;
        public event DataGridNodeCollapseStartingEventHandler NodeCollapseStarting;
        public event DataGridNodeCollapseFinishedEventHandler NodeCollapseFinished;

        /// <summary>
        /// InitializeComponent must run first because it creates dataGrid; only after that can the
        /// inner events be wired to the forwarding handlers.
        /// </summary>
        private HierarchicalDataGrid()
        {
            InitializeComponent();

            dataGrid.IconClicked += OnIconClicked;
            dataGrid.IconDoubleClicked += OnIconDoubleClicked;
            dataGrid.TextClicked += OnTextClicked;
            dataGrid.TextDoubleClicked += OnTextDoubleClicked;
            dataGrid.HeaderClicked += OnHeaderClicked;
            dataGrid.Clicked += OnClicked;
            dataGrid.DoubleClicked += OnDoubleClicked;
            dataGrid.ContextMenuRequested += OnContextMenuRequested;
            dataGrid.ToolTipRequested += OnToolTipRequested;
            dataGrid.IsTextEditable += OnIsTextEditable;
            dataGrid.TextEditingStartRequested += OnTextEditingStartRequested;
            dataGrid.TextEditingEndRequested += OnTextEditingEndRequested;
            dataGrid.TextEditingChangeRequested += OnTextEditingChangeRequested;
            dataGrid.TextEditingFinished += OnTextEditingFinished;
            dataGrid.DragStarting += OnDragStarting;
            dataGrid.DragStarted += OnDragStarted;
            dataGrid.DragEnd += OnDragEnd;
            dataGrid.DragTargetMoveOn += OnDragTargetMoveOn;
            dataGrid.DragTargetDropOn += OnDragTargetDropOn;
            dataGrid.FocusNextDialogItem += OnFocusNextDialogItem;
            dataGrid.CustomSelectionChanged += OnSelectionChanged;
            dataGrid.ScrollChanged += OnScrollChanged;
            dataGrid.NodeExpandStarting += OnNodeExpandStarting;
            dataGrid.NodeExpandFinished += OnNodeExpandFinished;
            dataGrid.NodeCollapseStarting += OnNodeCollapseStarting;
            dataGrid.NodeCollapseFinished += OnNodeCollapseFinished;
        }

        /// <summary>
        /// Chains to the private constructor so every forwarding handler is in place before the
        /// inner grid receives the model.
        /// </summary>
        public HierarchicalDataGrid(HierarchicalDataGridDataProviderModel model) : this()
        {
            dataGrid.Model = model;
        }

        //
        // Public members
        //

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            // Hidden keeps the control's layout space, unlike Collapsed, so surrounding elements
            // do not shift when it is hidden.
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same as SetSize: dx becomes Width and dy becomes Height, in device-independent units.
        /// </summary>
        public void Resize(int dx, int dy)
        {
            SetSize(dx, dy);
        }

        public void SetSize(int dx, int dy)
        {
            Width = dx;
            Height = dy;
        }

        /// <summary>
        /// Empty: calling it changes neither this control nor the inner grid.
        /// </summary>
        public void Destroy() { }

        // Node selection state
        public bool IsSelected(TableNode node)
        {
            return dataGrid.IsSelected(node);
        }
        public void SelectItems(List<TableNode> items)
        {
            dataGrid.SelectItems(items);
        }
        public void Select(TableNode node)
        {
            // Single-node selection is tagged as programmatic for the inner grid, while
            // SelectItems passes the whole list to the inner grid's own method.
            dataGrid.Select(node, InnerHierarchicalDataGrid.SelMode.SelectProgrammatically);
        }

        public void Deselect(TableNode node)
        {
            dataGrid.Deselect(node);
        }

        public void ClearSelection()
        {
           dataGrid.ClearSelection();
        }

        public uint GetScrollPosition()
        {
            return dataGrid.GetScrollPosition();
        }

        public void SetScrollPosition(uint scrollPosition)
        {
            dataGrid.SetScrollPosition(scrollPosition);
        }

        /// <summary>
        /// Hands the notification sink to the inner grid unchanged.
        /// </summary>
        public void SetupWin32Notifications(INotifyWin32Change win32Notifications)
        {
            dataGrid.SetupWin32Notifications(win32Notifications);
        }

        /// <summary>
        ///  Controls header visibility, set this to false for dialogs, e.g. Select Stock Number, Select Sequence Number, etc
        /// </summary>
        public bool HasHeader {
            // True only when exactly column headers are shown; an inner value such as All or Row
            // reads as false, and setting false hides every header.
            get => dataGrid.HasHeader == DataGridHeadersVisibility.Column;
            set => dataGrid.HasHeader = value ? DataGridHeadersVisibility.Column : DataGridHeadersVisibility.None;
        }

        public bool IsColumnReorderingAllowed {
            get => dataGrid.IsColumnReorderingAllowed;
            set => dataGrid.IsColumnReorderingAllowed = value;
        }

        /// <summary>
        /// Column calls are keyed by the string id given here, except GetColumnId, which maps a
        /// display position back to its id.
        /// </summary>
        public void AddColumn(string columnId, InnerHierarchicalDataGrid.ColumnData columnData)
        {
            dataGrid.AddColumn(columnId, columnData);
        }

        public int GetColumnCount()
        {
            return dataGrid.GetColumnCount();
        }

        public bool IsValidColumnId(string columnId)
        {
            return dataGrid.IsValidColumnId(columnId);
        }

        public string GetColumnId(int position)
        {
            return dataGrid.GetColumnId(position);
        }

        public void SetHierarchicalColumn(string columnId)
        {
            dataGrid.SetHierarchicalColumn(columnId);
        }

        public string GetHierarchicalColumnId()
        {
            return dataGrid.GetHierarchicalColumnId();
        }

        public void SetColumnPosition(string columnId, int position)
        {
            dataGrid.SetColumnPosition(columnId, position);
        }

        /// <summary>
        /// The proportional flag and size pass through unchanged; GetColumnSize returns a
        /// DataGridLength, while GetColumnWidth returns a plain double.
        /// </summary>
        public void SetColumnSize(string columnId, bool isProportional, double size)
        {
            dataGrid.SetColumnSize(columnId, isProportional, size);
        }

        public DataGridLength GetColumnSize(string columnId)
        {
            return dataGrid.GetColumnSize(columnId);
        }

        public double GetColumnWidth(string columnId)
        {
            return dataGrid.GetColumnWidth(columnId);
        }

        public void SetColumnMinWidth(string columnId, double minWidth)
        {
            dataGrid.SetColumnMinWidth(columnId, minWidth);
        }

        public double GetColumnMinWidth(string columnId)
        {
            return dataGrid.GetColumnMinWidth(columnId);
        }

        public void SetColumnUserResizeable(string columnId, bool isUserResizeable)
        {
            dataGrid.SetColumnUserResizeable(columnId, isUserResizeable);
        }

        public bool IsColumnUserResizeable(string columnId)
        {
            return dataGrid.IsColumnUserResizeable(columnId);
        }

        public void SetColumnEditable(string columnId, bool isEditable)
        {
            dataGrid.SetColumnEditable(columnId, isEditable);
        }

        public bool IsColumnEditable(string columnId)
        {
            return dataGrid.IsColumnEditable(columnId);
        }

        public void SetColumnAlignment(string columnId, TextAlignment alignment)
        {
            dataGrid.SetColumnAlignment(columnId, alignment);
        }

        public TextAlignment GetColumnAlignment(string columnId)
        {
            return dataGrid.GetColumnAlignment(columnId);
        }

        public void SetColumnHeaderTitle(string columnId, string headerTitle)
        {
            dataGrid.SetColumnHeaderTitle(columnId, headerTitle);
        }

        public string GetColumnHeaderTitle(string columnId)
        {
            return dataGrid.GetColumnHeaderTitle(columnId);
        }

        public void SetColumnHeaderIcon(string columnId, BitmapSource icon)
        {
            dataGrid.SetColumnHeaderIcon(columnId, icon);
        }

        public double GetHeaderHeight()
        {
            return dataGrid.GetHeaderHeight();
        }

        /// <summary>
        /// Reads and writes the inner grid's row height directly; there is no local copy to keep in
        /// sync.
        /// </summary>
        public double RowHeight { 
            get => dataGrid.RowHeight;
            set => dataGrid.RowHeight = value;
        }

        public uint GetRowCount()
        {
            return dataGrid.GetRowCount();
        }
        public void SetSingleSelectionMode()
        {
            // Single and Extended are the only modes this wrapper sets.
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
        }

        public void SetExtendedSelectionMode()
        {
            dataGrid.SelectionMode = DataGridSelectionMode.Extended;
        }

        public bool IsSingleSelectionMode()
        {
            // Reports false for every mode except Single, so Extended and any other inner mode
            // both read as not single.
            return dataGrid.SelectionMode == DataGridSelectionMode.Single;
        }

        public IEnumerable SelectedNodes
        {
            // Selection as the inner grid exposes it; GetSortedSelectedItems returns a sorted list
            // instead.
            get { return dataGrid.SelectedNodes; }
        }

        public IList GetSortedSelectedItems()
        {
            return dataGrid.GetSortedSelectedItems();
        }

        public int GetSelectedNodeCount()
        {
            return dataGrid.GetSelectedNodeCount();
        }

        public void HandleDPIChange(uint newDPI, uint wpfDPI)
        {
            // Both the new DPI and WPF's DPI are forwarded, so the inner grid can compare the two
            // values itself.
            dataGrid.HandleDPIChange(newDPI, wpfDPI);
        }

        public void HandleScrollMessage(uint scrollCmd)
        {
            // The scroll command number passes through unchanged for the inner grid to interpret.
            dataGrid.HandleScrollMessage(scrollCmd);
        }

        /// <summary>
        /// Diag methods trigger the inner grid's expand toggle and select-all on demand.
        /// </summary>
        public void DiagClickExpandToggle(TableNode node)
        {
            dataGrid.DiagClickExpandToggle(node);
        }

        public void DiagSelectAll()
        {
            dataGrid.DiagSelectAll();
        }

        // Event handling
        public void OnIconClicked(TableNode node, DataGridBoundTemplateColumn column, IconClickedEventArgs args)
        {
            // Forwarding handlers with no return value use ?.Invoke, so an event without
            // subscribers is skipped.
            IconClicked?.Invoke(node, column, args);
        }
        public void OnIconDoubleClicked(TableNode node, DataGridBoundTemplateColumn column, IconClickedEventArgs args)
        {
            IconDoubleClicked?.Invoke(node, column, args);
        }
        public void OnTextClicked(TableNode node, DataGridBoundTemplateColumn column, TextClickedEventArgs args)
        {
            TextClicked?.Invoke(node, column, args);
        }
        public void OnTextDoubleClicked(TableNode node, DataGridBoundTemplateColumn column, TextClickedEventArgs args)
        {
            TextDoubleClicked?.Invoke(node, column, args);
        }
        public void OnClicked(TableNode node, DataGridBoundTemplateColumn column, ClickedEventArgs args)
        {
            Clicked?.Invoke(node, column, args);
        }
        public void OnDoubleClicked(TableNode node, DataGridBoundTemplateColumn column, ClickedEventArgs args)
        {
            DoubleClicked?.Invoke(node, column, args);
        }
        public void OnHeaderClicked(DataGridBoundTemplateColumn column, ClickedEventArgs args)
        {
            HeaderClicked?.Invoke(column, args);
        }
        public void OnContextMenuRequested(TableNode node, DataGridBoundTemplateColumn column, ContextMenuRequestedEventArgs args)
        {
            ContextMenuRequested?.Invoke(node, column, args);
        }
        public void OnToolTipRequested(TableNode node, DataGridBoundTemplateColumn column, ToolTipRequestedEventArgs args)
        {
            ToolTipRequested?.Invoke(node, column, args);
        }
        public bool OnIsTextEditable(TableNode node, DataGridBoundTemplateColumn column, string actualText)
        {
            // Invoked directly because the inner grid needs the subscriber's answer; with no
            // subscriber this throws.
            return IsTextEditable(node, column, actualText);
        }
        public bool OnTextEditingStartRequested(TableNode node, DataGridBoundTemplateColumn column, string actualText)
        {
            return TextEditingStartRequested(node, column, actualText);
        }
        public void OnTextEditingEndRequested(TableNode node, DataGridBoundTemplateColumn column, TextEditingEndRequestedEventArgs args)
        {
            TextEditingEndRequested?.Invoke(node, column, args);
        }
        public void OnTextEditingChangeRequested(TableNode node, TextEditingChangeRequestedEventArgs args)
        {
            TextEditingChangeRequested?.Invoke(node, args);
        }
        public void OnTextEditingFinished(TableNode node, DataGridBoundTemplateColumn column, string actualText, bool didAccept)
        {
            TextEditingFinished?.Invoke(node, column, actualText, didAccept);
        }
        public bool OnDragStarting()
        {
            // The subscriber's bool is returned as is, and the inner grid gets no default when
            // nobody subscribed.
            return DragStarting();
        }
        public System.Runtime.InteropServices.ComTypes.IDataObject OnDragStarted(DragSourceEventArgs args)
        {
            return DragStarted?.Invoke(args);
        }
        public void OnDragEnd(DragSourceEventArgs args)
        {
            DragEnd?.Invoke(args);
        }
        public void OnDragTargetMoveOn(TableNode node, DragTargetEventArgs args)
        {
            DragTargetMoveOn?.Invoke(node, args);
        }
        public void OnDragTargetDropOn(TableNode node, DragTargetEventArgs args)
        {
            DragTargetDropOn?.Invoke(node, args);
        }
        public void OnFocusNextDialogItem(bool nextItem)
        {
            FocusNextDialogItem?.Invoke(nextItem);
        }
        public void OnScrollChanged(HTVScrollChangedEventArgs args)
        {
            ScrollChanged?.Invoke(args);
        }
        public void OnNodeExpandStarting(TableNode node)
        {
            NodeExpandStarting?.Invoke(node);
        }
        public void OnNodeExpandFinished(TableNode node)
        {
            NodeExpandFinished?.Invoke(node);
        }
        public void OnNodeCollapseStarting(TableNode node)
        {
            NodeCollapseStarting?.Invoke(node);
        }
        public void OnNodeCollapseFinished(TableNode node)
        {
            NodeCollapseFinished?.Invoke(node);
        }
        public void OnSelectionChanged()
        {
            // Takes no arguments, so subscribers must query SelectedNodes or
            // GetSortedSelectedItems for the new selection.
            SelectionChanged?.Invoke();
        }

        // Public properties

        public bool IsInEditMode => dataGrid.IsInEditMode;

        /// <summary>
        /// DPI as tracked by the inner grid, which HandleDPIChange updates.
        /// </summary>
        public uint CurrentDPI => dataGrid.CurrentDPI;

        // Used for insertion indicator

        /// <summary>
        ///  Item rectangle, relative to client of whole datagrid. Updated in OnDragTargetMoveOn callback.
        /// </summary>
        public Rect GetClientRect()
        {
            return dataGrid.GetClientRect();
        }

        /// <summary>
        /// Item rectangle from the inner grid, used with GetClientRect when placing the insertion
        /// indicator.
        /// </summary>
        public Rect GetItemRect(TableNode node)
        {
            return dataGrid.GetItemRect(node);
        }

        /// <summary>
        /// Return cell rect relative to node container containing the cell.
        /// </summary>
        public Rect GetCellRect(TableNode node, string columnId)
        {
            // GetCellRect, GetCellTextRect and GetCellIconRects locate cells by node plus column
            // id through the inner grid.
            return dataGrid.GetCellRect(node, columnId);
        }
        public Rect GetCellTextRect(TableNode node, string columnId)
        {
            return dataGrid.GetCellTextRect(node, columnId);
        }
        public List<Rect> GetCellIconRects(TableNode node, string columnId)
        {
            return dataGrid.GetCellIconRects(node, columnId);
        }

        /// <summary>
        /// Returning null means no automation peer is created for this control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Currently we don't need this to implement MSAA.
            return null;
        }

        /// <summary>
        /// Finds the row container for the node, then the cell whose column Identifier equals
        /// columnId, focuses that cell and begins editing; it does nothing if no presenter,
        /// matching column or realized cell turns up.
        /// </summary>
        public void ActivateTextEditMode(TableNode node, string columnId)
        {
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromItem(node) as DataGridRow;
            // A null container means the row is not realized; scrolling it into view and looking
            // again gives the generator a chance to create it.
            if (row == null)
            {
                dataGrid.ScrollIntoView(node);
                row = dataGrid.ItemContainerGenerator.ContainerFromItem(node) as DataGridRow;
            }
            System.Windows.Controls.Primitives.DataGridCellsPresenter cellPresenter = dataGrid.GetDataGridCellsPresenter(row);
            if (cellPresenter != null)
            {
                // The column's index in Columns is used as the cell index in the presenter, so a
                // match on Columns[2] focuses the third cell.
                for (int i = 0; i < dataGrid.Columns.Count; i++)
                {
                    // Every column must be a DataGridBoundTemplateColumn, since the as-cast result
                    // is read without a null check.
                    var column = dataGrid.Columns[i] as DataGridBoundTemplateColumn;
                    if (column.Identifier == columnId)
                    {
                        DataGridCell cell = cellPresenter.ItemContainerGenerator.ContainerFromIndex(i) as DataGridCell;
                        if (cell != null)
                        {
                            // Focusing the cell makes it the grid's current cell, which BeginEdit
                            // then edits; the break stops after the first matching column.
                            cell.Focus();
                            dataGrid.BeginEdit(new HierarchicalDataGridRoutedEventArgs());
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When focus lands on the wrapper itself rather than a child, it is handed to the inner
        /// grid so keyboard input reaches the rows.
        /// </summary>
        private void DataGrid_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (Keyboard.FocusedElement == this)
            {
                dataGrid.Focus();
            }
        }

    }
}
