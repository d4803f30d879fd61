/*
 * Bindable pairing of a camera controller, its camera info and the chosen resolution. Setting
 * Resolution also writes it into the app config and onto the camera before notifying.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EasiCamera
{
    public class PreViewElement : INotifyPropertyChanged
    {
        public ICameraController CameraInstance { get; set; }

        private CameraInfo _camera;

        /// <summary>
        /// 摄像头
        /// </summary>
        public CameraInfo Camera
        {
            get
            {
                return this._camera;
            }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                this._camera = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Camera)));
            }
        }

        private CamResolution _resolution;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 分辨率
        /// </summary>
        public CamResolution Resolution
        {
            get => _resolution;
            set
            {
                // Camera must be assigned before Resolution. With Camera null, the config and
                // field are already updated when the dereference below throws.
                EC.AppConfig.ConfigData.FinalResolution = value;
                this._resolution = value;
                this.Camera.CurrentResolution = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Resolution)));
            }
        }
    }
}
