/*
 * Over-the-air firmware updates per camera: check, download, queue an update task, and remove a
 * camera by its device path.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace EasiCamera
{
    public interface IFirmwareOtaService
    {
        ObservableCollection<CameraFirmwareOtaItem> CameraFirmwareOtaItems { get; }

        void CheckUpdate();

        Task DownloadFirmwareAsync(CameraFirmwareOtaItem item);

        void AddUpdateTask(CameraFirmwareOtaItem item);

        bool TryRemoveCameraDevice(string devicePath);
    }
}
