using nokia.test.applicationtestlib.Playback;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Reflection;
using Nokia.MobileDevices.Ymtf.Playback;

namespace Nokia.MobileDevices.Ymtf.Recorder
{
    /// <summary>
    /// Decides how a touched element will be found again on playback: by its path of names, or by
    /// coordinates when no usable name path exists.
    /// </summary>
    class TargetByCalculator
    {
        /// <summary>
        /// Returns the nearest named element and sets targetBy to NameAndCoord, or to Coordinates
        /// when the touch must be replayed by position.
        /// </summary>
        public static TypeName FindUIElementToUse(UIElement originalSource,
            out string namePath,
            out TargetBy targetBy,
            out int? popupIndex)
        {
            if (originalSource == null)
            {
                throw new InvalidOperationException("Original source is of the invalid type");
            }
            // Walks from the touched element up to the visual root, so popupIndex is set here even
            // when namePath turns out empty.
            IEnumerable<TypeName> hierarchy = GetElementParentHierarchy(originalSource, out popupIndex);
            namePath = string.Join(",", GetNamePath(hierarchy));

            var takenByCoordinate = false;
            UIElement element = null;
            // we need namePath so that we can search the right element on playback
            if (!string.IsNullOrEmpty(namePath))
            {
                // in this step, we check if we can find the right element
                // useful in situation when there is control with name, but the user is not clicking on it
                // in such situation, the selection by name will fail, and the test case will not work
                element = FindElementsByNamePath.FindElementByNamePath(namePath, popupIndex, false, out takenByCoordinate);
            }
            else
            {
                // needed to target top UIElements
                element = originalSource;
                // With no named ancestor there is nothing to search by name, so the touched
                // element itself is replayed by position.
                targetBy = TargetBy.Coordinates;
                return new TypeName(element);
            }


            // A name path that resolves to nothing and gives no coordinate fallback could not be
            // replayed, so recording stops here.
            if(!takenByCoordinate && element == null )
            {
                throw new InvalidOperationException(string.Format("Element name {0} was recorded but not found", namePath));
            }
            // switch to targeting by coordinate
            if (takenByCoordinate)
            {
                targetBy = TargetBy.Coordinates;
            }
            else
            {
                targetBy = TargetBy.NameAndCoord;
            }

            // The hierarchy runs from the touched element upward, so the first entry is the
            // nearest named ancestor.
            return hierarchy.FirstOrDefault();
        }

        /// <summary>
        /// Collects only elements with a non-blank Name property, nearest first, and ends at the
        /// visual root.
        /// </summary>
        public static IEnumerable<TypeName> GetElementParentHierarchy(UIElement element, out int? popupIndex)
        {
            List<TypeName> result = new List<TypeName>();
            popupIndex = null;
            UIElement uielement = element;
            //iterate recursively through parents
            while (true)
            {
                // Looked up by reflection because Name is not declared on UIElement itself.
                PropertyInfo prop = uielement.GetType().GetProperty("Name");
                if (prop != null)
                {
                    // add only UI elements that has name as its problematic to find them using TargetBy.Path
                    object value = prop.GetValue(uielement);
                    // control is UIElement with a Name, we can add it to name path
                    if (value is string && !string.IsNullOrWhiteSpace((string)value))
                    {
                        result.Add(new TypeName(uielement, prop));
                    }
                }
                UIElement nextParent = VisualTreeHelper.GetParent(uielement) as UIElement;

                if (nextParent == null)
                {
                    // Only the topmost element can be the child of an open popup, so the popup
                    // index is taken from the root alone.
                    popupIndex = GetPopupIndex(uielement);
                    break;
                }
                else
                {
                    uielement = nextParent;
                }

            }

            return result;
        }

        /// <summary>
        /// The index is the position in the current GetOpenPopups order; it is null when the root
        /// is not a popup child, for example the main page.
        /// </summary>
        private static int? GetPopupIndex(UIElement parentObject)
        {
            List<Popup> popups = VisualTreeHelper.GetOpenPopups().ToList();
            for (int i = 0; i < popups.Count; i++)
            {
                var popup = popups[i];
                if (popup.Child == parentObject)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Reverses the hierarchy so the path reads from root to leaf, e.g. nearest-first [Button1,
        /// Panel, Page] becomes "Page,Panel,Button1" once joined.
        /// </summary>
        public static string[] GetNamePath(IEnumerable<TypeName> hierarchy)
        {
            List<TypeName> parentList = new List<TypeName>(hierarchy);
            parentList.Reverse();

            return parentList.Where(item => !string.IsNullOrWhiteSpace(item.ElementName)).Select(item => item.ElementName).ToArray();
        }
        }

}
