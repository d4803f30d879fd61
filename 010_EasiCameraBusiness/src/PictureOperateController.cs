/*
 * Keeps a registry of picture controllers keyed by string tag and tracks which one is current. The
 * static constructor registers the normal controller under its tag, and CurrentController starts
 * as that same instance. SwitchController detaches the current controller, looks up the target by
 * tag and attaches it to the given element; an unknown tag throws before anything is detached.
 * Registering an existing tag replaces its controller, and unregistering an unknown tag does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace EasiCamera.Business
{
    public static class PictureOperateController
    {
        #region 普通服务定义

        /// <summary>
        /// 普通操作服务
        /// </summary>
        public static string NormalServiceControllerTag { get; } = "NormalService";

        /// <summary>
        /// 对比服务
        /// </summary>
        public static string ContrastViewServiceControllerTag { get; } = nameof(ContrastViewService);

        /// <summary>
        /// SC07的服务
        /// </summary>
        public static string Sc07ControllerTag { get; } = nameof(Sc07PictureOperateController);

        #endregion

        #region 私有字段
        /// <summary>
        /// Static and shared by every caller.
        /// </summary>
        private static readonly Dictionary<string, IPictureOperateController> _registedController = new Dictionary<string, IPictureOperateController>();

        /// <summary>
        /// 当前的Controller
        /// 默认是普通的操作Controller
        /// </summary>
        public static IPictureOperateController CurrentController { get; private set; } = NormalPictureOperateController.Instance;

        static PictureOperateController()
        {
            // Only the normal tag is registered up front; the contrast and SC07 tags must be
            // registered before a switch to them can succeed.
            _registedController[NormalServiceControllerTag] = NormalPictureOperateController.Instance;
        }

        #endregion

        #region 公开方法
        /// <summary>
        /// 注册一个控制器
        /// </summary>
        /// <param name="mappingServiceTag">匹配的控制器的标签</param>
        /// <param name="controller">匹配的控制器实例</param>
        public static void RegistController(string mappingServiceTag, IPictureOperateController controller)
        {
            // A blank or whitespace tag is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrWhiteSpace(mappingServiceTag)) throw new ArgumentNullException(nameof(mappingServiceTag));
            if (controller == null) throw new ArgumentNullException(nameof(controller));
            _registedController[mappingServiceTag] = controller;
        }

        /// <summary>
        /// 反注册一个控制器
        /// </summary>
        /// <param name="mappingServiceTag"></param>
        public static void UnregistController(string mappingServiceTag)
        {
            if (string.IsNullOrWhiteSpace(mappingServiceTag)) throw new ArgumentNullException(nameof(mappingServiceTag));
            // Removing a tag leaves CurrentController as it is, so a current controller stays
            // attached until the next switch.
            if (_registedController.ContainsKey(mappingServiceTag))
            {
                _registedController.Remove(mappingServiceTag);
            }
        }

        /// <summary>
        /// 切换控制器
        /// </summary>
        /// <param name="targetMappingServiceTag">目标标签</param>
        /// <param name="controlTarget">控制器目标元素</param>
        public static void SwitchController(string targetMappingServiceTag, FrameworkElement controlTarget)
        {
            if (string.IsNullOrWhiteSpace(targetMappingServiceTag))
            {
                throw new ArgumentNullException(nameof(targetMappingServiceTag));
            }
            if (!_registedController.ContainsKey(targetMappingServiceTag))
            {
                throw new InvalidOperationException("不能切换到对应服务" + targetMappingServiceTag + "的Controller，请确认是否已注册或者已被反注册");
            }
            // The old controller detaches before the new one attaches; switching to the current
            // tag detaches and re-attaches the same controller.
            CurrentController.Detach();
            CurrentController = _registedController[targetMappingServiceTag];
            CurrentController.Attach(controlTarget);
        }
        #endregion
    }
}
