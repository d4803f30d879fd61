/*
 * Narrows a ListView's multi-selection of FileItem entries according to a FileType. Each public
 * check tests SelectedItems against the target type. When its condition holds, it collapses the
 * selection to one other selected item and returns true, so the caller knows the selection was
 * replaced. Otherwise it returns false and changes nothing.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Sytazo.EasiUI.Controls.Explorer;
using Sytazo.Windows;

namespace EasiCamera.UI.Exploer
{
    /// <summary>
    /// 扩展多选方法的类
    /// </summary>
    public static class MultipleModeExtension
    {
        /// <summary>
        /// 超清文件禁止多选
        /// </summary>
        public static bool IsNoneTargetFileType(ListView listView, FileType targetFileType)
        {
            // Every selected item must be a FileItem, or Cast throws. All is true on an empty
            // selection, so an empty selection also returns true.
            if (listView.SelectedItems.Cast<FileItem>().All(x => x.Type != targetFileType))
            {
                // If the current item is the only one selected, this is null, and true is still
                // returned with the selection unchanged.
                FileItem selectedFileItem = listView.SelectedItems.Cast<FileItem>().FirstOrDefault(x => !x.Equals(listView.SelectedItem));
                if (selectedFileItem != null)
                {
                    selectedFileItem.SetListViewSelectIndex(listView);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取多选列表选取，当前选取为超清文件时，仅取非超清，没有不超清选取时，不取
        /// </summary>
        public static bool SelectNotTargetType(ListView listView, FileType targetFileType)
        {
            FileItem fileItem = listView.SelectedItem as FileItem;
            // Applies only when the current item has the target type and some selected item does
            // not. For example, with target, other A and other B selected, only A stays selected.
            if (fileItem != null && fileItem.Type == targetFileType && listView.SelectedItems.Cast<FileItem>().Any(x => x.Type != targetFileType))
            {
                FileItem selectedFileItem = listView.SelectedItems.Cast<FileItem>().FirstOrDefault(x => !x.Equals(listView.SelectedItem) && x.Type != targetFileType);
                if (selectedFileItem != null)
                {
                    selectedFileItem.SetListViewSelectIndex(listView);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 超清文件禁止多选
        /// </summary>
        public static bool SelectTargetType(ListView listView, FileType targetFileType)
        {
            FileItem fileItem = listView.SelectedItem as FileItem;
            if (fileItem != null && fileItem.Type != targetFileType && listView.SelectedItems.Cast<FileItem>().Any(x => x.Type != targetFileType))
            {
                // Here the candidate is filtered by excluding directories, not by the target type.
                FileItem selectedFileItem =
                    listView.SelectedItems.Cast<FileItem>()
                        .FirstOrDefault(x => !x.Equals(listView.SelectedItem) && x.Type != FileType.Directory);
                if (selectedFileItem != null)
                {
                    selectedFileItem.SetListViewSelectIndex(listView);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置listview中多选的index到选中项目index
        /// </summary>
        /// <param name="selectedFileItem">需要选中的FileItem</param>
        private static void SetListViewSelectIndex(this FileItem selectedFileItem, ListView listView)
        {
            // IndexOf gives -1 if the item is not in Items, and SelectedIndex -1 leaves nothing
            // selected.
            int targetIndex = listView.Items.IndexOf(selectedFileItem);
            // 这里调用listView.SelectedItems.Clear()和listView.SelectedIndex = targetIndex会重复执行事件
            //需要暂时移除事件
            EasiCameraExplorer explorer = listView.VisualAncestor<EasiCameraExplorer>();
            FilesView filesView = explorer.FilesView;
            // While detached, Clear and the SelectedIndex change do not run the explorer's
            // handler. It is reattached afterwards.
            filesView.SelectedFilesChanged -= explorer.FilesView_OnSelectedFilesChanged;
            listView.SelectedItems.Clear();
            listView.SelectedIndex = targetIndex;
            filesView.SelectedFilesChanged += explorer.FilesView_OnSelectedFilesChanged;
        }
    }
}
