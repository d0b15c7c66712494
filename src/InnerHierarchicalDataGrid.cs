/*
 * Wraps a WPF DataGrid whose rows are the model's FlatModel and whose columns are template columns
 * built in code. Each cell template binds to the row node's Cells entry for its column, and the
 * hierarchical column adds a toggle, indented by level, that is bound two-way to IsExpanded.
 * Mouse, keyboard, edit and drag input is traced back through the visual tree to a node and a
 * column and raised as events, and some of these events are questions whose answer decides whether
 * an edit or a drag goes ahead. Press, drag and edit state lives in shared fields such as
 * dragInfo, pressedNode, isDragging and IsInEditMode. A batch counter merges several selection
 * changes into one CustomSelectionChanged. Model must be set before AddColumn is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElneTo.HierarchicalTableView;

namespace ElneTo
{
    /// <summary>
    /// The DataGrid inside HierarchicalDataGrid: shows the model's FlatModel as rows, one
    /// column indented by level with an expand toggle, and turns the user's mouse, keyboard,
    /// editing and drag input into the events HierarchicalDataGrid relays to the host.
    /// </summary>
    public class InnerHierarchicalDataGrid : DataGrid
    {
        /// <summary>
        /// The settings a new column starts with; the Set* calls change them later.
        /// </summary>
        public class ColumnData
        {
            public string HeaderTitle { get; set; }
            public BitmapSource HeaderIcon { get; set; }
            public bool IsHierarchical { get; set; }
            public bool IsProportional { get; set; }
            /// <summary>
            /// A width in pixels, or a star weight when IsProportional is set; for example, weights
            /// 1 and 2 split the free width one third to two thirds.
            /// </summary>
            public double Size { get; set; } = 100;
            public double MinWidth { get; set; } = 20;
            public bool IsUserResizeable { get; set; } = true;
            public bool IsEditable { get; set; }
            public TextAlignment Alignment { get; set; } = TextAlignment.Left;
        }

        /// <summary>
        /// SelectByUser makes the node the only selected one, as a click does;
        /// SelectProgrammatically adds it to the selection and scrolls it into view.
        /// </summary>
        public enum SelMode
        {
            SelectByUser,
            SelectProgrammatically
        }

        /// <summary>
        /// Indent of each level in the hierarchical column.
        /// </summary>
        private const double IndentSize = 16;

        /// <summary>
        /// These events carry the node of the row and the column of the cell, both found from the
        /// element that raised the input; an event with no subscriber is skipped.
        /// </summary>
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
        /// These two are questions: with no subscriber the call yields null, which is not true, so
        /// the edit is cancelled.
        /// </summary>
        public event IsTextEditableEventHandler IsTextEditable;
        public event TextEditingStartRequestedEventHandler TextEditingStartRequested;
        public event TextEditingEndRequestedEventHandler TextEditingEndRequested;
        public event TextEditingChangeRequestedEventHandler TextEditingChangeRequested;
        public event TextEditingFinishedEventHandler TextEditingFinished;
        /// <summary>
        /// Also a question: with no subscriber a drag is refused. DragStarted must then return the
        /// data object, and a null result means no drag.
        /// </summary>
        public event DragStartingEventHandler DragStarting;
        public event HierarchicalTableView.DragStartedEventHandler DragStarted;
        public event DragEndEventHandler DragEnd;
        public event DragTargetMoveOnEventHandler DragTargetMoveOn;
        public event DragTargetDropOnEventHandler DragTargetDropOn;
        /// <summary>
        /// Receives true for Tab and false for Shift+Tab.
        /// </summary>
        public event FocusNextItemEventHandler FocusNextDialogItem;
        public event HierarchicalTableView.SelectionChangedEventHandler CustomSelectionChanged;
        public event DataGridScrollChangedEventHandler ScrollChanged;
        public event DataGridNodeExpandStartingEventHandler NodeExpandStarting;
        public event DataGridNodeExpandFinishedEventHandler NodeExpandFinished;
        public event DataGridNodeCollapseStartingEventHandler NodeCollapseStarting;
        public event DataGridNodeCollapseFinishedEventHandler NodeCollapseFinished;

        private HierarchicalDataGridDataProviderModel model;
        /// <summary>
        /// Press and drag state is shared by the mouse handlers, the drag handlers, the model
        /// change handler and CancelMode. Its scale starts at 1 and follows HandleDPIChange.
        /// </summary>
        private HierarchicalDataGrid.DragInfo dragInfo;
        /// <summary>
        /// Stays Rect.Empty until the first DragTargetMoveOn.
        /// </summary>
        private Rect clientRect = Rect.Empty;
        /// <summary>
        /// True only while DoDragDrop is running.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Set by CancelMode during a drag and read each time the drag asks whether to continue.
        /// </summary>
        private bool cancelDragRequested;
        /// <summary>
        /// The row pressed with the left button; the release uses it to select that row alone.
        /// </summary>
        private TableNode pressedNode;
        /// <summary>
        /// The cell text when the edit began, put back if the edit is cancelled.
        /// </summary>
        private string editStartText;

        /// <summary>
        /// While above 0, selection changes are collected and raised once when it drops to 0.
        /// </summary>
        private int selectionBatch;
        /// <summary>
        /// Records that some selection change happened while a batch was open.
        /// </summary>
        private bool selectionChangedInBatch;
        /// <summary>
        /// The selection as it was when the outermost collapse started; the end of the collapse
        /// compares against it.
        /// </summary>
        private List<TableNode> selectionBeforeCollapse;

        public InnerHierarchicalDataGrid()
        {
            // Columns come only from AddColumn, never from the node's properties.
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            // Sorting would break the tree order of FlatModel.
            CanUserSortColumns = false;
            // Only column headers are shown; rows have no header.
            HeadersVisibility = DataGridHeadersVisibility.Column;
            AllowDrop = true;
            // The grid assumes 96 DPI at scale 1 until HandleDPIChange is called.
            CurrentDPI = 96;
            dragInfo.scale = 1.0;

            var rowStyle = new Style(typeof(DataGridRow));
            // Each row's DataContext is its node, so the row is enabled or disabled by the node's
            // own IsEnabled.
            rowStyle.Setters.Add(new Setter(IsEnabledProperty, new Binding("IsEnabled")));
            RowStyle = rowStyle;

            // Header clicks and scroll changes are routed events from inner elements, so they are
            // caught here on the grid. ScrollChanged arrives from every scroll viewer inside the
            // grid, and OnRowsScrollChanged filters it.
            AddHandler(DataGridColumnHeader.ClickEvent, new RoutedEventHandler(OnHeaderClick));
            AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnRowsScrollChanged));
        }

        public HierarchicalDataGridDataProviderModel Model
        {
            get { return model; }
            set
            {
                // Unhooking the old model first keeps a replaced model from still driving this
                // grid's events and selection.
                if (model != null)
                {
                    model.UIInteraction_NodeExpandStarting -= OnModelNodeExpandStarting;
                    model.UIInteraction_NodeExpandFinished -= OnModelNodeExpandFinished;
                    model.UIInteraction_NodeCollapseStarting -= OnModelNodeCollapseStarting;
                    model.UIInteraction_NodeCollapseFinished -= OnModelNodeCollapseFinished;
                    model.StartCollapseForSelection -= OnStartCollapseForSelection;
                    model.EndCollapseForSelection -= OnEndCollapseForSelection;
                    model.FlatModel.CollectionChanged -= OnFlatModelChanged;
                }
                model = value;
                if (model != null)
                {
                    model.UIInteraction_NodeExpandStarting += OnModelNodeExpandStarting;
                    model.UIInteraction_NodeExpandFinished += OnModelNodeExpandFinished;
                    model.UIInteraction_NodeCollapseStarting += OnModelNodeCollapseStarting;
                    model.UIInteraction_NodeCollapseFinished += OnModelNodeCollapseFinished;
                    model.StartCollapseForSelection += OnStartCollapseForSelection;
                    model.EndCollapseForSelection += OnEndCollapseForSelection;
                    model.FlatModel.CollectionChanged += OnFlatModelChanged;
                }
                // A null model leaves the grid with no rows.
                ItemsSource = model?.FlatModel;
            }
        }

        /// <summary>
        /// Set only when OnBeginningEdit lets an edit start, and cleared when that edit ends.
        /// </summary>
        public bool IsInEditMode { get; private set; }

        public uint CurrentDPI { get; private set; }

        public DataGridHeadersVisibility HasHeader
        {
            get { return HeadersVisibility; }
            set { HeadersVisibility = value; }
        }

        public bool IsColumnReorderingAllowed
        {
            get { return CanUserReorderColumns; }
            set { CanUserReorderColumns = value; }
        }

        //
        // Model and rows
        //

        private void OnModelNodeExpandStarting(TableNode node) => NodeExpandStarting?.Invoke(node);
        /// <summary>
        /// The model's expand and collapse notifications pass straight through to the grid's own
        /// events.
        /// </summary>
        private void OnModelNodeExpandFinished(TableNode node) => NodeExpandFinished?.Invoke(node);
        private void OnModelNodeCollapseStarting(TableNode node) => NodeCollapseStarting?.Invoke(node);
        private void OnModelNodeCollapseFinished(TableNode node) => NodeCollapseFinished?.Invoke(node);

        /// <summary>
        /// Rows were inserted or removed: a drag armed before may not start, and a rejected drag
        /// may be tried again.
        /// </summary>
        private void OnFlatModelChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            dragInfo.canStartDrag = false;
            // This is the only place where a refusal is cleared: once the host refuses a drag, no
            // later press starts one until rows are inserted or removed.
            dragInfo.dragWasRejected = false;
        }

        private void OnStartCollapseForSelection(object sender, int e)
        {
            // Only the outermost start takes the snapshot; nested starts only raise the count.
            // Each start must be paired with an end, or selection change events stay held back.
            if (selectionBatch++ == 0)
                selectionBeforeCollapse = SelectedItems.Cast<TableNode>().ToList();
        }

        /// <summary>
        /// A selected node hidden by the collapse gives its selection to its nearest visible
        /// ancestor; the host hears of the change once.
        /// </summary>
        private void OnEndCollapseForSelection(object sender, int e)
        {
            // A count of 1 means this end closes the outermost collapse.
            if (selectionBatch == 1)
            {
                // The snapshot is a copy, so the selection can change while it is walked. For
                // example, if "1.2.3" is selected and "1" collapses, "1.2.3" is deselected, "1.2"
                // is skipped because it is also hidden, and "1" is selected.
                foreach (var node in selectionBeforeCollapse.Where(n => !n.IsVisible))
                {
                    RemoveFromSelection(node);
                    var ancestor = node.Parent;
                    while (ancestor != null && !ancestor.IsVisible)
                        ancestor = ancestor.Parent;
                    // The virtual root never takes the selection, so a node with no visible
                    // ancestor simply loses it.
                    if (ancestor != null && ancestor != model.VirtualRoot)
                        AddToSelection(ancestor);
                }
                selectionBeforeCollapse = null;
            }
            // This also lowers the count that the start raised, and it raises
            // CustomSelectionChanged once if anything changed.
            EndSelectionBatch();
        }

        /// <summary>
        /// A row loads its node's cells the first time it shows.
        /// </summary>
        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            // Cells are created only for nodes whose IsLoaded is false, and only when a row for
            // them is being built, not for every node up front.
            if (e.Row.Item is TableNode node && !node.IsLoaded)
                node.LoadCells();
            base.OnLoadingRow(e);
        }

        /// <summary>
        /// Does what a click on the node's expand toggle does.
        /// </summary>
        public void DiagClickExpandToggle(TableNode node)
        {
            // Has the same effect as clicking the toggle, whose binding writes IsExpanded the same
            // way.
            node.IsExpanded = !node.IsExpanded;
        }

        //
        // Columns
        //

        public void AddColumn(string columnId, ColumnData columnData)
        {
            // A proportional size becomes a star width and any other size a pixel width; the
            // header template is shared by every column.
            var column = new DataGridBoundTemplateColumn
            {
                Identifier = columnId,
                Alignment = columnData.Alignment,
                MinWidth = columnData.MinWidth,
                CanUserResize = columnData.IsUserResizeable,
                IsReadOnly = !columnData.IsEditable,
                Width = new DataGridLength(columnData.Size, columnData.IsProportional ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel),
                HeaderTemplate = HeaderTemplate
            };
            column.Text = columnData.HeaderTitle;
            column.Icon = columnData.HeaderIcon;
            // The cell templates are built before the column is added, so its first rows already
            // use them.
            ApplyTemplates(column);
            Columns.Add(column);
            // The model is told of every column; this needs Model to be set, since the call goes
            // through it.
            model.AddColumn(column);
            // Making this column hierarchical takes the indent and toggle away from any column
            // that had them before.
            if (columnData.IsHierarchical)
                SetHierarchicalColumn(columnId);
        }

        public int GetColumnCount()
        {
            return Columns.Count;
        }

        public bool IsValidColumnId(string columnId)
        {
            return FindColumn(columnId) != null;
        }

        /// <summary>
        /// The identifier of the column shown at that position, or null.
        /// </summary>
        public string GetColumnId(int position)
        {
            // Matches on DisplayIndex, so the answer follows columns the user has reordered; a
            // position with no column gives null.
            return Columns.OfType<DataGridBoundTemplateColumn>().FirstOrDefault(c => c.DisplayIndex == position)?.Identifier;
        }

        public void SetColumnPosition(string columnId, int position)
        {
            // In this and the other per-column getters and setters, an unknown identifier makes
            // FindColumn return null and the call throw; IsValidColumnId can check first.
            FindColumn(columnId).DisplayIndex = position;
        }

        public void SetColumnSize(string columnId, bool isProportional, double size)
        {
            // For example, (true, 2) gives 2*, twice the share of a 1* column; (false, 2) gives 2
            // pixels.
            FindColumn(columnId).Width = new DataGridLength(size, isProportional ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel);
        }

        public DataGridLength GetColumnSize(string columnId)
        {
            // Returns the requested length, while GetColumnWidth returns the width after layout.
            return FindColumn(columnId).Width;
        }

        public double GetColumnWidth(string columnId)
        {
            return FindColumn(columnId).ActualWidth;
        }

        public void SetColumnMinWidth(string columnId, double minWidth)
        {
            FindColumn(columnId).MinWidth = minWidth;
        }

        public double GetColumnMinWidth(string columnId)
        {
            return FindColumn(columnId).MinWidth;
        }

        public void SetColumnUserResizeable(string columnId, bool isUserResizeable)
        {
            FindColumn(columnId).CanUserResize = isUserResizeable;
        }

        public bool IsColumnUserResizeable(string columnId)
        {
            return FindColumn(columnId).CanUserResize;
        }

        public void SetColumnEditable(string columnId, bool isEditable)
        {
            // Stored inverted as IsReadOnly, which OnBeginningEdit checks before it asks the host.
            FindColumn(columnId).IsReadOnly = !isEditable;
        }

        public bool IsColumnEditable(string columnId)
        {
            return !FindColumn(columnId).IsReadOnly;
        }

        /// <summary>
        /// Alignment raises no change of its own, so the cells are rebuilt to show it.
        /// </summary>
        public void SetColumnAlignment(string columnId, TextAlignment alignment)
        {
            var column = FindColumn(columnId);
            column.Alignment = alignment;
            ApplyTemplates(column);
        }

        public TextAlignment GetColumnAlignment(string columnId)
        {
            return FindColumn(columnId).Alignment;
        }

        public void SetColumnHeaderTitle(string columnId, string headerTitle)
        {
            FindColumn(columnId).Text = headerTitle;
        }

        public string GetColumnHeaderTitle(string columnId)
        {
            return FindColumn(columnId).Text;
        }

        public void SetColumnHeaderIcon(string columnId, BitmapSource icon)
        {
            FindColumn(columnId).Icon = icon;
        }

        /// <summary>
        /// Only one column is hierarchical: the others lose their indent and toggle.
        /// </summary>
        public void SetHierarchicalColumn(string columnId)
        {
            foreach (var column in Columns.OfType<DataGridBoundTemplateColumn>())
            {
                // An identifier that matches no column leaves no column hierarchical.
                bool isHierarchical = column.Identifier == columnId;
                // Only columns whose state changes get new templates.
                if (column.IsHierarchical != isHierarchical)
                {
                    column.IsHierarchical = isHierarchical;
                    ApplyTemplates(column);
                }
            }
        }

        public string GetHierarchicalColumnId()
        {
            return Columns.OfType<DataGridBoundTemplateColumn>().FirstOrDefault(c => c.IsHierarchical)?.Identifier;
        }

        /// <summary>
        /// 0 while the headers are hidden or not laid out yet.
        /// </summary>
        public double GetHeaderHeight()
        {
            // FindVisualChild finds nothing until the template is applied, so before layout the
            // result is 0.
            var headers = FindVisualChild<DataGridColumnHeadersPresenter>(this);
            return headers != null && headers.IsVisible ? headers.ActualHeight : 0;
        }

        private DataGridBoundTemplateColumn FindColumn(string columnId)
        {
            // If two columns share an identifier, the one added first is found, because Columns
            // keeps the order in which columns were added.
            return Columns.OfType<DataGridBoundTemplateColumn>().FirstOrDefault(c => c.Identifier == columnId);
        }

        private void ApplyTemplates(DataGridBoundTemplateColumn column)
        {
            // The DataGrid switches a cell between the presenter template and the editor template
            // when an edit starts and ends.
            column.CellTemplate = CreateCellTemplate(column, typeof(CellContentPresenter));
            column.CellEditingTemplate = CreateCellTemplate(column, typeof(CellContentEditor));
        }

        /// <summary>
        /// The cell content shows the node's Cells[column identifier]; in the hierarchical column
        /// it follows an expand toggle indented by the node's level, hosted so that it stays
        /// usable in a disabled row.
        /// </summary>
        private DataTemplate CreateCellTemplate(DataGridBoundTemplateColumn column, Type contentType)
        {
            var content = new FrameworkElementFactory(contentType);
            // An indexer path: for the column "value" it binds node.Cells["value"], the TableCell
            // that the cell provider put there.
            content.SetBinding(DataContextProperty, new Binding("Cells[" + column.Identifier + "]"));
            // Every presenter or editor built from this template is hooked to the grid's handlers
            // when it loads.
            content.AddHandler(LoadedEvent, new RoutedEventHandler(OnCellContentLoaded));
            var root = content;
            if (column.IsHierarchical)
            {
                root = new FrameworkElementFactory(typeof(DockPanel));
                var toggleHost = new FrameworkElementFactory(typeof(AlwaysEnabled));
                toggleHost.SetValue(DockPanel.DockProperty, Dock.Left);
                // The margin grows with the level; level 2 gives a left margin of 32.
                toggleHost.SetBinding(MarginProperty, new Binding("Level") { Converter = new LevelToIndentConverter() });
                var toggle = new FrameworkElementFactory(typeof(ToggleButton));
                toggle.SetValue(StyleProperty, ExpandToggleStyle);
                // Two-way, so a click on the toggle writes the node's IsExpanded, and a change
                // made in code moves the toggle.
                toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay });
                toggleHost.AppendChild(toggle);
                root.AppendChild(toggleHost);
                root.AppendChild(content);
            }
            // One template serves every row of the column; each row builds its own elements from
            // it.
            return new DataTemplate { VisualTree = root };
        }

        /// <summary>
        /// "+" when collapsed, "-" when expanded, hidden (keeping its room) where the node has
        /// no child.
        /// </summary>
        private static readonly Style ExpandToggleStyle = CreateExpandToggleStyle();

        private static Style CreateExpandToggleStyle()
        {
            var style = new Style(typeof(ToggleButton));
            // The toggle is exactly one indent step wide, so it fits in the space that one level
            // adds.
            style.Setters.Add(new Setter(WidthProperty, IndentSize));
            // Not focusable, so a click on the toggle leaves keyboard focus where it was.
            style.Setters.Add(new Setter(FocusableProperty, false));
            style.Setters.Add(new Setter(ContentControl.ContentProperty, "+"));
            var expanded = new Trigger { Property = ToggleButton.IsCheckedProperty, Value = true };
            expanded.Setters.Add(new Setter(ContentControl.ContentProperty, "-"));
            style.Triggers.Add(expanded);
            var leaf = new DataTrigger { Binding = new Binding("HasChild"), Value = false };
            leaf.Setters.Add(new Setter(VisibilityProperty, Visibility.Hidden));
            style.Triggers.Add(leaf);
            return style;
        }

        /// <summary>
        /// The header shows the DataGridHeaderContent's icon, at its IconSize, then its text.
        /// </summary>
        private static readonly DataTemplate HeaderTemplate = CreateHeaderTemplate();

        private static DataTemplate CreateHeaderTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var icon = new FrameworkElementFactory(typeof(Image));
            icon.SetBinding(Image.SourceProperty, new Binding("Icon"));
            // Width and Height both follow IconSize, which keeps the icon square.
            icon.SetBinding(WidthProperty, new Binding("IconSize"));
            icon.SetBinding(HeightProperty, new Binding("IconSize"));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            panel.AppendChild(icon);
            panel.AppendChild(text);
            return new DataTemplate { VisualTree = panel };
        }

        private class LevelToIndentConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The level must be an int. Each level adds 16: level 3 gives 48, and a negative
                // level gives no indent.
                return new Thickness(Math.Max(0, (int)value) * IndentSize, 0, 0, 0);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The margin binding only reads the level, so nothing is written back.
                return Binding.DoNothing;
            }
        }

        //
        // Selection
        //

        public void Select(TableNode node, SelMode mode)
        {
            // The batch turns every change this call causes into a single CustomSelectionChanged.
            BeginSelectionBatch();
            if (mode == SelMode.SelectByUser)
                SelectedItem = node;
            else
            {
                AddToSelection(node);
                ScrollIntoView(node);
            }
            EndSelectionBatch();
        }

        public void Deselect(TableNode node)
        {
            BeginSelectionBatch();
            RemoveFromSelection(node);
            EndSelectionBatch();
        }

        /// <summary>
        /// Replaces the selection with the items, raising one selection change.
        /// </summary>
        public void SelectItems(List<TableNode> items)
        {
            BeginSelectionBatch();
            // The clear and the additions happen inside one batch, so the host hears a single
            // change for the whole replacement.
            UnselectAll();
            foreach (var node in items)
                AddToSelection(node);
            EndSelectionBatch();
        }

        public void ClearSelection()
        {
            // Not batched: the clear reports its change directly through OnSelectionChanged.
            UnselectAll();
        }

        public bool IsSelected(TableNode node)
        {
            return SelectedItems.Contains(node);
        }

        public IEnumerable SelectedNodes
        {
            get { return SelectedItems; }
        }

        /// <summary>
        /// The selected nodes in row order.
        /// </summary>
        public IList GetSortedSelectedItems()
        {
            // A set makes the membership test cheap, and walking Items gives the order of the
            // rows. For example, selecting C and then A returns A, C.
            var selected = new HashSet<object>(SelectedItems.Cast<object>());
            return Items.Cast<TableNode>().Where(selected.Contains).ToList();
        }

        public int GetSelectedNodeCount()
        {
            return SelectedItems.Count;
        }

        public void DiagSelectAll()
        {
            SelectAll();
        }

        /// <summary>
        /// In single selection mode the node replaces the selection.
        /// </summary>
        private void AddToSelection(TableNode node)
        {
            // In multiple selection modes a node that is already selected is not added again.
            if (SelectionMode == DataGridSelectionMode.Single)
                SelectedItem = node;
            else if (!SelectedItems.Contains(node))
                SelectedItems.Add(node);
        }

        private void RemoveFromSelection(TableNode node)
        {
            if (SelectionMode == DataGridSelectionMode.Single)
            {
                if (SelectedItem == node)
                    SelectedItem = null;
            }
            else
                SelectedItems.Remove(node);
        }

        private void BeginSelectionBatch()
        {
            selectionBatch++;
        }

        private void EndSelectionBatch()
        {
            // The count drops on every end, but the event is raised only when the outermost batch
            // closes and something changed during it.
            if (--selectionBatch == 0 && selectionChangedInBatch)
            {
                selectionChangedInBatch = false;
                CustomSelectionChanged?.Invoke();
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Outside a batch every selection change reaches the host at once.
            if (selectionBatch > 0)
                selectionChangedInBatch = true;
            else
                CustomSelectionChanged?.Invoke();
        }

        //
        // Mouse, cells and tooltips
        //

        /// <summary>
        /// The node of the row and the column of the cell that hold the element.
        /// </summary>
        private bool FindNodeAndColumn(DependencyObject element, out TableNode node, out DataGridBoundTemplateColumn column)
        {
            // A row can be found without a cell, for example for an element in the row but outside
            // every cell; the column is then null, but the method still succeeds because a node
            // was found.
            var cell = element as DataGridCell ?? TreeHelper.TryFindParent<DataGridCell>(element);
            var row = element as DataGridRow ?? TreeHelper.TryFindParent<DataGridRow>(cell ?? element);
            node = row?.Item as TableNode;
            column = cell?.Column as DataGridBoundTemplateColumn;
            return node != null;
        }

        /// <summary>
        /// Each presenter and editor the columns make is joined to the grid's events when it
        /// loads; loading again does not join it twice.
        /// </summary>
        private void OnCellContentLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is CellContentPresenter presenter)
            {
                // Loaded fires each time the element enters the visual tree again, so each handler
                // is removed before it is added.
                presenter.OnIconClicked -= Presenter_IconClicked;
                presenter.OnIconClicked += Presenter_IconClicked;
                presenter.OnIconDoubleClicked -= Presenter_IconDoubleClicked;
                presenter.OnIconDoubleClicked += Presenter_IconDoubleClicked;
                presenter.OnTextClicked -= Presenter_TextClicked;
                presenter.OnTextClicked += Presenter_TextClicked;
                presenter.OnTextDoubleClicked -= Presenter_TextDoubleClicked;
                presenter.OnTextDoubleClicked += Presenter_TextDoubleClicked;
                presenter.OnToolTipRequested -= Presenter_ToolTipRequested;
                presenter.OnToolTipRequested += Presenter_ToolTipRequested;
            }
            else if (sender is CellContentEditor editor)
            {
                editor.OnTextEditingChangeRequested -= Editor_TextEditingChangeRequested;
                editor.OnTextEditingChangeRequested += Editor_TextEditingChangeRequested;
                editor.OnTextEditingEndRequested -= Editor_TextEditingEndRequested;
                editor.OnTextEditingEndRequested += Editor_TextEditingEndRequested;
            }
        }

        private void Presenter_IconClicked(object sender, IconClickedEventArgs e)
        {
            // Works out which node and column the presenter belongs to; a presenter that is not in
            // a row raises nothing.
            if (FindNodeAndColumn((DependencyObject)sender, out var node, out var column))
                IconClicked?.Invoke(node, column, e);
        }

        private void Presenter_IconDoubleClicked(object sender, IconClickedEventArgs e)
        {
            if (FindNodeAndColumn((DependencyObject)sender, out var node, out var column))
                IconDoubleClicked?.Invoke(node, column, e);
        }

        private void Presenter_TextClicked(object sender, TextClickedEventArgs e)
        {
            if (FindNodeAndColumn((DependencyObject)sender, out var node, out var column))
                TextClicked?.Invoke(node, column, e);
        }

        private void Presenter_TextDoubleClicked(object sender, TextClickedEventArgs e)
        {
            if (FindNodeAndColumn((DependencyObject)sender, out var node, out var column))
                TextDoubleClicked?.Invoke(node, column, e);
        }

        private void Presenter_ToolTipRequested(object sender, ToolTipRequestedEventArgs e)
        {
            if (FindNodeAndColumn((DependencyObject)sender, out var node, out var column))
                ToolTipRequested?.Invoke(node, column, e);
        }

        private void OnHeaderClick(object sender, RoutedEventArgs e)
        {
            // Only headers of template columns are reported, with the mouse position relative to
            // the grid.
            if (e.OriginalSource is DataGridColumnHeader header && header.Column is DataGridBoundTemplateColumn column)
                HeaderClicked?.Invoke(column, new ClickedEventArgs(Mouse.GetPosition(this), Keyboard.Modifiers));
        }

        /// <summary>
        /// A press on a cell is a click, a second press a double click; the press also arms a
        /// drag of the selection.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            // Every press clears the previous press state first, so no earlier press can arm a
            // drag.
            pressedNode = null;
            dragInfo.canStartDrag = false;
            // Only a press inside a cell counts; a press on a header or an empty area raises no
            // click and arms no drag.
            if (TreeHelper.TryFindParent<DataGridCell>(source) != null && FindNodeAndColumn(source, out var node, out var column))
            {
                var args = new ClickedEventArgs(e.GetPosition(this), Keyboard.Modifiers);
                // A double click raises Clicked on its first press and DoubleClicked on its
                // second; a third quick press has a ClickCount of 3 and raises Clicked again.
                if (e.ClickCount == 2)
                    DoubleClicked?.Invoke(node, column, args);
                else
                    Clicked?.Invoke(node, column, args);

                // A press during an edit or on the expand toggle neither arms a drag nor is
                // remembered for the release.
                if (!IsInEditMode && TreeHelper.TryFindParent<ToggleButton>(source) == null)
                {
                    pressedNode = node;
                    dragInfo.mouseClickPt = e.GetPosition(this);
                    dragInfo.canStartDrag = true;
                    dragInfo.wasNodeSelectedOnMouseDown = IsSelected(node);
                    // A press on a row of a multiple selection keeps the selection, so that the
                    // drag takes all of it; the release without a drag selects the row alone.
                    if (dragInfo.wasNodeSelectedOnMouseDown && SelectedItems.Count > 1 && Keyboard.Modifiers == ModifierKeys.None)
                        e.Handled = true;
                }
            }
            // The base handler runs even when the press is marked handled, so the DataGrid still
            // sees it.
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // canStartDrag is still true only when no drag started since the press and nothing
            // cancelled it. For example, with three rows selected, pressing one with no modifier
            // and releasing without moving leaves that row as the only one selected.
            if (dragInfo.canStartDrag && dragInfo.wasNodeSelectedOnMouseDown && pressedNode != null && SelectedItems.Count > 1 && Keyboard.Modifiers == ModifierKeys.None)
                Select(pressedNode, SelMode.SelectByUser);
            dragInfo.canStartDrag = false;
            pressedNode = null;
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // The request is raised even outside any row, with a null node and column, so the host
            // can show a menu for empty space.
            FindNodeAndColumn(e.OriginalSource as DependencyObject, out var node, out var column);
            var position = e.GetPosition(this);
            // The position is given twice: relative to the grid, and converted to screen pixels.
            ContextMenuRequested?.Invoke(node, column, new ContextMenuRequestedEventArgs(position, PointToScreen(position)));
            base.OnPreviewMouseRightButtonUp(e);
        }

        //
        // Editing
        //

        /// <summary>
        /// Editing starts only in an editable column, when the host answers true to
        /// IsTextEditable and then to TextEditingStartRequested.
        /// </summary>
        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            var node = e.Row.Item as TableNode;
            var column = e.Column as DataGridBoundTemplateColumn;
            // GetCellText copes with a missing node, column or cell and returns null for them.
            string text = GetCellText(node, column);
            // The checks short-circuit, so TextEditingStartRequested is asked only after
            // IsTextEditable has answered true.
            if (node == null || column == null || column.IsReadOnly
                || IsTextEditable?.Invoke(node, column, text) != true
                || TextEditingStartRequested?.Invoke(node, column, text) != true)
            {
                e.Cancel = true;
            }
            // The base class runs after Cancel is set, so a refused edit never opens the editor.
            base.OnBeginningEdit(e);
            if (!e.Cancel)
            {
                IsInEditMode = true;
                // The starting text is kept for a cancel, and any armed drag is dropped for the
                // length of the edit.
                editStartText = text;
                dragInfo.canStartDrag = false;
            }
        }

        /// <summary>
        /// A cancelled edit puts the cell's text back; either way the host hears the end.
        /// </summary>
        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            // An ending that a handler cancelled keeps the edit open, and an edit that
            // OnBeginningEdit did not accept raises nothing.
            if (e.Cancel || !IsInEditMode)
                return;
            var node = e.Row.Item as TableNode;
            var column = e.Column as DataGridBoundTemplateColumn;
            bool didAccept = e.EditAction == DataGridEditAction.Commit;
            // Only a cancelled ending puts the text back, and only when the node still has a cell
            // for this column.
            if (!didAccept && node.Cells != null && node.Cells.ContainsKey(column.Identifier))
                node.Cells[column.Identifier].Text = editStartText;
            IsInEditMode = false;
            // The text is read after any restore, so after a cancel the host receives the original
            // text.
            TextEditingFinished?.Invoke(node, column, GetCellText(node, column), didAccept);
        }

        /// <summary>
        /// A template column leaves the focus on the cell: the editor's TextBox takes it once the
        /// editing template is laid out, so typing reaches it.
        /// </summary>
        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            // Layout is forced first, so the editor's TextBox already exists when it is searched
            // for.
            e.EditingElement.UpdateLayout();
            FindVisualChild<TextBox>(e.EditingElement)?.Focus();
        }

        private void Editor_TextEditingChangeRequested(object sender, TextEditingChangeRequestedEventArgs e)
        {
            // A change request carries the node but not the column.
            if (FindNodeAndColumn((DependencyObject)sender, out var node, out _))
                TextEditingChangeRequested?.Invoke(node, e);
        }

        private void Editor_TextEditingEndRequested(object sender, TextEditingEndRequestedEventArgs e)
        {
            if (FindNodeAndColumn((DependencyObject)sender, out var node, out var column))
                TextEditingEndRequested?.Invoke(node, column, e);
        }

        private static string GetCellText(TableNode node, DataGridBoundTemplateColumn column)
        {
            if (node?.Cells == null || column == null || !node.Cells.TryGetValue(column.Identifier, out var cell))
                return null;
            return cell.Text;
        }

        //
        // Drag and drop
        //

        /// <summary>
        /// A move past the system drag distance after a press on a row asks the host whether a
        /// drag may start; the host gives the payload and hears the result.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Only a move with the left button down after an armed press counts; nothing happens
            // while a drag runs, during an edit, or after a refusal.
            if (e.LeftButton != MouseButtonState.Pressed || !dragInfo.canStartDrag || dragInfo.dragWasRejected || IsInEditMode || isDragging)
                return;
            var delta = e.GetPosition(this) - dragInfo.mouseClickPt;
            // The drag starts only when at least one axis reaches the system drag distance; a move
            // smaller than that on both axes stays a click.
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            // The press is disarmed at once, so one press asks the host at most once.
            dragInfo.canStartDrag = false;
            if (DragStarting?.Invoke() != true)
            {
                dragInfo.dragWasRejected = true;
                return;
            }
            // The nodes are taken from the selection in row order, not from the pressed row.
            var args = new DragSourceEventArgs(GetSortedSelectedItems().Cast<TableNode>().ToList());
            var data = DragStarted?.Invoke(args);
            // A null data object ends the attempt quietly and is not recorded as a refusal.
            if (data == null)
                return;
            isDragging = true;
            cancelDragRequested = false;
            try
            {
                // DoDragDrop blocks until the drop or the cancel and returns the effect that was
                // performed.
                args.Effects = DragDrop.DoDragDrop(this, data, args.AllowedEffects);
            }
            finally
            {
                // The flag and the pressed row are reset even if DoDragDrop throws; DragEnd is
                // raised only when it returns.
                isDragging = false;
                pressedNode = null;
            }
            DragEnd?.Invoke(args);
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            base.OnQueryContinueDrag(e);
            // WPF asks this repeatedly during DoDragDrop; a CancelMode request ends the drag on
            // the next query.
            if (cancelDragRequested)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // Enter, over and drop all go through RaiseDragTarget; only the drop passes true.
            RaiseDragTarget(e, false);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            RaiseDragTarget(e, false);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            RaiseDragTarget(e, true);
        }

        /// <summary>
        /// Over a row the host sets the effects; the upper quarter of a row is above it, the
        /// lower quarter below it and the rest on it. Elsewhere nothing can be dropped.
        /// </summary>
        private void RaiseDragTarget(DragEventArgs e, bool isDrop)
        {
            e.Handled = true;
            // The effect is set to None before anything else, so a point outside any row, or a
            // host that sets nothing, allows no drop.
            e.Effects = DragDropEffects.None;
            var row = TreeHelper.TryFindParent<DataGridRow>(e.OriginalSource as DependencyObject);
            if (!(row?.Item is TableNode node))
                return;
            // The position is taken as a fraction of the row height. In a 20-pixel row, 4 gives
            // 0.2 (above), 16 gives 0.8 (below) and 5 gives exactly 0.25 (on); the Max keeps a row
            // of height 0 from dividing by zero.
            double y = e.GetPosition(row).Y / Math.Max(1, row.ActualHeight);
            var relativePosition = y < 0.25 ? HierarchicalDataGrid.DragInfo.RelativePosition.InsertAbove
                : y > 0.75 ? HierarchicalDataGrid.DragInfo.RelativePosition.InsertBelow
                : HierarchicalDataGrid.DragInfo.RelativePosition.InsertOn;
            var args = new DragTargetEventArgs(e.Data, e.AllowedEffects, e.KeyStates, e.GetPosition(this), relativePosition);
            if (isDrop)
                DragTargetDropOn?.Invoke(node, args);
            else
            {
                // Only moves update the row rect that GetClientRect returns; drops leave it as it
                // was.
                clientRect = GetElementRect(row, this);
                DragTargetMoveOn?.Invoke(node, args);
            }
            // The host's answer is handed back to WPF as the effect of this drag event.
            e.Effects = args.Effects;
        }

        /// <summary>
        /// The rect of the row under the drag, relative to the grid, as of the last
        /// DragTargetMoveOn.
        /// </summary>
        public Rect GetClientRect()
        {
            // Rect.Empty until a drag has moved over a row.
            return clientRect;
        }

        //
        // Host integration
        //

        /// <summary>
        /// Tab and Shift+Tab leave the grid for the host's next or previous dialog item.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                // Tab is always handled, so the grid never moves focus itself; with no subscriber,
                // Tab does nothing.
                FocusNextDialogItem?.Invoke((Keyboard.Modifiers & ModifierKeys.Shift) == 0);
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// The first scroll viewer found breadth first is the one in the grid's own template,
        /// searched again on each use.
        /// </summary>
        private ScrollViewer RowsScrollViewer => FindVisualChild<ScrollViewer>(this);

        private void OnRowsScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only the grid's own viewer is reported; viewers inside cells, such as the one in an
            // editing TextBox, are ignored.
            if (e.OriginalSource is ScrollViewer viewer && viewer.TemplatedParent == this)
                ScrollChanged?.Invoke(new HTVScrollChangedEventArgs(e));
        }

        public uint GetScrollPosition()
        {
            // The cast drops any fraction of the offset, and with no viewer the result is 0.
            return (uint)(RowsScrollViewer?.VerticalOffset ?? 0);
        }

        public void SetScrollPosition(uint scrollPosition)
        {
            RowsScrollViewer?.ScrollToVerticalOffset(scrollPosition);
        }

        /// <summary>
        /// Win32 SB_* codes: 0 line up, 1 line down, 2 page up, 3 page down, 6 top, 7 bottom.
        /// </summary>
        public void HandleScrollMessage(uint scrollCmd)
        {
            var viewer = RowsScrollViewer;
            if (viewer == null)
                return;
            // Other codes, such as 4 and 5, are ignored.
            switch (scrollCmd)
            {
                case 0: viewer.LineUp(); break;
                case 1: viewer.LineDown(); break;
                case 2: viewer.PageUp(); break;
                case 3: viewer.PageDown(); break;
                case 6: viewer.ScrollToTop(); break;
                case 7: viewer.ScrollToBottom(); break;
            }
        }

        /// <summary>
        /// Scales the grid by newDPI / wpfDPI, e.g. 144 on 96 by 1.5.
        /// </summary>
        public void HandleDPIChange(uint newDPI, uint wpfDPI)
        {
            double scale = (double)newDPI / wpfDPI;
            // A LayoutTransform scales layout sizes as well as drawing. A scale within 1e-6 of 1
            // removes the transform altogether.
            LayoutTransform = Math.Abs(scale - 1) > 1e-6 ? new ScaleTransform(scale, scale) : null;
            dragInfo.scale = scale;
            CurrentDPI = newDPI;
        }

        /// <summary>
        /// The host's CancelMode ends an edit or a drag in progress.
        /// </summary>
        public void SetupWin32Notifications(INotifyWin32Change win32Notifications)
        {
            // Each call adds one more handler.
            win32Notifications.CancelMode += (sender, e) =>
            {
                // Cancelling the edit goes through OnCellEditEnding, which puts the starting text
                // back and raises TextEditingFinished.
                if (IsInEditMode)
                    CancelEdit();
                dragInfo.canStartDrag = false;
                if (isDragging)
                    cancelDragRequested = true;
            };
        }

        public uint GetRowCount()
        {
            // Counts only the rows in FlatModel, not every node of the tree.
            return (uint)Items.Count;
        }

        /// <summary>
        /// Relative to the grid; empty while the node has no row on screen.
        /// </summary>
        public Rect GetItemRect(TableNode node)
        {
            // ContainerFromItem gives no row for a node whose row has not been generated, for
            // example one scrolled out of view.
            var row = ItemContainerGenerator.ContainerFromItem(node) as DataGridRow;
            return row != null ? GetElementRect(row, this) : Rect.Empty;
        }

        /// <summary>
        /// Relative to the node's row.
        /// </summary>
        public Rect GetCellRect(TableNode node, string columnId)
        {
            var row = ItemContainerGenerator.ContainerFromItem(node) as DataGridRow;
            var cell = GetCell(row, columnId);
            // Without a generated row or a known column the result is Rect.Empty.
            return cell != null ? GetElementRect(cell, row) : Rect.Empty;
        }

        public Rect GetCellTextRect(TableNode node, string columnId)
        {
            var presenter = GetCellPresenter(node, columnId);
            return presenter != null ? presenter.GetTextBlockRect() : Rect.Empty;
        }

        public List<Rect> GetCellIconRects(TableNode node, string columnId)
        {
            var presenter = GetCellPresenter(node, columnId);
            // With no presenter the result is an empty list, not null.
            return presenter != null ? presenter.GetIconBlockRects() : new List<Rect>();
        }

        public DataGridCellsPresenter GetDataGridCellsPresenter(DataGridRow row)
        {
            if (row == null)
                return null;
            // The row's template is applied first, so its cells presenter exists in the visual
            // tree before the search.
            row.ApplyTemplate();
            return FindVisualChild<DataGridCellsPresenter>(row);
        }

        private DataGridCell GetCell(DataGridRow row, string columnId)
        {
            var column = FindColumn(columnId);
            if (row == null || column == null)
                return null;
            // GetCellContent returns the element inside the cell, whose parent is the
            // DataGridCell; it gives null for a row that has not built that cell.
            return column.GetCellContent(row)?.Parent as DataGridCell;
        }

        private CellContentPresenter GetCellPresenter(TableNode node, string columnId)
        {
            var cell = GetCell(ItemContainerGenerator.ContainerFromItem(node) as DataGridRow, columnId);
            return cell != null ? FindVisualChild<CellContentPresenter>(cell) : null;
        }

        private static Rect GetElementRect(FrameworkElement element, Visual ancestor)
        {
            // The element's own bounds are mapped into the ancestor's coordinates;
            // TransformToAncestor throws if the element is not its descendant.
            return element.TransformToAncestor(ancestor).TransformBounds(new Rect(element.RenderSize));
        }

        /// <summary>
        /// The first visual descendant of type T, breadth first.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // The parent itself is never returned, and a match at a shallower depth wins over a
            // deeper one.
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                        return found;
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
