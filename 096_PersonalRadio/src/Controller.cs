using System;
using System.ComponentModel;

namespace PersonalRadio
{
    /// <summary>
    /// Relays changes in property local/service API data to view via databinding properties
    /// Should be sub-classed to map service API data to app data and init the PersonalAPI instance
    /// </summary>
    public abstract class Controller : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected Platform.WebAPIResultDelegate ResultEventHandler;

        /// <summary>
        /// Platform PersonalAPI
        /// </summary>
        internal PersonalRadio.PersonalAPI.PRBase personalradio;

        /// <summary>
        /// Handler for Model data updates
        /// </summary>
        protected abstract void ResultEvent(Platform.WEBAPI_RESULT result);

        /// <summary>
        /// PersonalAPI initialization and data update trigger
        /// </summary>
        protected abstract void Init(string mspotid);
      

        /// <summary>
        /// Initializes the PersonalAPI and subscribes to its result events
        /// </summary>
        public Controller(string mspotid)
        {
            // Runs before the subclass constructor body, so Init may rely only on its argument and
            // field initializers. It must assign personalradio, which the following lines use.
            this.Init(mspotid);
            this.ResultEventHandler = new Platform.WebAPIResultDelegate(ResultEvent);
            // Subscribing only after Init keeps this from throwing NullReferenceException on an
            // unset personalradio.
            this.personalradio.WebAPIResultEvent += this.ResultEventHandler;
        }

        /// <summary>
        /// Additional Result Event handling by View
        /// </summary>
        public void AddWebResultEventHandle(Platform.WebAPIResultDelegate webdelegate)
        {
            // Added handlers run alongside ResultEvent on the same event; nothing here removes
            // them.
            this.personalradio.WebAPIResultEvent += webdelegate;
        }

        /// <summary>
        /// Implementation of INotifyPropertyChanged interface
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            // PropertyChanged stays null until a view subscribes.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


    }
}
