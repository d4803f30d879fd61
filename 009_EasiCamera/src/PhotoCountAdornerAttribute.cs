/*
 * Marks UiItem classes that offer the photo count adorner. UiItemExtension reads it by reflection
 * on the concrete class only, and counts it only when HasAdorner is true.
 */
using System;

namespace EasiCamera
{
    /// <summary>
    /// 用于为继承UiItem的类添加一个"是否提供PhotoCountAdorner"的标记
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PhotoCountAdornerAttribute : Attribute
    {
        /// <summary>
        /// A bare [PhotoCountAdorner] therefore means HasAdorner is true.
        /// </summary>
        public PhotoCountAdornerAttribute() : this(true) { }

        public PhotoCountAdornerAttribute(bool hasAdorner)
        {
            HasAdorner = hasAdorner;
        }

        /// <summary>
        /// 是否提供计数提示(一般由拍照或者定时拍照产生)
        /// </summary>
        public bool HasAdorner { get; private set; }
    }
}
