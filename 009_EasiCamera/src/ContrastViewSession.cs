/*
 * Holds the state of one contrast view: its items, the selected item and its status. It captures
 * the sidebar status at construction so that it can be restored later. It also listens to its own
 * item collection and, after every change, re-places each item's medal so that the medals
 * alternate between right and left.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using EasiCamera.Annotations;

namespace EasiCamera
{
    /// <summary>
    /// 对比视图的数据
    /// </summary>
    public class ContrastViewSession : INotifyPropertyChanged
    {
        private ContrastViewItem _selectedViewItem;
        private ContrastViewStatus _status;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ContrastViewSession() : this(null)
        {
            // Runs after the chained constructor and replaces the shared static EmptyViewItem with
            // a new empty-slide item; every reader of EmptyViewItem sees the new instance from
            // then on.
            ContrastViewItem.EmptyViewItem = new ContrastViewItem(new Sytazo.Paint.Framework.Slide()); 
        }

        /// <summary>
        /// 保存下生成此对象前右侧工具栏的状态。
        /// 当对象被加入到某对比视图中时，工具栏切换到隐藏的状态。当对象从对比视图中被移除时，赋予工具栏生成此对比视图对象之前的状态。
        /// </summary>
        public SidebarStatus CacheSlideBarStatus { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="contrastViewItems">对比视图的内容项</param>
        public ContrastViewSession(IEnumerable<ContrastViewItem> contrastViewItems)
        {
            // Captured once, when the session is created; later sidebar changes do not update it.
            CacheSlideBarStatus = EC.BoardApi.CurrentSidebarStatus;

            // A null sequence gives an empty collection. The items passed in raise no
            // CollectionChanged, so they keep the default Right medal position until the first
            // change.
            ContrastViewItems = contrastViewItems == null? new ObservableCollection<ContrastViewItem>()
                                                        :new ObservableCollection<ContrastViewItem>(contrastViewItems);
            // Removing before adding keeps exactly one subscription of the handler.
            ContrastViewItems.CollectionChanged -= ContrastViewItems_CollectionChanged;
            ContrastViewItems.CollectionChanged += ContrastViewItems_CollectionChanged;

        }

        /// <summary>
        /// Recomputes every item, not just the changed ones. IndexOf uses ContrastViewItem.Equals,
        /// so items at 0, 1 and 2 become Right, Left and Right, and two items wrapping the same
        /// slide both take the first one's index.
        /// </summary>
        private void ContrastViewItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in ContrastViewItems)
            {
                item.MedalHorizontalPosition = ContrastViewItems.IndexOf(item) % 2 == 0 ? HorizontalAlignment.Right : HorizontalAlignment.Left; // 以偶数为对比视图加上奖章，就会是左右交错
            }
        }

        /// <summary>
        /// 当前该对比视图的状态
        /// </summary>
        public ContrastViewStatus Status
        {
            get => _status;
            set
            {
                if (value == _status) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 当前选中的视图项
        /// </summary>
        public ContrastViewItem SelectedViewItem
        {
            get => _selectedViewItem;
            set
            {
                // Uses ContrastViewItem.Equals, so selecting a different item that wraps the same
                // slide raises no notification.
                if (object.Equals(value, _selectedViewItem)) return;
                _selectedViewItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 对比视图中包涵的子选项
        /// </summary>
        public ObservableCollection<ContrastViewItem> ContrastViewItems { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return $"Count of contrast view item:{ContrastViewItems.Count}, {nameof(Status)}:{Status}";
        }
    }
}
