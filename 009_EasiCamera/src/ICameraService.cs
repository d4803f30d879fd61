/*
 * Camera selection and capture settings: switch the camera, resolution or usage mode, manage
 * per-camera controllers, and observe switches through events.
 */
using System;

namespace EasiCamera
{
    public interface ICameraService
    {
        bool CanCaptureImage { get; }

        CaptureParameters CaptureParameter { get; }

        PictureFrameParameters PictureFrameParatmeters { get; }

        CameraController CurrentCameraController { get; set; }

        void SwitchCamera(CameraInfo camera);

        void SwitchResolution(CamResolution resolution);

        /// <summary>
        /// 切换摄像头的使用模式
        /// </summary>
        /// <param name="mode"></param>
        void ChangeCameraUsageMode(UsageMode mode);


        /// <summary>
        /// Kept separate from CameraSwitched so that handlers can act before the camera changes.
        /// </summary>
        event EventHandler BeforeCameraSwitched;

        event EventHandler<ValueChangeEventArgs<CameraInfo>> CameraSwitched;

        event EventHandler<ValueChangeEventArgs<CamResolution>> ResolutionSwitched;

        event EventHandler CaptureParametersChanged;


        /// <summary>
        /// Controllers are created, cleared and switched by CameraInfo, and CurrentCameraController
        /// holds the active one.
        /// </summary>
        void CreateCameraController(CameraInfo cameraInfo);

        void ClearCameraController(CameraInfo cameraInfo);

        void SwitchCameraController(CameraInfo cameraInfo);

        void TurnOffLights();
    }
}
