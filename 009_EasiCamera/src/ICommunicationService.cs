/*
 * Sends image paths and activation requests and returns a SendDataResult, submits feedback with
 * attachments, and raises events for received messages and status notices.
 */
using System;
using System.Collections.Generic;
using EasiCamera.Server.Protocol;

namespace EasiCamera
{
    public interface ICommunicationService
    {
        CommunicationModel.SendDataResult SendImageToEasinote(List<string> filePaths);

        CommunicationModel.SendDataResult SendActivateEn5Message();

        void CloseCameraServer();

        /// <summary>
        /// Completion is reported through the bool passed to sentAction rather than through a
        /// return value.
        /// </summary>
        void FeedBack(string content, string number, IList<string> attachments, Action<bool> sentAction);

        event EventHandler<ChannelMessageReceivedEventArgs> MessageReceived;

        event EventHandler<EasiNoteStatusEventArgs> EasiNoteStatusNotify;
    }
}
