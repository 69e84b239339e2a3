/*
 * Wraps a non-null FtdItem and passes through its id, name and value. When the item raises
 * ValueChanged with an FtdItem, UpdateFtdItem swaps in that instance and raises change notices
 * only for Name or Value if they differ.
 */
using System;

namespace Nokia.FTD.ViewModels
{
	public class ItemViewItem : ModelBase
	{
		public int Id { get { return ftdItem.Id; } }
		public string Name { get { return ftdItem.Name; } }
		public string Value { get { return ftdItem.Value; } }
		public FtdItem Data { get { return ftdItem; } }

		FtdItem ftdItem;

		public ItemViewItem(FtdItem ftdItem)
		{
			if(ftdItem == null)
			{
				throw new ArgumentNullException("The ftdItem cannot be null");
			}
			this.ftdItem = ftdItem;
			this.ftdItem.ValueChanged += ftdItem_ValueChanged;
		}

		void ftdItem_ValueChanged(object value)
		{
			if(value is FtdItem)
			{
				UpdateFtdItem((FtdItem)value);
			}
		}

		public void UpdateFtdItem(FtdItem ftdItem)
		{
			// The replacement must equal the current item by FtdItem.Equals, else it throws
			// instead of swapping.
			if(!this.ftdItem.Equals(ftdItem))
			{
				throw new ArgumentException("Invalid ftdItem to update: " + ftdItem);
			}
			// The same instance has nothing to compare, so no notices are raised.
			if( (object)this.ftdItem == (object)ftdItem)
			{
				return;
			}

			var oldItem = this.ftdItem;
			this.ftdItem = ftdItem;
			if(oldItem.Name != this.Name)
			{
				NotifyPropertyChanged("Name");
			}
			if(oldItem.Value != this.Value)
			{
				NotifyPropertyChanged("Value");
			}
		}
	}
}
