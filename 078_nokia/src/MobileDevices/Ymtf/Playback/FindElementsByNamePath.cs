using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Nokia.MobileDevices.Ymtf.Playback
{
    /// <summary>
    /// Finds an element again by its path of names, root to leaf and comma-separated as the recorder
    /// writes it, under the app's root visual or under the open popup of the given index.
    /// </summary>
    public static class FindElementsByNamePath
    {
        /// <summary>
        /// Each name is looked for at or below the elements that the name before it found. A path that
        /// ends at more than one element (the same names in each row of a list) cannot tell the element:
        /// takenByCoordinate is set and the first is returned. A path that ends at none gives null, or
        /// with throwIfNotFound an exception.
        /// </summary>
        public static UIElement FindElementByNamePath(string namePath, int? popupIndex, bool throwIfNotFound, out bool takenByCoordinate)
        {
            UIElement root = popupIndex.HasValue
                ? VisualTreeHelper.GetOpenPopups().ElementAt(popupIndex.Value).Child
                : Application.Current.RootVisual;
            List<UIElement> found = new List<UIElement> { root };
            foreach (string name in namePath.Split(','))
            {
                found = found.SelectMany(SelfAndDescendants).Distinct()
                    .Where(element => element is FrameworkElement && ((FrameworkElement)element).Name == name).ToList();
            }

            takenByCoordinate = found.Count > 1;
            if (found.Count == 0 && throwIfNotFound)
            {
                throw new InvalidOperationException(string.Format("No element at {0}", namePath));
            }
            return found.FirstOrDefault();
        }

        private static IEnumerable<UIElement> SelfAndDescendants(UIElement element)
        {
            yield return element;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foreach (UIElement descendant in SelfAndDescendants((UIElement)VisualTreeHelper.GetChild(element, i)))
                {
                    yield return descendant;
                }
            }
        }
    }
}
