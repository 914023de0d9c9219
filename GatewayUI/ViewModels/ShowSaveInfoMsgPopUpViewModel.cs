/*
 * Backs a pop-up checkbox that, once ticked, turns off the save information message in the shared
 * GatewayConfig instance.
 */
using GalaSoft.MvvmLight;
using GatewayCommon.Configuration;
using System.ComponentModel;

namespace GatewayUI.ViewModels
{
    public class ShowSaveInfoMsgPopUpViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isDoNotShowSaveInfoMsgChecked;

        public ShowSaveInfoMsgPopUpViewModel()
        {
        }

        public bool IsDoNotShowSaveInfoMsgChecked
        {
            get
            {
                return _isDoNotShowSaveInfoMsgChecked;
            }
            set
            {
                if (_isDoNotShowSaveInfoMsgChecked != value)
                {
                    _isDoNotShowSaveInfoMsgChecked = value;

                    // Only ticking writes to the configuration; unticking again does not turn the
                    // message back on.
                    if (IsDoNotShowSaveInfoMsgChecked)
                    {
                        GatewayConfig.GatewayConfigInstance.ShowSaveInfoMsg = false;               
                    }

                    OnPropertyChanged(nameof(IsDoNotShowSaveInfoMsgChecked));
                }
            }
        }

        /// <summary>
        /// Because the class re-lists INotifyPropertyChanged, bindings subscribe to this event
        /// rather than the hidden ViewModelBase one.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
