/*
 * Tree view that also carries a grid column collection and a column-reorder flag as dependency
 * properties, so styles and bindings can read them.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareLin
{
    public class TreeListView : TreeView
    {
        public static readonly DependencyProperty AllowsColumnReorderProperty = DependencyProperty.Register("AllowsColumnReorder", typeof(bool), typeof(TreeListView), new UIPropertyMetadata(false));
        /// <summary>
        /// Registered with a null default; the constructor gives each instance its own collection,
        /// so instances never share one.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(GridViewColumnCollection), typeof(TreeListView), new UIPropertyMetadata(null));
        
        static TreeListView()
        {
            // Makes WPF look up the default style keyed by TreeListView instead of the one for
            // TreeView.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        public TreeListView()
            : base()
        {
            this.Columns = new GridViewColumnCollection();
        }

        public GridViewColumnCollection Columns
        {
            get { return ((GridViewColumnCollection)(this.GetValue(TreeListView.ColumnsProperty))); }
            set { this.SetValue(TreeListView.ColumnsProperty, value); }
        }
        

        public bool AllowsColumnReorder
        {
            get { return ((bool)(this.GetValue(TreeListView.AllowsColumnReorderProperty))); }
            set { this.SetValue(TreeListView.AllowsColumnReorderProperty, value); }
        }
    }
}
