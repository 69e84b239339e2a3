/*
 * Builds bindable rows for a children list. Each ChildrenListModel raises a change notification
 * when a display field is set. ChildrenListViewModel fills an observable collection from
 * ItemViewModel entries, and one constructor also pairs each entry with the time and address
 * strings at the same index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using DALVERO;

namespace DALVERO
{
  public  class ChildrenListModel : INotifyPropertyChanged
    {

      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Raises the event only when something is subscribed; every setter calls it, even when the
      /// new value equals the old one.
      /// </summary>
      private void NotifyPropertyChanged(String propertyName)
      {
          if (null != PropertyChanged)
          {
              PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
          }
      }
    
      public long Id { get; set; }

      private string _name;
      public string Name {get{ return _name;} set{_name = value;
      NotifyPropertyChanged("Name");}}

      private BitmapImage _bmp;
      public BitmapImage Bmp { get { return _bmp; } set { _bmp = value ; NotifyPropertyChanged("Bmp"); } }

      private LLColorBrush _llColor;

      public LLColorBrush LLColor { get { return _llColor; } set { _llColor = value; NotifyPropertyChanged("LLColor"); } }

      private String _timeTxt;
      public  String TimeTxt{ get { return _timeTxt; } set { _timeTxt = value; NotifyPropertyChanged("TimeTxt"); } }

      private String _addressTxt;

      public String AddressTxt { get { return _addressTxt; } set { _addressTxt = value; NotifyPropertyChanged("AddressTxt"); } }

    }

    public class ChildrenListViewModel 
    {

      /// <summary>
      /// Copies id, name, image and color from each item; TimeTxt and AddressTxt stay null.
      /// </summary>
      public ChildrenListViewModel(List<ItemViewModel> list)
      { 
        this.Items=new ObservableCollection<ChildrenListModel> ();

        foreach (ItemViewModel item in list)
        {
          ChildrenListModel model = new ChildrenListModel ();
          model.Id = item.Id;
          model.Name = item.Name;
          model.Bmp = item.Bmp;
          model.LLColor = item.LLColor;
          this.Items.Add (model);
			}

      }

      /// <summary>
      /// time and address are read at the same index as list, so each must hold at least list.Count
      /// entries; the time text is trimmed and the address is kept as is.
      /// </summary>
      public ChildrenListViewModel(List<ItemViewModel> list, List<String> time, List<String> address) { 

        this.Items = new ObservableCollection<ChildrenListModel>();
        for (int i = 0; i < list.Count; i++)
        {
            ItemViewModel item = list[i];
              ChildrenListModel model = new ChildrenListModel ();
              model.Id = item.Id;
              model.Name = item.Name;
              model.Bmp = item.Bmp;
              model.LLColor = item.LLColor;
              model.TimeTxt = time[i].Trim();
              model.AddressTxt = address[i];
              this.Items.Add(model);
        }
      }

		/// <summary>
		/// Only the constructors assign this; rows added to the collection afterwards still notify
		/// bound views.
		/// </summary>
		public ObservableCollection<ChildrenListModel> Items { get; private set; }
	} 

}
