/*
 * Sorts an ObservableCollection in place by sorting a copied list, then moving each item to its
 * sorted position.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuareLin.Model
{
    public static class ItemSortExtension
    {
        public static void Sort(this ObservableCollection<BELBELIOItem> collection, System.Comparison<BELBELIOItem> comparison)
        {
            var sortableList = new System.Collections.Generic.List<BELBELIOItem>(collection);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                // Move reorders the existing objects with move notifications instead of clearing
                // and refilling the collection.
                collection.Move(collection.IndexOf(sortableList[i]), i);
            }
        }
    }
}
