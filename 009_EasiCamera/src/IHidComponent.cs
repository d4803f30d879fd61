/*
 * Controls a camera's HID channel: register, send raw command bytes, process incoming reports,
 * switch the LED and touch lights, and track LED state and MCU version.
 */
using HidLibrary;
using System;
using System.Threading.Tasks;

namespace EasiCamera
{
    public interface IHidComponent
    {
        Task SendCommand(byte[] cmdData);

        /// <summary>
        /// Regist returns whether registration succeeded, and Release is its counterpart.
        /// </summary>
        bool Regist();

        void Release();

        void DataProcess(HidReport reportData);

        /// <summary>
        /// The level defaults to 0 when the caller omits it.
        /// </summary>
        void TurnOnLight(int level = 0);

        void TurnOffLight();

        /// <summary>
        /// 开启触控灯光, 可能会导致LED灯不开, 如果灯光亮度为0, 应该先开启LED灯
        /// </summary>
        void TurnOnTouchLight();

        /// <summary>
        /// 关闭触控灯光
        /// </summary>
        void TurnOffTouchLight();

        bool IsLedOn { get; set; }

        string McuVersion { get; set; }

        event EventHandler<string> OnMcuVersionUpdate;

        void RequestLedState();

        void HandleCameraHidMessage(int pid, int vid, string message);
    }
}
