using System.ComponentModel;

namespace SelreNo.Model
{
    /// <summary>
    /// One labelled input of the search (what / near): Name is its label and settings key, UserInput the
    /// text bound two-way to the InputView's text box.
    /// </summary>
    public class ZalbeLio : INotifyPropertyChanged
    {
        private string m_strUserInput;

        public string Name { get; set; }

        public string UserInput
        {
            get { return m_strUserInput; }
            set
            {
                m_strUserInput = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("UserInput"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
