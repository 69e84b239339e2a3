/*
 * Holds a band priority list stored on a LorsaRexItem as comma-separated band names.
 * UpdateViewModel splits that Value into BandList and into a newline-joined UpdatedBandList for
 * display. AddToChangePriority appends one band to both UpdatedBandList and the item's Value, and
 * ClearPriority empties both. BandList changes only when UpdateViewModel runs again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LorsaRex.Runtime;

namespace LorsaRex.ViewModels
{
    public class BandPriorityViewModel: INotifyPropertyChanged
    {
        private const char TOKEN_SEPARATOR = ',';

        private LorsaRexItem gFtdItem;

        /// <summary>
        /// Stays null until UpdateViewModel finds a non-null Value.
        /// </summary>
        public List<string> gBands;
        public List<string> BandList
        {
            get
            {
                return gBands;
            }
        }

       private string gUpdatedBands;        
        public string UpdatedBandList
        {
            get
            {
                return gUpdatedBands;
            }
        }


        public BandPriorityViewModel(LorsaRexItem ftdItem)
        {
            gFtdItem = ftdItem;
            UpdateViewModel();
        }

        public void UpdateViewModel()
        {
            string valueOfFtdItem = gFtdItem.Value;

            if (valueOfFtdItem != null)
            {
                string[] lines = valueOfFtdItem.Split(new char[] { TOKEN_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

                if (lines != null)
                {
                    gBands = new List<string>();
                    gUpdatedBands = "";
                    foreach (string line in lines)
                    {
                        // E.g. Value "B3,,B7" gives BandList [B3, B7] and UpdatedBandList
                        // "B3\nB7".
                        if (line != null && !line.Equals(""))
                        {
                            gBands.Add(line);
                            if (!gUpdatedBands.Equals(""))
                                gUpdatedBands = gUpdatedBands + "\n" + line;
                            else
                                gUpdatedBands = line;
                        }
                    }                    
                }
            }
            // Raised even when Value was null and nothing was reloaded.
            NotifyPropertyChanged("BandList");
            NotifyPropertyChanged("UpdatedBandList");
        }

        public void AddToChangePriority(string band)
        {
            string sBand = band;
            if (!string.IsNullOrEmpty(gUpdatedBands))
                sBand = "\n" + sBand;
            gUpdatedBands = gUpdatedBands + sBand;
            // The item keeps commas while gUpdatedBands uses newlines: adding "B20" to Value "B3"
            // gives Value "B3,B20" and UpdatedBandList "B3\nB20".
            gFtdItem.Value = string.IsNullOrEmpty(gFtdItem.Value) ? band : gFtdItem.Value + TOKEN_SEPARATOR + band;
            NotifyPropertyChanged("UpdatedBandList");
        }

        public void ClearPriority()
        {
            gUpdatedBands = "";
            // Writes the now-empty gUpdatedBands, so the item's Value becomes "".
            UpdateFtdItemValue();
            NotifyPropertyChanged("UpdatedBandList");
        }

        private void UpdateFtdItemValue()
        {
            string updatedFtdItem = gUpdatedBands;
            gFtdItem.Value = updatedFtdItem;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
