/*
 * Exposes config data and a settable current app type, with AppTypeChanged to observe changes to
 * the app type.
 */
using System;
using EasiCamera.Helpers;

namespace EasiCamera
{
    public interface IAppConfigService
    {
        InstanceItem CurrentAppType { get; set; }

        AppConfigData ConfigData { get; }

        event EventHandler<AppTypeChangedArgument> AppTypeChanged;
    }
}
