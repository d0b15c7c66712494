using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace ElneTo
{
    /// <summary>
    /// Interaction logic for TooltipPopup.xaml
    /// </summary>
    public partial class TooltipPopup : UserControl
    {
    }
}
