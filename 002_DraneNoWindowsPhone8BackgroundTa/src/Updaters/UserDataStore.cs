/*
 * Carries a user model and a list of selected category ids together as one data contract, so both
 * serialize and deserialize as a unit.
 */
namespace DraneNo.WindowsPhone8.BackgroundTask.Updaters
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using DraneNo.WindowsPhone8.Model.Models;

    [DataContract]
    public class UserDataStore
    {
        private UserV3 userModel;

        [DataMember]
        public UserV3 UserModel
        {
            get
            {
                return this.userModel;
            }

            set
            {
                // The field is replaced only when the incoming value differs under UserV3's !=
                // comparison.
                if (value != this.userModel)
                {
                    this.userModel = value;
                }
            }
        }

        /// <summary>
        /// Nothing initializes this list, so it stays null until assigned or deserialized.
        /// </summary>
        [DataMember]
        public List<int> SelectedCategories { get; set; }

        // Declare the PropertyChanged event.     
        public event PropertyChangedEventHandler PropertyChanged;         
    }
}
