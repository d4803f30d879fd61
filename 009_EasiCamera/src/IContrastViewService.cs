/*
 * Side-by-side contrast view: enter with a new or a given session, add, remove or full-screen view
 * items, relayout them and exit, with events for status, start, stop and removal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Sytazo.Paint.Framework;

namespace EasiCamera
{
    public interface IContrastViewService
    {
        /// <summary>
        /// Session of the current contrast view; Enter(session, fromSelf) supplies one explicitly.
        /// </summary>
        ContrastViewSession CurrentSession { get; }

        /// <summary>
        /// 进入实时对比模式
        /// </summary>
        void Enter();

        /// <summary>
        /// 进入实时对比模式
        /// </summary>
        void Enter(ContrastViewSession session, bool fromSelf);

        /// <summary>
        /// 退出实时对比模式
        /// </summary>
        void Exit();
       
        /// <summary>
        /// 添加新的视图
        /// </summary>
        bool AddViewItem(ContrastViewItem viewItem);

        /// <summary>
        /// 删除一个视图
        /// </summary>
        bool RemoveViewItem(ContrastViewItem viewItem);

        /// <summary>
        /// 全屏查看一个视图
        /// </summary>
        void FullScreenViewItem(ContrastViewItem viewItem);

        /// <summary>
        /// 重新布局视图
        /// </summary>
        void ResizeViewItem();

        /// <summary>
        /// 获取实时对比模式的状态
        /// </summary>
        event EventHandler<ValueChangeEventArgs<ContrastViewStatus>> ViewStatusChanged;

        /// <summary>
        /// The started and stopped events bracket the mode, while ViewStatusChanged reports finer
        /// status changes.
        /// </summary>
        event EventHandler ContrastViewStarted;

        event EventHandler ContrastViewStopped;

        /// <summary>
        /// Carries the removed item's Slide rather than the ContrastViewItem itself.
        /// </summary>
        event EventHandler<Slide> ItemRemoved;

        ListBox ContrastListBox { get; set; }

        List<string> ContrastIps { get; }

        /// <summary>
        /// Shared lock object that callers can use with lock to coordinate with the service.
        /// </summary>
        object LockObject { get; }
    }
}
