/*
 * Wraps one LorsaRexGroup for binding, passing its name and id through as read-only properties and
 * exposing the wrapped object itself as Data.
 */
using System;
using LorsaRex.Runtime;

namespace LorsaRex.ViewModels
{
    // A ViewModel wrapper for the Group data items.
    //
    public class GroupViewItem : ModelBase
    {
        private LorsaRexGroup ftdGroup;

        public String Name
        {
            get
            {
                return ftdGroup.Name;
            }
        }

        public Int32 Id
        {
            get
            {
                return ftdGroup.Id;
            }
        }


        public LorsaRexGroup Data
        {
            get
            {
                return ftdGroup;
            }
        }

        /// <summary>
        /// Rejects null so that the pass-through getters can read the group without checks; the
        /// wrapped group is only assigned here.
        /// </summary>
        public GroupViewItem(LorsaRexGroup ftdGroup)
        {
            if (ftdGroup == null)
            {
                throw new ArgumentNullException("LorsaRex : The Group cannot be null");
            }
            this.ftdGroup = ftdGroup;
        }
    }
}
