using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace QuareLin
{
    public static class ListViewExtentions
    {
        /// <summary>
        /// Obtiene el objeto o item en el área indicada
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listView"></param>
        /// <param name="areaOfInterest"></param>
        /// <returns></returns>
        public static List<T> GetItemAt<T>(this ListView listView, Rect areaOfInterest, ref bool isHeaderRef)
        {
            var items = new List<T>();
            bool isHeader = false;
            var param = new GeometryHitTestParameters(new RectangleGeometry(areaOfInterest));

            //This test is designed to return all the visuals that intersect the area of interest
            var callback = new HitTestResultCallback(result => HitTestResultBehavior.Continue);

            //This test filter is to select only ListBoxItems
            var filterCallback = new HitTestFilterCallback(target =>
            {
                // Filtering happens in the filter callback, and all descendants are still visited.
                if (target is ListBoxItem)
                {
                    items.Add((T)((ListBoxItem)target).Content);
                }

                if( target is GridViewColumnHeader)
                {
                    isHeader = true;
                }
                
                return HitTestFilterBehavior.Continue;
            });

            VisualTreeHelper.HitTest(listView, filterCallback, callback, param);

            isHeaderRef = isHeader;

            return items;
        }

    }
}
