/*
 * Combines the camera service and controller contracts and adds the device view model.
 */
namespace EasiCamera
{
    public interface IDeviceService : ICameraService, IVelsatecCamController
    {
        IGlobalDeviceViewModel DeviceViewModel { get; set; }
    }
}
