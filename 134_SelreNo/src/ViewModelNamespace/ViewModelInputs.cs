/*
 * Builds the two inputs of the search screen: a "What:" term that starts empty and a "Near:"
 * location restored from application settings. It writes the location back on request. The label
 * text doubles as the settings key, and settings access is serialized on App.m_appSettingsLock.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using SelreNo.Model;

namespace SelreNo.ViewModelNamespace
{
    public class ViewModelInputs
    {
        private const string m_strLabelWhat = "What:";
        private const string m_strLabelNear = "Near:";
        public SelreNo.Model.ZalbeLio inputSearchTerm;
        public SelreNo.Model.ZalbeLio inputSearchLocation;

        public ViewModelInputs()
        {
            this.GetZalbeLios();
        }

        private void GetZalbeLios()
        {
            // Inputs that are already built are kept as they are.
            if (inputSearchLocation != null)
                return;

            this.inputSearchTerm = new ZalbeLio() { Name = m_strLabelWhat, UserInput = "" };

            string strInput;
            IsolatedStorageSettings appSettings;
            lock (App.m_appSettingsLock)
            {
                appSettings = IsolatedStorageSettings.ApplicationSettings;
                // With no stored value, the location starts as an empty string.
                if (appSettings.Contains(m_strLabelNear))
                    strInput = (string)appSettings[m_strLabelNear];
                else
                    strInput = "";
            }
            this.inputSearchLocation = new ZalbeLio() { Name = m_strLabelNear, UserInput = strInput };
        }

        public void SaveInputsToStorage()
        {
            lock (App.m_appSettingsLock)
            {
                IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
                // Stores under inputSearchLocation.Name, the same "Near:" key read in
                // GetZalbeLios. The search term is not written.
                if (appSettings.Contains(inputSearchLocation.Name))
                {
                    appSettings[inputSearchLocation.Name] = inputSearchLocation.UserInput;
                }
                else
                {
                    appSettings.Add(inputSearchLocation.Name, inputSearchLocation.UserInput);
                }
                // Save writes the settings to storage; without it the change stays only in memory.
                appSettings.Save();
            }
        }
    }
}
