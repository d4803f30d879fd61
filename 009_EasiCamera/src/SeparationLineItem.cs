/*
 * Toolbar divider attached to one owning item. It sorts right after that item and is shown only
 * when the owner is shown and its own module flags also match.
 */
using System;

namespace EasiCamera
{
    /// <summary>
    /// 分割线
    /// </summary>
    public class SeparationLineItem : UiItem
    {
        public SeparationLineItem(string group, FunctionModule functionModule, DisplayToolBarItem belongUiItem, ItemType itemType = ItemType.UniversalItem)
        {
            if (belongUiItem == null)
                throw new ArgumentNullException(nameof(belongUiItem));

            _belongUiItem = belongUiItem;
            Group = group;
            FunctionModule = functionModule;
            ItemType = itemType;
            // The hint is copied once, one above the owner's (owner 11.0 gives 12.0), so later
            // changes to the owner's SortHint are not followed.
            this.SortHint = belongUiItem.SortHint + 1;
        }

        private readonly DisplayToolBarItem _belongUiItem;

        public override bool IsShowUiItem(FunctionModule functionModule)
        {
            // The owner check runs first, so a divider never shows without its owner, even when
            // its own flags match.
            return _belongUiItem.IsShowUiItem(functionModule) && (this.FunctionModule & functionModule) != 0;
        }
    }
}
