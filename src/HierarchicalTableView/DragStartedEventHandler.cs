/*
 * Callback signature returning the COM IDataObject for a drag, given its drag-source event data.
 */
using System.Runtime.InteropServices.ComTypes;

namespace ElneTo.HierarchicalTableView
{    
    public delegate IDataObject DragStartedEventHandler(DragSourceEventArgs args);
}
