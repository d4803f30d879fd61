/*
 * Builds slide list behaviours out of monitors. SlideMonitor holds the list boxes and has empty
 * SwitchOn and SwitchOff methods for subclasses to override. SlideMode holds a sequence of
 * monitors and switches all of them on or off in list order. Each concrete mode pairs
 * CommonMonitor with one selection monitor: single selection, multiple selection of any path,
 * multiple selection that excludes saved images, or contrast view with a second camera list box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    public abstract class SlideMonitor : ISlideMonitor
    {
        protected ListBox SlidelistBox;

        protected ListBox CameraListBox;

        /// <summary>
        /// cameraListBox defaults to null, so monitors built with only the slide list box leave
        /// CameraListBox null.
        /// </summary>
        protected SlideMonitor(ListBox slideListBox, ListBox cameraListBox = null)
        {
            SlidelistBox = slideListBox;
            CameraListBox = cameraListBox;
        }

        public virtual void SwitchOn()
        {
        }

        public virtual void SwitchOff()
        {
        }
    }

    public abstract class SlideMode : ISlideMonitor
    {
        /// <summary>
        /// Each subclass constructor assigns this. SwitchOn and SwitchOff iterate it, so a subclass
        /// that left it unassigned would throw NullReferenceException.
        /// </summary>
        protected IEnumerable<SlideMonitor> SlideMonitors;

        public void SwitchOn()
        {
            foreach (var slideMonitor in SlideMonitors)
            {
                slideMonitor.SwitchOn();
            }
        }

        /// <summary>
        /// Monitors are switched off in the same order they were switched on, not in reverse.
        /// </summary>
        public void SwitchOff()
        {
            foreach (var slideMonitor in SlideMonitors)
            {
                slideMonitor.SwitchOff();
            }
        }
    }

    public class NormalSlideMode : SlideMode
    {
        public NormalSlideMode(ListBox listBox)
        {
            SlideMonitors = new List<SlideMonitor>
            {
                new CommonMonitor(listBox),
                new SingleModeMonitor(listBox)
            };
        }
    }

    public class InsertToEnMultipleSlideMode : SlideMode
    {
        public InsertToEnMultipleSlideMode(ListBox listBox)
        {
            SlideMonitors = new List<SlideMonitor>
            {
                new CommonMonitor(listBox),
                new MultipleModeMonitor(listBox, x => { return true; })
            };
        }
    }

    public class SaveImageMultipleSlideMode : SlideMode
    {
        public SaveImageMultipleSlideMode(ListBox listBox)
        {
            SlideMonitors = new List<SlideMonitor>
            {
                new CommonMonitor(listBox),
                new MultipleModeMonitor(listBox, x =>
                {
                    // Example: a path whose image has IsSaved true is rejected. A path with no
                    // matching image, or with an unsaved one, is accepted.
                    var tmpImageModel = EC.ImageApi.ImagesViewModel.Images.FirstOrDefault(
                        y => y.CompressImagePath.Equals(x));
                    if (tmpImageModel != null && tmpImageModel.IsSaved)
                    {
                        return false;
                    }

                    return true;
                })
            };
        }
    }

    public class ContrastViewSlideMode : SlideMode
    {
        public ContrastViewSlideMode(ListBox slideListBox, ListBox cameraListBox)
        {
            SlideMonitors = new List<SlideMonitor>
            {
                new CommonMonitor(slideListBox),
                new ContrastViewModeMonitor(slideListBox, cameraListBox)
            };
        }
    }
}
