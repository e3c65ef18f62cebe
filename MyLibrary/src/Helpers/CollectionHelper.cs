/*
 * Adds each item through Add, so an ObservableCollection raises one change notification per item,
 * in order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MyLibrary.Helpers
{
    public static class CollectionHelper
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
