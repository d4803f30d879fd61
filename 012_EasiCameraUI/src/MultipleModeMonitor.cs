/*
 * Lets the slide list box hold several selected slides and keeps that selection in step with the
 * IsSelected flags of the image view models and with the auto-selected picture path list. A slide
 * and an image match when GetCorrectImagePath of the slide's media element equals the image's
 * CompressImagePath. SwitchOn sets multiple selection, hooks the board's select-all events and the
 * list box's SelectionChanged, seeds the selection, and then watches the auto-selected path list.
 * SwitchOff unhooks these handlers and clears every image's IsSelected flag. The constructor's
 * predicate filters which auto-selected paths are selected when the selection is seeded.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using Sytazo.Linq;
using static EasiCamera.EC;

namespace EasiCamera.UI   
{
    class MultipleModeMonitor : SlideMonitor
    {
        /// <summary>
        /// This is asked once for each auto-selected path by AutoSeleted. The CollectionChanged
        /// handler does not use it, so paths added later are selected without this check.
        /// </summary>
        private readonly Predicate<string> _canbeSelected;

        public MultipleModeMonitor(ListBox slideListBox, Predicate<string> canbeSelected):base(slideListBox)
        {
            _canbeSelected = canbeSelected;
        }

        public override void SwitchOff()
        {
            SlidelistBox.SelectionChanged -= SlidelistBox_SelectionChanged;
            BoardApi.SelectAllSlide -= BoardApi_SelectAllSlide;
            BoardApi.CancelSelectAllSlide -= BoardApi_CancelSelectAllSlide;
            // Every image flag is cleared, so the next mode starts with no image marked selected.
            EC.ImageApi.ImagesViewModel.Images.ForEach(x => x.IsSelected = false);
            EC.ImageApi.ImagesViewModel.AutoSelectedPicturePathList.CollectionChanged -= AutoSelectedPicturePathList_CollectionChanged;
            // The list box selection is cleared only when the board's current slide index is 2.
            // For any other index the selection stays.
            if (BoardApi.CurrentSlideIndex == 2)
            {
                SlidelistBox.SelectedIndex = -1;
            }
            base.SwitchOff();
        }

        public override void SwitchOn()
        {
            base.SwitchOn();
            // Multiple mode is set before seeding, so AutoSeleted can add more than one item to
            // SelectedItems.
            SlidelistBox.SelectionMode = SelectionMode.Multiple;
            BoardApi.SelectAllSlide += BoardApi_SelectAllSlide;
            BoardApi.CancelSelectAllSlide += BoardApi_CancelSelectAllSlide;
            // This is subscribed before SetImageModelSelected runs, so slides added by
            // auto-selection also raise SelectionChanged. That marks their images as selected and
            // raises the count change.
            SlidelistBox.SelectionChanged += SlidelistBox_SelectionChanged;
            SetImageModelSelected();
            EC.ImageApi.ImagesViewModel.AutoSelectedPicturePathList.CollectionChanged += AutoSelectedPicturePathList_CollectionChanged;
        }

        /// <summary>
        /// Clears all image flags. It then marks the image whose CompressImagePath equals the
        /// selected slide's media path and finally applies auto-selection. Example: if the selected
        /// slide is a Picture whose source local path equals one image's compressed path, only that
        /// image becomes selected before the auto-selected paths are added.
        /// </summary>
        public void SetImageModelSelected()
        {
            EC.ImageApi.ImagesViewModel.Images.ForEach(x => x.IsSelected = false);
            var slideItem = SlidelistBox.SelectedItem as SlideItem;
            if (slideItem != null)
            {
                var media = slideItem.SearchMediaElement();
                // A null media element gives an empty path, because both casts in
                // GetCorrectImagePath yield null.
                var mediaPath = GetCorrectImagePath(media);
                EC.ImageApi.ImagesViewModel.Images.ForEach(x =>
                {
                    if (x.CompressImagePath.Equals(mediaPath))
                    {
                        x.IsSelected = true;
                    }
                });
            }
            AutoSeleted();
        }

        protected virtual void AutoSeleted()
        {
            // A path rejected by the predicate is skipped; later paths are still
            // auto-selected.
            foreach (string item in EC.ImageApi.ImagesViewModel.AutoSelectedPicturePathList)
            {
                if (!_canbeSelected(item))
                {
                    continue;
                }
                var slideItem = SlidelistBox.Items.OfType<SlideItem>().FirstOrDefault(x =>
                    GetCorrectImagePath(x.SearchMediaElement()).Equals(item));
                if (!SlidelistBox.SelectedItems.Contains(slideItem))
                {
                    SlidelistBox.SelectedItems.Add(slideItem);
                }
            }
        }

        /// <summary>
        /// Mirrors the path list onto the list box. New paths select their matching slides and
        /// removed paths deselect them. Each change then flows through
        /// SlidelistBox_SelectionChanged to the image flags.
        /// </summary>
        private void AutoSelectedPicturePathList_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    var slideItem = SlidelistBox.Items.OfType<SlideItem>().FirstOrDefault(x =>
                        GetCorrectImagePath(x.SearchMediaElement()).Equals(newItem));
                    if (!SlidelistBox.SelectedItems.Contains(slideItem))
                    {
                        SlidelistBox.SelectedItems.Add(slideItem);
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    var slideItem = SlidelistBox.Items.OfType<SlideItem>().FirstOrDefault(x =>
                        GetCorrectImagePath(x.SearchMediaElement()).Equals(item));
                    if (SlidelistBox.SelectedItems.Contains(slideItem))
                    {
                        SlidelistBox.SelectedItems.Remove(slideItem);
                    }
                }
            }
        }

        private void BoardApi_CancelSelectAllSlide(object sender, EventArgs e)
        {
            // In multiple mode, setting SelectedIndex to -1 clears every selected item. That
            // raises SelectionChanged with all of them removed.
            SlidelistBox.SelectedIndex = -1;
        }

        private void BoardApi_SelectAllSlide(object sender, EventArgs e)
        {
            // SelectAll raises SelectionChanged with every slide added, which marks each matching
            // image as selected.
            SlidelistBox.SelectAll();
        }

        /// <summary>
        /// Removed slides are handled before added ones. For each slide with a non-empty path,
        /// every image with that exact CompressImagePath has its flag set, and the count change is
        /// always raised at the end. SlideBottomPanel listens for that change.
        /// </summary>
        private void SlidelistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in e.RemovedItems.OfType<SlideItem>())
            {
                var media = item.SearchMediaElement();
                if (media != null)
                {
                    string path = GetCorrectImagePath(media);
                    if (!string.IsNullOrEmpty(path))
                    {
                        foreach (var imageModel in EC.ImageApi.ImagesViewModel.Images)
                        {
                            if (imageModel.CompressImagePath == path)
                            {
                                imageModel.IsSelected = false;
                            }
                        }
                    }
                }
            }

            foreach (var item in e.AddedItems.OfType<SlideItem>())
            {
                var media = item.SearchMediaElement();
                if (media != null)
                {
                    string path = GetCorrectImagePath(media);
                    if (!string.IsNullOrEmpty(path))
                    {
                        foreach (var imageModel in EC.ImageApi.ImagesViewModel.Images)
                        {
                            if (imageModel.CompressImagePath == path)
                            {
                                imageModel.IsSelected = true;
                            }
                        }
                    }
                }
            }
            BoardApi.RaiseSelectedSlideCountChanged();
        }

        /// <summary>
        /// A Picture gives the local file path of its source URI, and a Video gives its Thumbnail.
        /// Any other element, or null, gives an empty string, which the selection handler ignores.
        /// </summary>
        private string GetCorrectImagePath(Sytazo.Paint.Features.Elements.MultimediaElement media)
        {
            var picture = media as Sytazo.Paint.Images.Picture;
            if (picture != null)
            {
                return media.Source.LocalPath;
            }

            var video = media as EasiCamera.Control.Video;
            if (video != null)
            {
                return video.Thumbnail;
            }
            return string.Empty;
        }
    }
}
