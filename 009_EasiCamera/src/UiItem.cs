/*
 * Base declaration for toolbar entries, plus the helpers that build and filter them. UiItem holds
 * a bindable command, text, content and click mode, and plain grouping data: key, item type,
 * function module, group and sort hint. When IsCanClickDisabled turns on, the item parks its
 * Command and clears it; OnClick routes to the normal or the disabled handler.
 * InitDisplayToolBarUiItems creates one instance of each exported DisplayToolBarItem type, assigns
 * its group from a key table and appends dividers. The GetUiItems overloads then filter that list
 * by configuration, group or function module.
 */
using Sytazo.IO;
using Sytazo.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace EasiCamera
{
    /// <summary>
    /// UI元素的声明，可以从此类继承，也可以直接继承 DependencyObject
    /// </summary>
    public abstract class UiItem : DependencyObject, IComparable<UiItem>
    {
        /// <summary>
        /// Registered without metadata, so Command defaults to null.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(UiItem));
        /// <summary>
        /// Defaults to false, so items start clickable and ResetCommand first runs on a real
        /// change.
        /// </summary>
        public static readonly DependencyProperty IsCanClickDisabledProperty = DependencyProperty.Register("IsCanClickDisabled", typeof(bool), typeof(DisplayToolBarItem), new PropertyMetadata(false));
        /// <summary>
        /// The CLR wrapper below is read-only; the text is written with SetValue or a binding, as
        /// DisplayToolBarItem does.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(UiItem));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(UiItem));
        /// <summary>
        /// Defaults to ClickMode.Press, so the click fires when the button is pressed, not when it
        /// is released.
        /// </summary>
        public static readonly DependencyProperty ButtonClickModeProperty = DependencyProperty.Register("ButtonClickMode", typeof(ClickMode), typeof(UiItem), new PropertyMetadata(ClickMode.Press));

        public bool IsVerticalLayoutOriention { get; set; } = true;

        protected UiItem()
        {
            // Registered per instance; the handler fires only when the value actually changes, so
            // repeated writes of the same value do not call ResetCommand again.
            DependencyPropertyDescriptor.FromProperty(IsCanClickDisabledProperty, typeof(RichTextBox)).AddValueChanged(this, (s, e) =>
            {
                ResetCommand();
            });

        }

        /// <summary>
        /// 基本处理方法(指令)依赖属性
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Holds the command while the item is click-disabled, so it can be put back later.
        /// </summary>
        private ICommand _oldCommand;
        /// <summary>
        /// Example: with Command X, turning IsCanClickDisabled on stores X and clears Command;
        /// turning it off puts X back. A Command assigned while the item is disabled is overwritten
        /// by the stored one on re-enable.
        /// </summary>
        protected void ResetCommand()
        {
            if (IsCanClickDisabled)
            {
                _oldCommand = Command;
                Command = null;
            }
            else
            {
                Command = _oldCommand;
            }
        }

        public bool IsCanClickDisabled
        {
            get => (bool)GetValue(IsCanClickDisabledProperty);
            set
            {
                SetValue(IsCanClickDisabledProperty, value);

            }
        }

        /// <summary>
        /// 按钮的关键字
        /// </summary>
        public String Key { get; set; }

        /// <summary>
        /// 按钮使用方式(简易白板？完整版白板？通用白板？)
        /// </summary>
        public ItemType ItemType { get; protected set; }

        /// <summary>
        /// 功能模式(近景？远景？文本？拍照？)
        /// </summary>
        public FunctionModule FunctionModule { get; protected set; }

        /// <summary>
        /// 分组(是机械式的分组，例如，按照工具栏的种类(功能模块、近景、远景、文本、拍照等)分组)
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// 按钮排序使用(这个是为了从底层上补充UI机制，所以没有使用控件的依赖属性)
        /// </summary>
        public double SortHint { get; set; } // 建议共有属性依赖使用小数点(11.2...)，而每个子类从以.0开始(11.0)。例如跨平台之间的分类和屏幕镜像(12.0)。

        public string Text => (string)GetValue(TextProperty);

        /// <summary>
        /// 直接使用Content可能会发生意料之外的事故，使用ContentBuilder安全创建UiItem。
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// 供Ui上的按钮正确创建自身，
        /// 为什么不直接使用声明的按钮？
        /// 因为元素重复利用后，提供的Content将被指向使用该Content的新路由的父元素，导致该按钮不可重复利用
        /// 
        /// </summary>
        public Func<object> ContentBuilder { private get; set; }

        public ClickMode ButtonClickMode
        {
            get { return (ClickMode)GetValue(ButtonClickModeProperty); }
            set { SetValue(ButtonClickModeProperty, value); }
        }

        /// <summary>
        /// A null other returns -1, so this item sorts before null.
        /// </summary>
        public int CompareTo(UiItem other)
        {
            if (other == null)
                return -1;

            // Hints within the 0.00001 tolerance passed to Equals count as equal, so 11.0 and
            // 11.000001 compare as 0.
            if (ReferenceEquals(this, other) || this.SortHint.Equals(other.SortHint, 0.00001))
                return 0;

            // Otherwise orders by hint: 11.0 against 11.2 gives -1.
            return this.SortHint > other.SortHint ? 1 : -1;
        }

        /// <summary>
        /// 处理Click事件
        /// 当UiItem的IsCanClickDisabled为true时，调用OnDisabledClick方法，否则调用OnNormalClick方法。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClick(object sender, RoutedEventArgs e)
        {
            // The choice is made at click time from the current flag value.
            if (IsCanClickDisabled)
                OnDisabledClick(sender, e);
            else
                OnNormalClick(sender, e);
        }

        /// <summary>
        /// Binds one of the item's properties, as a FrameworkElement's SetBinding does.
        /// </summary>
        public BindingExpressionBase SetBinding(DependencyProperty dp, BindingBase binding)
        {
            // BindingOperations accepts any DependencyObject, so this lets a non-element item take
            // bindings like a FrameworkElement.
            return BindingOperations.SetBinding(this, dp, binding);
        }

        protected virtual void OnNormalClick(object sender, RoutedEventArgs e)
        { }
        protected virtual void OnDisabledClick(object sender, RoutedEventArgs e)
        { }

        /// <summary>
        /// 供给UiItemContainer用的，用以筛选出可以显示的UiItem
        /// </summary>
        /// <param name="functionModule"></param>
        /// <returns></returns>
        public virtual bool IsShowUiItem(FunctionModule functionModule)
        {
            // A direct UiItem subclass that does not override this is never returned by
            // GetUiItems(FunctionModule).
            return false;
        }
    }

    /// <summary>
    /// 便于UiItem元素的获取
    /// </summary>
    public static class UiItemExtension
    {
        /// <summary>
        /// Filters by configuration first. An EN5 instance drops FullItem entries, any other
        /// instance drops SimpleItem entries, and UniversalItem passes both. The item must then
        /// match the group exactly and overlap the board's current function module. IsShowUiItem is
        /// not called here, so sidebar and divider-owner checks do not apply.
        /// </summary>
        public static List<UiItem> GetUiItems(this IEnumerable<UiItem> allUiItems, string group) =>
              allUiItems.Where(x =>
              {
                  if (EC.App.IsEn5Instance && x.ItemType == ItemType.FullItem)// EN5配置文件
                      return false;

                  if (!EC.App.IsEn5Instance && x.ItemType == ItemType.SimpleItem) // 非EN5配置文件
                      return false;

                  // group.Equals is an ordinal, case-sensitive comparison; an item whose Group is
                  // null never matches.
                  if (group.Equals(x.Group) && (x.FunctionModule & EC.BoardApi.CurrentFunctionModule) != 0)
                      return true;

                  return false;
              }).ToList();

        /// <summary>
        /// Same configuration filter, then defers to each item's IsShowUiItem with the given module
        /// rather than the board's current one.
        /// </summary>
        public static List<UiItem> GetUiItems(this IEnumerable<UiItem> allUiItems, FunctionModule functionModule) =>
             allUiItems.Where(x =>
             {
                 if (EC.App.IsEn5Instance && x.ItemType == ItemType.FullItem) // EN5配置文件
                     return false;
                 if (!EC.App.IsEn5Instance && x.ItemType == ItemType.SimpleItem) // 非EN5配置文件
                     return false;
                 if (x.IsShowUiItem(functionModule))
                     return true;

                 return false;
             }).ToList();

        /// <summary>
        /// Returns the first item that is T or derives from T, or null when there is none.
        /// </summary>
        public static T GetSpecificUiItem<T>(this ReadOnlyCollection<UiItem> allUiItems) where T : UiItem
        {
            return allUiItems.FirstOrDefault(u => u is T) as T;
        }

        public static readonly string DefaultGroup = "DefaultGroup";
        /// <summary>
        /// Maps item keys to group names built by appending a digit. For example, "Undo" maps to
        /// "DefaultGroup1" and "ScreenProjection" to "DefaultGroup4". Lookups are case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, string> UiItemKeysGroup = new Dictionary<string, string>()
        {
            {"Menu", $"{DefaultGroup}"}, {"Minimize", $"{DefaultGroup}"},
            {"En", $"{DefaultGroup}"}, {"RichScan", $"{DefaultGroup}"},
            {"Login", $"{DefaultGroup}"},
            {"Move", $"{DefaultGroup}" + 1}, {"Select", $"{DefaultGroup}" + 1},
            {"Annotate", $"{DefaultGroup}" + 1}, {"Eraser", $"{DefaultGroup}" + 1},
            {"Undo", $"{DefaultGroup}" + 1}, {"ScreenShot", $"{DefaultGroup}" + 2},
            {"TakePhoto", $"{DefaultGroup}" + 2}, {"TimeLapsePhoto", $"{DefaultGroup}" + 2},
            {"ImageEnhance", $"{DefaultGroup}" + 2}, {"AIMenu", $"{DefaultGroup}" + 2}, {"CompositionCorrection", $"{DefaultGroup}" + 2}, { "ImageView", $"{DefaultGroup}" + 2 },
            {"Light", $"{DefaultGroup}" + 2}, {"PictureSetting", $"{DefaultGroup}" + 2},
            {"Setting", $"{DefaultGroup}" + 2},
            {"Medal",$"{DefaultGroup}" + 2},
            {"ShowSidebar", $"{DefaultGroup}" + 3}, {"HiddeSidebar", $"{DefaultGroup}" + 3},
            {"SaveImage", $"{DefaultGroup}" + 3}, {"ContrastView", $"{DefaultGroup}" + 3},
            {"InsertToEn", $"{DefaultGroup}" + 3}, { "More", $"{DefaultGroup}" + 3 },
            {"ScreenProjection", $"{DefaultGroup}" + 4 }
        };

        /// <summary>
        /// 将Assembly中属于DisplayToolBarItem类型的类实例化成UiItem
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static ReadOnlyCollection<UiItem> InitDisplayToolBarUiItems(Assembly assembly)
        {
            var result = new List<UiItem>();
            // Includes every public type of the assembly, and the check below keeps those that are
            // DisplayToolBarItem or derive from it.
            var list = assembly.GetExportedTypes();
            foreach (var type in list)
            {
                if (typeof(DisplayToolBarItem).IsAssignableFrom(type))
                {
                    // Creates each instance through its parameterless constructor, so each type's
                    // Key is fixed by its own constructor before the group lookup.
                    if (Activator.CreateInstance(type) is UiItem item)
                    {
                        try
                        {
                            // The indexer throws KeyNotFoundException for a key missing from the
                            // table. The catch below then logs it and the item is not added,
                            // because Add comes after the lookup.
                            item.Group = UiItemKeysGroup[item.Key];
                            result.Add(item);
                            if (item is DisplayToolBarItem toolbarItem && toolbarItem.HasSeparationLine)
                            {
                                // The divider is added right after its owner, with the owner's
                                // group and module but the default UniversalItem type.
                                result.Add(new SeparationLineItem(item.Group, item.FunctionModule, toolbarItem));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("无法再UiItemKeysGroup中找到" + item.Key, ex);
                        }

                    }
                }
            }

            // Items stay in the order types were enumerated; ordering by SortHint is left to
            // CompareTo.
            return new ReadOnlyCollection<UiItem>(result);
        }

        /// <summary>
        /// 是否有计数框计时
        /// disabled条件是：具有PhotoCountAdornerAttribute属性，且PhotoCountAdornerAttribute的HasAdorner属性为true
        /// </summary>
        /// <param name="allUiItems"></param>
        /// <returns></returns>
        public static List<UiItem> GetHasPhotoCountAdornerUiItems(this IEnumerable<UiItem> allUiItems)
        {
            // The lookup is not inherited, so only an attribute on the concrete class counts; one
            // on a base class is ignored.
            return allUiItems.Where(x =>
            {
                var attribute = x.GetType().GetCustomAttribute<PhotoCountAdornerAttribute>(false);
                if (attribute != null && attribute.HasAdorner)
                    return true;
                return false;
            }).ToList();
        }

        public static UiItem GetHasPhotoCountAdornerUiItem(this IEnumerable<UiItem> allUiItems)
        {
            // Returns the first marked item in list order, or null when none is marked.
            return GetHasPhotoCountAdornerUiItems(allUiItems).FirstOrDefault();
        }

        public static bool HasPhotoCountAdorner(this UiItem uiItem)
        {
            var attribute = uiItem.GetType().GetCustomAttribute<PhotoCountAdornerAttribute>(false);
            return attribute != null && attribute.HasAdorner;
        }

    }
}
