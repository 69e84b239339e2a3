using System;
using System.Linq;

namespace com.tortatra.sync.client.engine.pim.api
{
    /**
     * PIM filter for getIds methods.
     *
     */
    public interface IPIMFilterRecord
    {
        /// <summary>
        /// The filter is exposed as a string.
        /// </summary>
        String FilterRecord { get; }

        /**
         * Used to filter PIM items in the list. When this method return true for an item the item will not be visible<br>
         * from the list.
         *
         * @param a_item Object to check.
         * @return true if the item should be excluded, false else.
         */
        Boolean isItemExcluded(PIMItem a_item);
    }
}
