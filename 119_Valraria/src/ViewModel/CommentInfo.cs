/*
 * Wraps a comment for display with its author portrait, a relative date text and ownership flags,
 * and orders comments newest first. The constructor fills the display fields and converts the date
 * string through DayConverter. CompareTo parses each comment's creation date when it is called, so
 * sorting a list puts the latest comment at the front.
 */
using System;
using System.Globalization;
using System.Text;
using Valraria.Converters;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Model.DataContracts.Comments;
using Valraria.Resources.Localization;

namespace Valraria.ViewModel
{
    public class CommentInfo : IComparable
    {
        public string UserPortrait
        {
            get;
            set;
        }

        /// <summary>
        /// Raw date string passed to the constructor, before DayConverter turns it into DateGap.
        /// </summary>
        private string days = String.Empty;

        public string DateGap
        {
            get;
            set;
        }

        public bool IsOwn
        {
            get;
            set;
        }

        public bool IsChild
        {
            get;
            set;
        }

        public Comment Comment
        {
            get;
            set;
        }

        public DateTime CommentDate
        {
            get
            {
                // Parsed on every read with the invariant culture; a null Comment, or a date that
                // is null or cannot be parsed, throws here.
                return DateTime.Parse(this.Comment.Datecreate, CultureInfo.InvariantCulture);
            }
        }

        public bool IsEditable
        {
            get
            {
                // Editable only for a logged-in user's own top-level comment; IsChild is not set
                // by the constructor, so it stays false unless assigned.
                return Valraria.InfraStructure.Utilities.Settings.UserSettings.Instance.IsLoggedIn && !this.IsChild && this.IsOwn;
            }
        }

        public CommentInfo()
        {
        }

        public CommentInfo(Comment item, String thumbnail, String date, bool own = false)
        {
            this.UserPortrait = thumbnail;
            days = date;            
            this.IsOwn = own;
            this.Comment = item;            

            this.DateGap = DayConverter.Convert(date);
        }       

        public int CompareTo(Object obj)
		{
			// Any instance compares greater than null.
			if(obj == null)
			{
				return 1;
			}

			CommentInfo otherInfo = obj as CommentInfo;
			if (otherInfo != null)
			{
                try
                {
                    // Negated so later dates sort first: if this comment is newer, the raw
                    // comparison is 1 and the result is -1, which puts it ahead in an ascending
                    // sort. A date that fails to parse on either side lands in the catch and
                    // yields 1.
                    return -this.CommentDate.CompareTo(otherInfo.CommentDate);
                }
                catch
                {
                    return 1;
                }
			}
			else {
				throw new ArgumentException("Object is not a CommentInfo");
            }
		}
    }
}
