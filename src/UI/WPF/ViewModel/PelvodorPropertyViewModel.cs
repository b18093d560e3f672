using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.Localization;
using Pelvodor.UI.WPF.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
namespace Pelvodor.UI.WPF.ViewModel
{
    /// <summary>
    /// Wraps one PelvodorProperty for editing; the wrapped object is the storage for Autonumber,
    /// ValuePattern and Class, so edits here change it directly.
    /// </summary>
    public class PelvodorPropertyViewModel : ViewModelBase
    {

        private PelvodorProperty _pelvodorProperty;

        public PelvodorPropertyViewModel(PelvodorProperty pelvodorProperty, ICommand showICSPropertiesCommand)
        {
            _pelvodorProperty = pelvodorProperty;
            ShowICSPropertiesCommand = showICSPropertiesCommand;
        }
       

        public ICommand ShowICSPropertiesCommand { get; }
        private ObservableCollection<string> _availablePropertyNames = new ObservableCollection<string>();

        public ObservableCollection<string> AvailablePropertyNames
        {
            get { return _availablePropertyNames; }

            set { SetProperty(ref _availablePropertyNames, value); }
        }
        private string _selectedPropertyName;
        /// <summary>
        /// The name of the currently selected property
        /// </summary>
        public string SelectedPropertyName
        {
            get { return _selectedPropertyName; }
            set
            {
                SetProperty(ref _selectedPropertyName, value);
                // PreviewText has no backing field, so each input it reads must raise its change
                // by hand or the preview goes stale.
                OnPropertyChanged("PreviewText");
            }
        }
        /// <summary>
        /// The "autonumber" used in ValuePattern
        /// </summary>
        public int Autonumber
        {
            get
            {
                return _pelvodorProperty.Autonumber;
            }
            set
            {
                _pelvodorProperty.Autonumber = value;
                OnPropertyChanged("Autonumber");
                OnPropertyChanged("PreviewText");
            }
        }
        /// <summary>
        /// Characters and Pelvodor Variables for formatting value
        /// </summary>
        public string ValuePattern
        {
            get
            {
                return _pelvodorProperty.ValuePattern;
            }
            set
            {
                _pelvodorProperty.ValuePattern = value;
                OnPropertyChanged("ValuePattern");
                OnPropertyChanged("PreviewText");
            }
        }
        /// <summary>
        /// Reference to Class in Pelvodor ICS in order to isolate the correct properties from all the available properties
        /// </summary>
        public Class Class
        {
            get
            {
                return _pelvodorProperty.Class;
            }
            set
            {
                _pelvodorProperty.Class = value;
                OnPropertyChanged("Class");
                OnPropertyChanged("PreviewText");
            }
        }
        /// <summary>
        /// Reads Selected Property Name, then reads PelvodorProperty.Preview 
        /// Value is calculated every time, but we don't intend to change it here, so we don't need a SetProperty
        /// </summary>
        public string PreviewText
        {
            get
            {
                // The getter catches any exception from building the preview and shows its message
                // as the preview text, so a bad pattern never throws into the binding.
                try
                {

                    // A null or empty selection gives an empty name, so the text starts with " : "
                    // followed by the preview.
                    string propertyName = string.IsNullOrEmpty(SelectedPropertyName) ? "" : SelectedPropertyName;
                    return propertyName + " : " + _pelvodorProperty.Preview;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        public string Value { get =>  _pelvodorProperty.Value; }

        private string _valuePatternTooltip = null;
        
        
        public string ValuePatternTooltip {
            get 
            {
                // Built once on first read and then cached; a later set replaces the cached text
                // and stops the resource lines from being used.
                if(_valuePatternTooltip == null)
                {
                    // One line per resource string, each ending in a line break, so the tooltip
                    // lists the four descriptions in this order.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(Resources.labelDescriptionValue);
                    sb.AppendLine(Resources.labelDescriptionTitle);
                    sb.AppendLine(Resources.labelDescriptionAutoNumber);
                    sb.AppendLine(Resources.labelDescriptionCurrentDateTime);

                    _valuePatternTooltip = sb.ToString();
                }

                return _valuePatternTooltip;
            }
            set { SetProperty(ref _valuePatternTooltip, value); }
                }
    }
}
