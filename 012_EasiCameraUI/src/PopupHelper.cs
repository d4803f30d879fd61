/*
 * Creates, toggles and tracks popups anchored to elements. Each element's popup is made once and
 * stored in ButtonHelper.RelativePopup, so later calls toggle the same instance, with Tag acting
 * as the open flag: 1 for shown, 0 for hidden. A single static _currentPopup remembers the last
 * popup touched. Switching to a different popup closes the old one unless it is marked
 * IsAutoClosePopup. The first opening is queued on the dispatcher rather than done inline.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Sytazo.EasiUI;

namespace EasiCamera.UI
{
    public static class PopupHelper
    {
        /// <summary>
        /// Marks a popup that CloseCurrentPopup must leave open. Only the content path sets it, so
        /// popups from ShowOrHidePopup keep the false default.
        /// </summary>
        public static readonly DependencyProperty IsAutoClosePopupProperty = DependencyProperty.RegisterAttached(
            "IsAutoClosePopup", typeof(bool), typeof(PopupHelper), new PropertyMetadata(default(bool)));

        /// <summary>
        /// These are the default offsets handed to PopupPlacement.TopCenter.
        /// </summary>
        private const int OffsetX = 0;
        private const int OffsetY = -16;

        private static Popup _currentPopup;
        /// <summary>
        /// Activator.CreateInstance receives args, so contentType needs a matching public
        /// constructor; null args selects the parameterless one.
        /// </summary>
        private static ContentPopup CreatContentPopup(FrameworkElement element, Type contentType, object[] args, bool isAutoClose)
        {
            var popup = new ContentPopup(isAutoClose)
            {
                PlacementTarget = element,
                InnerContentControl = {Content = Activator.CreateInstance(contentType, args)}
            };
            ButtonHelper.SetRelativePopup(element, popup);
            return popup;
        }


        public static T CreatPopup<T>(FrameworkElement element) where T : Popup, new()
        {
            T popup = new T { PlacementTarget = element };
            ButtonHelper.SetRelativePopup(element, popup);
            return popup;
        }


        /// <summary>
        /// Does nothing for a null element or one with no stored popup. Tag and _currentPopup are
        /// not updated here.
        /// </summary>
        public static void HidePopup(DependencyObject btn)
        {
            if (btn == null)
            {
                return;
            }

            var popup = ButtonHelper.GetRelativePopup(btn);
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }


        /// <summary>
        /// 获取满足指定条件的父节点
        /// </summary>
        /// <typeparam name="TParentType">父类型</typeparam>
        /// <param name="obj">需要检测的对象</param>
        /// <returns></returns>
        public static TParentType FindVisualParent<TParentType>(this FrameworkElement obj) where TParentType : FrameworkElement
        {
            // This follows FrameworkElement.Parent, the logical parent, and starts above obj
            // itself. It returns null once the chain ends or reaches a parent that is not a
            // FrameworkElement.
            var parent = obj.Parent as FrameworkElement;
            if (parent == null)
            {
                return null;
            }
            if (parent is TParentType includedParent)
            {
                return includedParent;
            }
            return FindVisualParent<TParentType>(parent);
        }

        public static void SetIsAutoClosePopup(DependencyObject element, bool value)
        {
            element.SetValue(IsAutoClosePopupProperty, value);
        }

        public static bool GetIsAutoClosePopup(DependencyObject element)
        {
            return (bool)element.GetValue(IsAutoClosePopupProperty);
        }

        /// <summary>
        /// 显示或隐藏弹出菜单
        /// </summary>
        public static void ShowOrHidePopup<T>(FrameworkElement element) where T : Popup, new()
        {
            Popup popup = ButtonHelper.GetRelativePopup(element);

            // On the first call for this element, the popup is created, placed by TopCenter and
            // opened.
            if (popup == null)
            {
                popup = CreatPopup<T>(element);

                popup.CustomPopupPlacementCallback +=
                    PopupPlacement.TopCenter(popup, OffsetX, OffsetY);
                popup.Placement = PlacementMode.Custom;
                popup.Tag = 1;
                popup.StaysOpen = true;
                // _currentPopup is assigned directly rather than through SetCurrentPopup, so on
                // this path the previously current popup is not closed.
                _currentPopup = popup;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    popup.IsOpen = true;
                        // 保证第一层的弹窗在打开之前拿不到上一次的popup，导致不能关至
                    }));
            }
            else
            {
                SetCurrentPopup(popup);
                // Tag 1 means this helper last opened the popup, so this call closes it; any other
                // value reopens it.
                if (popup.Tag != null && (int)popup.Tag == 1)
                {
                    popup.IsOpen = false;
                    popup.Tag = 0;
                }
                else
                {
                    popup.IsOpen = true;
                    popup.Tag = 1;
                }
            }
        }

        public static void ShowOrHideContentPopup(this FrameworkElement element, Type contenType, object[] args = null, bool isAutoClosePopup = false, int xOffset = OffsetX, int offsetY = OffsetY)
        {
            // The stored popup must be null or a ContentPopup, or this cast throws. After the
            // first creation, contentType and args are ignored.
            var popup = (ContentPopup)ButtonHelper.GetRelativePopup(element);  // 每次重新打开popup，获取到的popup是上次关闭的popup
            if (popup == null)
            {
                popup = CreatContentPopup(element, contenType, args, isAutoClosePopup);
                popup.CustomPopupPlacementCallback += PopupPlacement.TopCenter(popup, xOffset, offsetY);
                popup.Placement = PlacementMode.Custom;
                popup.Tag = 1;
                popup.StaysOpen = true;
                SetIsAutoClosePopup(popup, isAutoClosePopup);
                // The previously current popup is closed before this one opens.
                SetCurrentPopup(popup);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    popup.IsOpen = true;
                    // 保证第一层的弹窗在打开之前拿不到上一次的popup，导致不能关至
                }));
            }
            else
            {
                SetCurrentPopup(popup);
                if (popup.Tag != null && (int)popup.Tag == 1)
                {
                    popup.IsOpen = false;
                    popup.Tag = 0;
                }
                else
                {
                    popup.IsOpen = true;
                    popup.Tag = 1;
                }
            }
        }

        private static void SetCurrentPopup(Popup popup)
        {
            // Closing only when the popup differs keeps a toggle on the same popup from closing it
            // here before the Tag check.
            if (!Equals(_currentPopup, popup))
            {
                CloseCurrentPopup();
                _currentPopup = popup;
            }
        }

        public static void CloseCurrentPopup()
        {
            // Popups flagged IsAutoClosePopup are skipped, as are ones already closed.
            if (_currentPopup != null && _currentPopup.IsOpen && !GetIsAutoClosePopup(_currentPopup))
            {
                _currentPopup.Tag = 0;
                _currentPopup.IsOpen = false;
            }
        }
    }
}
