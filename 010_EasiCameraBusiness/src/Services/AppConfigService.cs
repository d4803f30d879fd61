/*
 * Holds the current application instance type and the app config data. The constructor derives the
 * starting type once, from the "-from" argument read through ArgumentEngine. Setting
 * CurrentAppType raises AppTypeChanged with both the old and the new value.
 */
using System;

namespace EasiCamera.Business.Services
{
    public class AppConfigService : IAppConfigService
    {
        private InstanceItem _currentAppType;

        public InstanceItem CurrentAppType
        {
            get => _currentAppType;
            set
            { 
                // Setting an equal value does nothing, so subscribers only hear about real
                // changes.
                if (!_currentAppType.Equals(value))
                {
                    var oldValue = _currentAppType;
                    _currentAppType = value;
                    OnAppTypeChanged(new AppTypeChangedArgument(oldValue, value));
                }
            }
        }
        public AppConfigData ConfigData { get; }

        public event EventHandler<AppTypeChangedArgument> AppTypeChanged;

        public AppConfigService()
        {
            var appSource = ArgumentEngine.Get("-from");
            _currentAppType = InstanceTypes.CreateInstanceItem(InstanceTypes.GetInstanceType(appSource)); 
            ConfigData = new AppConfigData();
        }

        protected void OnAppTypeChanged(AppTypeChangedArgument type)
        {
            AppTypeChanged?.Invoke(this, type);
        }
    }
}
