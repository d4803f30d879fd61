using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;

namespace EasiCamera.UI
{
    /// <summary>
    /// Sends the user's feedback (text, contact and attached pictures) to the feedback platform
    /// and tells whether it went through.
    /// </summary>
    public class FeedbackDialog : Window
    {
        private readonly List<string> _uploadImages = new List<string>();

        public FeedbackDialog()
        {
            Title = Lang.Get("Lang.Feedback.Title");
            Width = 480;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var content = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 120 };
            var contact = new TextBox { Margin = new Thickness(0, 8, 0, 8) };
            var submit = new Button { Content = Lang.Get("Lang.Feedback.Submit") };
            submit.Click += (sender, e) =>
            {
                submit.IsEnabled = false;
                EC.EventReporter.ReportEvent("Em_Feedback_Submit");
                EC.Communication.FeedBack(content.Text, contact.Text, _uploadImages, succeeded =>
                {
                    EC.Notification.ShowInfo(Lang.Get(succeeded ? "Lang.Feedback.Succeeded" : "Lang.Feedback.Failed"));
                    if (succeeded)
                    {
                        Close();
                    }
                    else
                    {
                        submit.IsEnabled = true;
                    }
                });
            };
            Content = new StackPanel { Margin = new Thickness(12), Children = { content, contact, submit } };
        }

        /// <summary>
        /// Attaches pictures (file paths) to the feedback.
        /// </summary>
        public void AddUploadImages(List<string> images)
        {
            _uploadImages.AddRange(images);
        }
    }
}
