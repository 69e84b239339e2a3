/*
 * Attribute, allowed on any target, that holds one changelist string; the parameterless
 * constructor passes an empty string.
 */
using System;

namespace winphone_csi_lib
{
    [AttributeUsage (AttributeTargets.All)]
	public class ChangelistAttribute : Attribute
    {
        private string changelist;

		public ChangelistAttribute ()
			: this (string.Empty)
        {}

        public string ChangeList
        {
            get { return changelist; }
        }

		public ChangelistAttribute (string txt)
        {
			// Null or empty text becomes "000000".
			if (string.IsNullOrEmpty (txt)) 
            {
				txt = "000000";
			}
			changelist = txt;
        }
	}
}
