/*
 * Holds one SharedDataContext built from the caller's connection string; DBCONNECTIONSTRING gives
 * a value naming SharedData.sdf in isolated storage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using com.tortatra.phonebackupprefdatabase.model;


namespace com.tortatra.phonebackupprefdatabase.ViewModel
{
    public class SharedDataViewModel
    {
        public const string DBCONNECTIONSTRING = "Data Source=isostore:/SharedData.sdf";

        private SharedDataContext _sDContext;

        public SharedDataContext SDContext
        {
            get
            {
                return _sDContext;
            }
            set
            {
                _sDContext = value;
            }
        }

        /// <summary>
        /// The context is created here, so SDContext is non-null after construction until its
        /// setter replaces it.
        /// </summary>
        public SharedDataViewModel(string a_dBConnectionString)
        {
            _sDContext = new SharedDataContext(a_dBConnectionString);
        }

        public void SaveChangesToDB()
        {
        }
    }
}
