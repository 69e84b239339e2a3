/*
 * Defines bindable promo entries, each a name plus an icon path, and a collection preloaded with
 * five business categories. Each property setter raises PropertyChanged only when the value
 * actually changes, so bound views refresh without redundant notifications.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace SelreNo
{
    public class BusinessPromoItem : INotifyPropertyChanged
    {
        private string miName;
        public string ItemName
        {
            get
            {
                return miName;
            }
            set
            {
                // Comparing first stops a repeated assignment of the same string from raising a
                // notification.
                if (value != miName)
                {
                    miName = value;
                    NotifyPropertyChanged("ItemName");
                }
            }
        }

        private string miIcon;
        public string Icon
        {
            get
            {
                return miIcon;
            }
            set
            {
                if (value != miIcon)
                {
                    miIcon = value;
                    NotifyPropertyChanged("Icon");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public BusinessPromoItem(string miName, string miIcon)
        {
            this.ItemName = miName;
            // Only the icon gets a folder prefix, so "launcher_pizza.png" is stored as
            // "/Images/Search/launcher_pizza.png"; the name is kept as given.
            this.Icon = "/Images/Search/" + miIcon;
        }

        // Used to notify the page that a data context property changed
        private void NotifyPropertyChanged(string property)
        {
            // With no subscriber the event is null, so raising it is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    public class BusinessPromoList : ObservableCollection<BusinessPromoItem>
    {
        public BusinessPromoList()
        {
            // Items are added in this order and keep that order in the collection.
            this.Add(new BusinessPromoItem("coffee", "launcher_coffee.png"));
            this.Add(new BusinessPromoItem("restaurants", "launcher_restaurants.png"));
            this.Add(new BusinessPromoItem("pizza", "launcher_pizza.png"));
            this.Add(new BusinessPromoItem("movie theaters", "launcher_theaters.png"));
            this.Add(new BusinessPromoItem("bars", "launcher_bars.png"));
        }
    }
}
