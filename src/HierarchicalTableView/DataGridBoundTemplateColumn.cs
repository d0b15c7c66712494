/*
 * A WPF template column whose header holds a DataGridHeaderContent with text and an optional icon.
 * The Text and Icon properties read from that header object. They write by copying it, changing
 * one field and assigning the copy back as a new Header. Nothing mutates the header in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ElneTo.HierarchicalTableView
{    
    // Helper column with an icon and text
    public class DataGridBoundTemplateColumn : DataGridTemplateColumn
    {
        public class DataGridHeaderContent
        {
            public DataGridHeaderContent()
            {
                Text = null;
                Icon = null;
            }

            public DataGridHeaderContent(DataGridHeaderContent rhv)
            {
                Text = rhv.Text;
                Icon = rhv.Icon;
            }

            public string Text { get; set; }
            public BitmapSource Icon { get; set; }

            /// <summary>
            /// Reports a fixed 16 when an icon is set and 0 when Icon is null; the bitmap's own
            /// pixel size is not consulted.
            /// </summary>
            public int IconSize
            {
                get
                {
                    if (Icon == null)
                        return 0;
                    return 16;
                }
            }
        }

        /// <summary>
        /// Seeds Header so Text and Icon have an object to read and copy; if Header is later set to
        /// anything else, the as-cast yields null and those accessors throw.
        /// </summary>
        public DataGridBoundTemplateColumn()
        {
            Header = new DataGridHeaderContent();
        }

        public string Identifier { get; set; }
        public bool IsHierarchical { get; set; }

        public TextAlignment Alignment { get; set; }

        public string Text
        {
            get { return (Header as DataGridHeaderContent).Text; }
            set
            {
                // A new object is assigned because the header class raises no change events, so
                // editing the existing instance would go unnoticed, while assigning Header is
                // observable.
                DataGridHeaderContent nh = new DataGridHeaderContent(Header as DataGridHeaderContent);
                nh.Text = value;
                Header = nh;
            }
        }

        public BitmapSource Icon
        {
            get { return (Header as DataGridHeaderContent).Icon; }
            set
            {
                DataGridHeaderContent nh = new DataGridHeaderContent(Header as DataGridHeaderContent);
                nh.Icon = value;
                Header = nh;
            }
        }
    }
}
