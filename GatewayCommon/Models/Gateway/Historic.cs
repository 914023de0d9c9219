/*
 * History entry for a document, bindable from WPF through the change notifications of the
 * MvvmLight base class. SelectedConfiguration is computed on every read by looking up
 * ConfigurationId in the global capture configurations, and CheckboxVisibility is computed from
 * Status. The setters of those source properties therefore also raise the derived names. Clone
 * yields an independent copy because every field is a value or a string.
 */
using GatewayCommon.Configuration;
using GatewayCommon.Utility;
using System;
using System.Linq;
using System.Windows;

namespace GatewayCommon.Models.Gateway
{
    public class Historic : GalaSoft.MvvmLight.ViewModelBase, ICloneable
    {
        private string configurationId;
        private int status;
        private bool isItemChecked;
        private string selectedConfiguration;

        public long HistoricId { get; set; }

        public string ConfigurationId
        {
            get
            {
                return configurationId;
            }
            set
            {
                configurationId = value;
                RaisePropertyChanged(() => ConfigurationId);
                // The getter of SelectedConfiguration computes its result from ConfigurationId, so
                // a new id must announce it for bindings to re-read the displayed name.
                RaisePropertyChanged(() => SelectedConfiguration);
            }
        }

        public int Status
        {
            get
            {
                return status;
            }

            set
            {
                // Notifies only when the value really changes. CheckboxVisibility depends on
                // Status and is raised with it, by name: the WPF type of that property is then
                // loaded only by a reader of it, not by the service (Mono has no WPF).
                if (status != value)
                {
                    status = value;
                    RaisePropertyChanged(() => Status);
                    RaisePropertyChanged(nameof(CheckboxVisibility));
                }
            }
        }

        public string DocumentPath { get; set; }

        public string CaptureBuyers { get; set; }

        public string Date { get; set; }

        public string Error { get; set; }
        public string Checksum { get; set; }

        public string SelectedConfiguration
        {
            get
            {
                // Reads the global configuration on each access. No match, or a match with neither
                // name nor address, yields null. For example, an empty ConfigName with Address
                // "srv" shows "srv".
                var captureConfig = GatewayConfig.GatewayConfigInstance.CaptureConfigs.FirstOrDefault(x => x.Id == ConfigurationId);
                if (!string.IsNullOrEmpty(captureConfig?.ConfigName))
                {
                    return captureConfig.ConfigName;
                }
                if (!string.IsNullOrEmpty(captureConfig?.Address))
                {
                    return captureConfig.Address;
                }
                return null;
            }

            set
            {
                selectedConfiguration = value;
            }
        }

        public bool IsItemChecked
        {
            get
            {
                return isItemChecked;
            }

            set
            {
                // Setting the same value again raises nothing, so re-applying the current check
                // state causes no binding update.
                if (isItemChecked != value)
                {
                    isItemChecked = value;
                    RaisePropertyChanged(() => IsItemChecked);
                }
            }
        }

        public Visibility CheckboxVisibility
        {
            get
            {
                var visibility = Visibility.Collapsed;
                // Visible only for the Error status. Every other status, unknown numbers included,
                // hides the checkbox.
                if (Status == (int)GatewayEnum.HistoricItemStatus.Error)
                {
                    visibility = Visibility.Visible;
                }

                return visibility;
            }
        }

        public object Clone()
        {
            // Shallow copy. Every field of this class is a value type or a string, so later
            // changes to the clone's properties leave the original unchanged.
            return MemberwiseClone();
        }
    }
}
