/*
 * Builds a window with a two-column tree grid fed by small example providers, and a button that
 * shows a popup label under itself. Main creates the model with a bare root node, builds the grid
 * on that model, adds the columns, answers the grid's edit and drag questions, and then gives the
 * model its cell and node providers. NodeProvider creates three children each time it is asked for
 * a node's children and names them by their path from the root. CellProvider fills each node's
 * cells under the identifiers "name" and "value", which are the identifiers the two columns were
 * added with.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElneTo;
using ElneTo.HierarchicalTableView;

namespace ElneTo.Example
{
    /// <summary>
    /// Does the host's part: a window with a tree grid, and a button that shows a balloon.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The virtual root is a plain TableNode rather than an ExampleNode, so its children's
            // names start with no prefix.
            var model = new HierarchicalDataGridDataProviderModel { VirtualRoot = new TableNode() };
            // The grid is built on the model before any column is added.
            var grid = new HierarchicalDataGrid(model) { Height = 300 };
            // This column is the hierarchical one, so it shows the indent and the expand toggle;
            // its width is a fixed 200 pixels.
            grid.AddColumn("name", new InnerHierarchicalDataGrid.ColumnData { HeaderTitle = "Name", IsHierarchical = true, Size = 200 });
            // With IsProportional set, Size 1 is a star weight, so this column takes whatever
            // width the name column leaves.
            grid.AddColumn("value", new InnerHierarchicalDataGrid.ColumnData { HeaderTitle = "Value", IsEditable = true, IsProportional = true, Size = 1 });
            // The grid asks these before an edit or a drag; the example edits and never drags.
            grid.IsTextEditable += (node, column, text) => true;
            grid.TextEditingStartRequested += (node, column, text) => true;
            grid.DragStarting += () => false;
            // The cell keys set by CellProvider must match the column identifiers "name" and
            // "value" used above.
            model.SetCellProvider(new CellProvider());
            model.SetNodeProvider(new NodeProvider());

            var button = new Button { Content = "Show balloon", Margin = new Thickness(8) };
            // The popup and its single label are made once; each click only moves the popup and
            // shows it again.
            var popup = new WPFPopup();
            popup.AddLabel(0, 0, 160, 20, new SimpleText("A balloon from ElneTo", new Font("Segoe UI", 12, false, true, false), 0, 0, 0, 255));
            button.Click += (sender, e) =>
            {
                // The point is the bottom centre of the button, converted to screen coordinates,
                // so the popup opens just below the button.
                var peek = button.PointToScreen(new Point(button.ActualWidth / 2, button.ActualHeight));
                popup.SetPosition(peek.X, peek.Y);
                popup.Show();
            };

            var panel = new StackPanel();
            panel.Children.Add(grid);
            panel.Children.Add(button);
            panel.Children.Add(popup);
            // Run blocks until the window closes; WPF needs the STA thread that the attribute on
            // Main asks for.
            new Application().Run(new Window { Title = "ElneTo example", Width = 480, Height = 400, Content = panel });
        }

        private class ExampleNode : TableNode
        {
            public string Name;
        }

        /// <summary>
        /// Three levels of three nodes each, made when a node first expands.
        /// </summary>
        private class NodeProvider : INodeProvider
        {
            public void GetChildrenForNode(TableNode parent)
            {
                // The root is not an ExampleNode, so the cast gives null and the prefix is empty,
                // and its children are named "1", "2" and "3". A child of node "2" gets the prefix
                // "2." and is named "2.1".
                string prefix = (parent as ExampleNode)?.Name + (parent.IsRoot ? "" : ".");
                for (int i = 1; i <= 3; i++)
                {
                    // Only children of a node whose Level is below 1 are marked as having children
                    // of their own.
                    var child = new ExampleNode { Name = prefix + i, Parent = parent, HasChild = parent.Level < 1 };
                    parent.Children.Add(child);
                }
            }

            /// <summary>
            /// Recurses through every child marked HasChild, so the whole subtree is built in one
            /// call.
            /// </summary>
            public void GetDescendatsForNode(TableNode parent)
            {
                GetChildrenForNode(parent);
                foreach (var child in parent.Children)
                    if (child.HasChild)
                        GetDescendatsForNode(child);
            }

            /// <summary>
            /// Levels 0 and 1 report three children each; deeper levels report none.
            /// </summary>
            public int GetChildrenCount(TableNode parent) => parent.Level < 2 ? 3 : 0;

            public void Reset() { }

            public void ResetNode(TableNode node) { }
        }

        private class CellProvider : ICellProvider
        {
            public void GetCellForNode(TableNode node)
            {
                // The cast expects every node that reaches here to have been made by NodeProvider.
                string name = ((ExampleNode)node).Name;
                node.Cells["name"] = new TableCell(node) { Text = "Node " + name };
                node.Cells["value"] = new TableCell(node) { Text = "Level " + node.Level };
            }

            public void Reset() { }

            public void ResetNode(TableNode node) { }
        }
    }
}
