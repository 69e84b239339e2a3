/*
 * Models one row of detail data: a StorageItem type, a title, a byte size with its text, bar
 * widths, an optional note and an optional action button. Each notifying setter stores its value
 * and raises PropertyChanged for its own name through a private delegate. Setters whose value
 * feeds another bound property raise that name too: Text raises TextVisibility, ButtonContent and
 * ButtonTarget raise ButtonVisibility, and SizeBytes raises SizeText. Margin, ButtonWidth,
 * DetailsBarBrush and NormalFontSize raise nothing, so bindings see them as first read.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace eMMCCleaner
{
    public class DetailsItem : INotifyPropertyChanged
    {
        private StorageItem _type;
        private string _title;
        private ulong _sizeBytes;
        private string _sizeText;
        private double _barWidth;
        private double _barTotalWidth;
        private string _text;
        private string _buttonContent;
        private ButtonTarget _buttonTarget;
        private bool _buttonEnabled;
        /// <summary>
        /// Plain auto-properties with no change notification, so they need to be set before the row
        /// is bound.
        /// </summary>
        public Thickness Margin { get; set; }
        public double ButtonWidth { get; set; }

        public SolidColorBrush DetailsBarBrush { get; set; }


        public StorageItem Type
        {
            get { return _type; }
            set
            {
                _type = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("Type"));
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title"));
            }
        }
        public ulong SizeBytes
        {
            get { return _sizeBytes; }
            set
            {
                _sizeBytes = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("SizeBytes"));
                // SizeText is raised here as well so anything bound to it re-reads after the byte
                // count changes; the stored text itself is only changed through the SizeText
                // setter.
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("SizeText"));
            }
        }
        public string SizeText
        {
            get { return _sizeText; }
            set
            {
                _sizeText = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("SizeText"));
            }
        }
        public double BarWidth
        {
            get { return _barWidth; }
            set
            {
                _barWidth = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("BarWidth"));
            }
        }
        public double BarTotalWidth
        {
            get { return _barTotalWidth; }
            set
            {
                _barTotalWidth = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("BarTotalWidth"));
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
                // TextVisibility has no setter and is computed from Text, so it must be raised
                // here or the note's visibility would not follow a change of Text.
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("TextVisibility"));
            }
        }
        public string ButtonContent
        {
            get { return _buttonContent; }
            set
            {
                _buttonContent = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ButtonContent"));
                // ButtonVisibility depends on both ButtonContent and ButtonTarget, so each of
                // their setters raises it.
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ButtonVisibility"));
            }
        }
        public ButtonTarget ButtonTarget
        {
            get { return _buttonTarget; }
            set
            {
                _buttonTarget = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ButtonTarget"));
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ButtonVisibility"));
            }
        }
        public bool ButtonEnabled
        {
            get
            {
                return _buttonEnabled;
            }
            set
            {
                _buttonEnabled = value;
                // ButtonEnabled plays no part in ButtonVisibility, so a disabled button with
                // content and a target still shows.
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ButtonEnabled"));
            }
        }

        /// <summary>
        /// Same pattern as the other properties: the field is null with no subscribers, so raises
        /// go through ?.Invoke.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public Visibility TextVisibility
        {
            get
            {
                // Null, empty and whitespace-only text all count as no note, so a Text of " "
                // gives Collapsed.
                return string.IsNullOrWhiteSpace(Text) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility ButtonVisibility
        {
            get
            {
                // Both conditions must hold for the button to show: content "Clean" with target
                // NONE stays Collapsed, and any target other than NONE with null or blank content
                // is also Collapsed.
                return !string.IsNullOrWhiteSpace(ButtonContent) && ButtonTarget != ButtonTarget.NONE ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        
        public double NormalFontSize { get { return Utils.NormalFontSize; } }
    }
}
