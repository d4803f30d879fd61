/*
 * Gives a slide list box single-selection behaviour that drives the board. Selecting an item moves
 * the board to that item's slide, clicking the selected item again clears the selection, and
 * clearing it moves the board back to slide 2 in interactive education or to the slide remembered
 * at mouse-down. SwitchOn first syncs the list to the board's current slide and then attaches the
 * list and board handlers, which SwitchOff detaches again. Board events keep the list in step:
 * TryToSetSelectedItemVisible maps the board index onto a list index, and CancelSelectAllSlide
 * clears the selection. Each slide model's IsSelected follows the list selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Elements;
using EasiCamera.Business;
using Sytazo.Windows;

namespace EasiCamera.UI
{
    internal class SingleModeMonitor : SlideMonitor
    {
        /// <summary>
        /// Set when a click selects a new item and cleared on the following mouse-up, so that
        /// mouse-up does not at once deselect the item the same click just chose.
        /// </summary>
        private bool _newSelection;
        /// <summary>
        /// Board slide index saved at mouse-down while nothing is selected; a later deselection may
        /// move the board back to it.
        /// </summary>
        private int _lastSlideIndex;

        public SingleModeMonitor(ListBox slideListBox) : base(slideListBox, null)
        {
        }

        public override void SwitchOn()
        {
            base.SwitchOn();
            SlidelistBox.SelectionMode = SelectionMode.Single;
            // Both sync steps run before SelectionChanged is attached, so selecting the current
            // slide here triggers neither GoToSlide nor the statistics. EnsureImageModelIsSelected
            // therefore marks the model that the handler would otherwise mark.
            SelectedItemRedirect();
            EnsureImageModelIsSelected();
            SlidelistBox.PreviewMouseUp += SlideListBox_PreviewMouseUp;
            SlidelistBox.PreviewMouseDown += SlidelistBoxOnPreviewMouseDown;
            SlidelistBox.SelectionChanged += SlideListBox_SelectionChanged;
            EC.BoardApi.CancelSelectAllSlide += BoardApiOnCancelSelectAllSlide;
            // Only these two board handlers are attached here; SwitchOff detaches them again.
            EC.BoardApi.TryToSetSelectedItemVisible += BoardApiOnTryToSetSelectedItemVisible;
        }

        private void SlidelistBoxOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SlidelistBox.SelectedIndex == -1)
            {
                _lastSlideIndex = EC.BoardApi.CurrentSlideIndex;
            }
        }

        private void BoardApiOnTryToSetSelectedItemVisible(object sender, EventArgs e)
        {
            if (EC.BoardApi.CurrentSlideIndex >= 3)
            {
                // The list index is the board index minus 3, e.g. board slide 5 selects list item
                // 2. Board indexes 0 to 2 raise CancelSelectAllSlide instead, and its handler here
                // clears the selection.
                SlidelistBox.SelectedIndex = EC.BoardApi.CurrentSlideIndex - 3;
                // Setting SelectedIndex above runs SelectionChanged, which sets the flag; clearing
                // it here lets the next click on that item deselect it.
                _newSelection = false;
            }
            else
            {
                EC.BoardApi.RaiseCancelSelectAllSlide();
            }
        }

        private void BoardApiOnCancelSelectAllSlide(object sender, EventArgs e)
        {
            SlidelistBox.SelectedItem = null;
        }

        private void SelectedItemRedirect()
        {
            // Indexes 0 and 2 are skipped. Otherwise every item whose slide equals the board's
            // current slide is selected in turn, so with duplicates the last one wins.
            if (SlidelistBox.ItemsSource != null && EC.BoardApi.CurrentSlideIndex != 0 && EC.BoardApi.CurrentSlideIndex != 2)
            {
                foreach (object o in SlidelistBox.ItemsSource)
                {
                    var slideItem = o as SlideItem;
                    if (slideItem != null && slideItem.Slide.Equals(EC.BoardApi.CurrentSlide))
                    {
                        SlidelistBox.SelectedItem = slideItem;
                    }
                }
            }
            // Slide 0 or a wireless camera leaves the list with no selection, even if the loop
            // above selected something.
            if (EC.BoardApi.CurrentSlideIndex == 0 || EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera) //当前为演示仪时
            {
                SlidelistBox.SelectedIndex = -1;
            }
        }

        private void EnsureImageModelIsSelected()
        {
            SlideItem slideItem = SlidelistBox.SelectedItem as SlideItem;
            if (slideItem != null)
            {
                var model = slideItem.Slide.GetModel();
                if (model != null)
                    model.IsSelected = true;
            }
        }

        public override void SwitchOff()
        {
            SlidelistBox.PreviewMouseUp -= SlideListBox_PreviewMouseUp;
            SlidelistBox.PreviewMouseDown -= SlidelistBoxOnPreviewMouseDown;
            SlidelistBox.SelectionChanged -= SlideListBox_SelectionChanged;
            EC.BoardApi.CancelSelectAllSlide -= BoardApiOnCancelSelectAllSlide;
            EC.BoardApi.TryToSetSelectedItemVisible -= BoardApiOnTryToSetSelectedItemVisible;
            base.SwitchOff();
        }

        private void SlideListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SlidelistBox.SelectedIndex == -1)
            {
                // With nothing selected, interactive education always returns to board slide 2.
                // Otherwise the board goes back to _lastSlideIndex only when the current slide
                // holds a multimedia element and that index still exists; e.g. with 4 slides, a
                // saved index of 4 leaves the board where it is.
                if (EC.BoardApi.CurrentFunctionModule == FunctionModule.InteractiveEducation)
                {
                    EC.BoardApi.GoToSlide(2);
                }
                else if (EC.BoardApi.CurrentSlide.Elements.OfType<MultimediaElement>().Any() && EC.BoardApi.Slides.Count > _lastSlideIndex)
                {
                    EC.BoardApi.GoToSlide(_lastSlideIndex);
                    if (_lastSlideIndex == 0)
                    {
                        EC.EventReporter.ReportEvent("Slidebar_BackToCamera");
                    }
                }
            }
            else
            {
                // Counted before navigating; SlidePanel reads and resets this count when it hides.
                DataStatistics();
                EC.BoardApi.GoToSlide(((SlideItem)SlidelistBox.SelectedItem).Slide);
                _newSelection = true;
            }

            // Runs after navigation on every change, deselection included, so each slide model's
            // IsSelected follows the list.
            foreach (object obj in e.AddedItems)
            {
                SlideItem item = obj as SlideItem;
                if (item != null)
                {
                    var model = item.Slide.GetModel();
                    if (model != null)
                        model.IsSelected = true;
                }
            }

            foreach (object obj in e.RemovedItems)
            {
                SlideItem item = obj as SlideItem;
                if (item != null)
                {
                    var model = item.Slide.GetModel();
                    if (model != null)
                        model.IsSelected = false;
                }
            }
        }

        private void DataStatistics()
        {
            // SearchMediaElement may find nothing, and then only the click counter below is
            // raised.
            var element = (SlidelistBox.SelectedItem as SlideItem)?.SearchMediaElement();
            if (element != null)
            {
                var model = element.GetModel();
                if (model != null)
                {
                    // 统计图片被点开的被点开的次数  
                    model.IsShowed = true;
                }
            }
            // 统计点击侧边栏图片的次数
            DataStatisticsCenter.CountOfImageOperated++;
        }

        #region deselect item in listbox

        private void SlideListBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // ListBox selects on mouse-down, so a click on an unselected item has already set
            // _newSelection by now and the item stays selected. A second click on the same item
            // finds the flag false and clears the selection.
            if (!_newSelection && IsClickSelectedItem(e))
            {
                SlidelistBox.SelectedIndex = -1;
            }
            _newSelection = false;
        }

        private bool IsClickSelectedItem(MouseButtonEventArgs args)
        {
            // Compares data objects, not containers: the ListBoxItem under the pointer counts only
            // if its DataContext equals SelectedItem.
            ListBoxItem item = (args.OriginalSource as FrameworkElement).VisualAncestor<ListBoxItem>();
            var selectedItem = SlidelistBox.SelectedItem;
            if (selectedItem != null && item != null && selectedItem.Equals(item.DataContext))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
