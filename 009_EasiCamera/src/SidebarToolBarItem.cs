/*
 * Toolbar item tied to sidebar states. Besides its base's function-module test, it is shown only
 * when its SidebarStatus flags overlap the board's current sidebar status.
 */
using System.Windows;

namespace EasiCamera
{
    public abstract class SidebarToolBarItem : DisplayToolBarItem
    {
        public static readonly DependencyProperty SidebarStatusProperty =
            DependencyProperty.Register(nameof(SidebarStatus), typeof(SidebarStatus), typeof(SidebarToolBarItem),
                new PropertyMetadata(SidebarStatus.None));

        protected SidebarToolBarItem(bool hasSeparationLine = false, ItemType itemType = ItemType.UniversalItem) : base(hasSeparationLine, itemType)
        { }

        public SidebarStatus SidebarStatus
        {
            get => (SidebarStatus) GetValue(SidebarStatusProperty);
            set => SetValue(SidebarStatusProperty, value);
        }

        public override bool IsShowUiItem(FunctionModule functionModule)
        {
            // The current status is read on every call, so the result follows
            // EC.BoardApi.CurrentSidebarStatus at call time. The default None passes only if it
            // shares bits with that status.
            return base.IsShowUiItem(functionModule) && (EC.BoardApi.CurrentSidebarStatus & this.SidebarStatus) != 0;
        }
    }
}
