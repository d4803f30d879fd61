/*
 * Keeps shared static state for the contrast view: the current operation flag, full-screen
 * markers, and an event that broadcasts the flag to subscribers.
 */
using System;

namespace EasiCamera
{
    public static class ContrastViewHelper
    {
        public static ContrastViewOperationFlag OperationFlag { get; set; }
        public static event EventHandler<ContrastViewOperationFlag> OperationActived;

        /// <summary>
        /// Passes the current OperationFlag to subscribers; the sender defaults to null, and
        /// nothing happens when there are no subscribers.
        /// </summary>
        public static void RaiseOperationActived(object sender = null)
        {
            if (OperationActived != null)
            {
                OperationActived(sender, OperationFlag);
            }
        }

        /// <summary>
        /// 标记 当前处于全屏状态
        /// </summary>
        public static bool IsZoomInState { get; set; }

        /// <summary>
        /// 标记 当前处于全屏状态， 但是想保持相机图像视图
        /// 不需要处理镜头的切换补偿
        /// </summary>
        public static bool NeedRecoveryStatue { get; set; }
     
    }
}
