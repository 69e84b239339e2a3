using System;
using System.Collections;
using System.Collections.Generic;


namespace Valraria.InfraStructure.Utilities
{
    public static class ListBubbleSort
    {

        /// <summary>
        /// Sorts in place, ascending. Every element must implement IComparable, or the cast throws.
        /// </summary>
        public static void BubbleSort(this IList list)
        {
            // After each outer pass, the largest remaining element sits at index j, so the
            // unsorted region shrinks.
            for (int j = list.Count - 1; j >= 0; j--)
            {
                for (int i = 1; i <= j; i++)//... From 1 to the last index in unsorted region
                {
                    if (((IComparable)list[i - 1]).CompareTo(list[i]) > 0)//... if out of order
                    {
                        object temp = list[i - 1];//... exchange the elements
                        // Remove drops the first equal element, not necessarily this index; then
                        // Insert at i places it one slot later, swapping neighbours.
                        list.Remove(temp);
                        list.Insert(i, temp);
                    }
                }
            }
        }
    }
}
