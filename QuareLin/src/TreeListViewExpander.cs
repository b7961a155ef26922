using System.Windows;
using System.Windows.Controls;

namespace QuareLin
{
    // Basically a ToggleButton defining custom Style used for aligning nodes under parent nodes in a bit more orderly fashion
    public class TreeListViewExpander : System.Windows.Controls.Primitives.ToggleButton
    {
        public TreeListViewExpander()
            : base()
        {
        }
    }
}
