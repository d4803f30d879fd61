/*
 * Supplies the drag window and drag data for medal list items. A ListBoxItem whose content is a
 * BitmapImage is shown as an Image sized to the bitmap's Width and Height, and its content is
 * stored under the thumbnail format key. Elements that are not a ListBoxItem yield null from both
 * overrides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Sytazo.Windows.Interactions;

namespace EasiCamera.UI
{
    public class MedalDragBehavior : ItemsDragBehavior
    {
        #region Protected Methods

        protected override DragDropWindow CreateDragDropWindow(FrameworkElement draggedItem)
        {
            if (draggedItem is ListBoxItem listBoxItem)
            {
                var image = new Image();
                // Content that is not a BitmapImage still produces a window, holding an empty
                // image.
                if (listBoxItem.Content is BitmapImage src)
                {
                    image.Source = src;
                    image.Width = src.Width;
                    image.Height = src.Height;
                }

                return new DragDropWindow(image, false);
            }

            return null;
        }

        protected override DataObject GetDragData(FrameworkElement draggedItem)
        {
            if (!(draggedItem is ListBoxItem listBoxItem))
            {
                return null;
            }

            var data = new DataObject();
            data.SetData("DragDropFormat_Thumbnail", listBoxItem.Content);
            return data;
        }

        #endregion
    }
}
