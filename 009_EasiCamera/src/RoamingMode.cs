/*
 * Provides a roaming mode that pans and zooms through a mouse operation, plus a helper that keeps
 * panned or zoomed content partly on screen. ContentOffsetRepair turns the board offset into the
 * content's on-screen edge and clamps it so at least 120 pixels stay inside the window. It then
 * turns the value back and writes it to the board.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;

namespace EasiCamera
{
    public class RoamingMode : CompositeMode
    {
        public RoamingMode() : base(new ModeSettings(isSingleTouchSupported:false,isManipulationSupported:true))
        {
            ModeOperations = new List<IModeOperation> { new MouseModeOperation() };
        }

        public static void ContentOffsetRepair(Element element, double rotateAngle)
        {
            // Nothing is done without content or before the content has a height.
            if (element == null || element.ActualHeight < 0.1)
            {
                return;
            }

            //保持至少有一边肉眼可见的冗余像素
            int offsetToWindowsEdgeOffset = 120;

            double windowsWidth = Application.Current.MainWindow.ActualWidth;
            double windowsHeight = Application.Current.MainWindow.ActualHeight;

            double imageWidth = element.ActualWidth * EC.BoardApi.Board.ContentScale;
            double imageHeight = element.ActualHeight * EC.BoardApi.Board.ContentScale;
            var offset = EC.BoardApi.Board.ContentOffset;

            // Any angle that is not a multiple of 180, such as 90, swaps the width and height of
            // the displayed image.
            if (Math.Abs(rotateAngle % 180) > 0.01)
            {
                var temp = imageWidth;
                imageWidth = imageHeight;
                imageHeight = temp;
                // Adds half the scaled gap between slide and element, so the offset refers to the
                // element's edge rather than the slide's.
                offset.X += (EC.BoardApi.Board.SlideSize.Width - element.ActualHeight) * EC.BoardApi.Board.ContentScale / 2;
                offset.Y += (EC.BoardApi.Board.SlideSize.Height - element.ActualWidth) * EC.BoardApi.Board.ContentScale / 2;
            }
            else
            {
                offset.X += (EC.BoardApi.Board.SlideSize.Width - element.ActualWidth) * EC.BoardApi.Board.ContentScale / 2;
                offset.Y += (EC.BoardApi.Board.SlideSize.Height - element.ActualHeight) * EC.BoardApi.Board.ContentScale / 2;
            }

            // Content too far right: in a 1920-wide window an edge at 1850 leaves 70 pixels
            // showing, so the edge is pulled back to 1800.
            if (offset.X > 0 && windowsWidth - offset.X < offsetToWindowsEdgeOffset)
            {
                offset.X = windowsWidth - offsetToWindowsEdgeOffset;
            }

            // Content too far left: a 1000-wide image at -950 shows 50 pixels and is moved to
            // -880; an image 120 pixels wide or less gets a positive offset instead, 20 for a
            // width of 100.
            if (offset.X < 0 && imageWidth + offset.X < offsetToWindowsEdgeOffset)
            {
                if (imageWidth > offsetToWindowsEdgeOffset)
                {
                    offset.X = -(imageWidth - offsetToWindowsEdgeOffset);
                }
                else
                {
                    offset.X = Math.Abs(imageWidth - offsetToWindowsEdgeOffset);
                }
            }

            if (offset.Y > 0 && windowsHeight - offset.Y < offsetToWindowsEdgeOffset)
            {
                offset.Y = windowsHeight - offsetToWindowsEdgeOffset;
            }
            if (offset.Y < 0 && imageHeight + offset.Y < offsetToWindowsEdgeOffset)
            {
                if (imageHeight > offsetToWindowsEdgeOffset)
                {
                    offset.Y = -(imageHeight - offsetToWindowsEdgeOffset);
                }
                else
                {
                    offset.Y = Math.Abs(imageHeight - offsetToWindowsEdgeOffset);
                }
            }

            // Reverses the earlier shift, so the board receives an offset in its own terms.
            if (Math.Abs(rotateAngle % 180) > 0.01)
            {
                offset.X -= (EC.BoardApi.Board.SlideSize.Width - element.ActualHeight) * EC.BoardApi.Board.ContentScale / 2;
                offset.Y -= (EC.BoardApi.Board.SlideSize.Height - element.ActualWidth) * EC.BoardApi.Board.ContentScale / 2;
            }
            else
            {
                offset.X -= (EC.BoardApi.Board.SlideSize.Width - element.ActualWidth) * EC.BoardApi.Board.ContentScale / 2;
                offset.Y -= (EC.BoardApi.Board.SlideSize.Height - element.ActualHeight) * EC.BoardApi.Board.ContentScale / 2;
            }
            EC.BoardApi.Board.ContentOffset = offset;
        }
    }
}
