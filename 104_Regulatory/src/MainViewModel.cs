using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Phone.Info;

namespace Regulatory
{
    /// <summary>
    /// The regulatory facts that MainPage shows, read from the phone's registry (key
    /// Software\OEM\Regulatory): the boot agents and identifiers lists (";"-separated), the country
    /// of origin, the DPP image's path and the SAR values. A value that is missing leaves its part
    /// of the page hidden.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        private const string RegulatoryKey = "Software\\OEM\\Regulatory";

        public MainViewModel()
        {
            OBAList = new ObservableCollection<string>();
            IdList = new ObservableCollection<string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<string> OBAList { get; private set; }
        public ObservableCollection<string> IdList { get; private set; }
        public string ReleaseInfo { get { return DeviceStatus.DeviceFirmwareVersion; } }
        public string CountryOfOrigin { get; private set; }
        public string DPPImagePath { get; private set; }
        public bool DPPImage_Available { get; private set; }
        public string MaxSARICNIRP { get; private set; }
        public string MaxSARIndia { get; private set; }
        public bool SAR_Available { get; private set; }

        public void LoadOBAList()
        {
            LoadList("OBAList", OBAList);
        }

        public void LoadIdList()
        {
            LoadList("IdList", IdList);
        }

        public void LoadCountryOfOriginInfo()
        {
            CountryOfOrigin = ReadString("CountryOfOrigin");
            Changed("CountryOfOrigin");
        }

        public void LoadDPPImage()
        {
            DPPImagePath = ReadString("DPPImage");
            DPPImage_Available = DPPImagePath != null && File.Exists(DPPImagePath);
            Changed("DPPImagePath");
            Changed("DPPImage_Available");
        }

        public void LoadSARInfo()
        {
            MaxSARICNIRP = ReadString("MaxSARICNIRP");
            MaxSARIndia = ReadString("MaxSARIndia");
            SAR_Available = MaxSARICNIRP != null || MaxSARIndia != null;
            Changed("MaxSARICNIRP");
            Changed("MaxSARIndia");
            Changed("SAR_Available");
        }

        private void LoadList(string valueName, ObservableCollection<string> list)
        {
            list.Clear();
            string value = ReadString(valueName);
            if (value == null)
                return;
            foreach (string item in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()))
            {
                list.Add(item);
            }
        }

        private static string ReadString(string valueName)
        {
            NrsRuntime.CNrsRuntime runtime = new NrsRuntime.CNrsRuntime();
            if (!runtime.FindRegStringValue(RegulatoryKey, valueName))
                return null;
            string value = runtime.GetRegStringValue(RegulatoryKey, valueName);
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        private void Changed(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
