using System.Collections.Generic;
using System.Windows;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;

namespace EasiCamera.UI
{
    /// <summary>
    /// Sends the user's feedback (text, contact and attached pictures) to the feedback platform
    /// and tells whether it went through.
    /// </summary>
    public partial class FeedbackDialog
    {
        private readonly List<string> _uploadImages = new List<string>();

        public FeedbackDialog()
        {
            InitializeComponent();
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            SubmitButton.IsEnabled = false;
            EC.EventReporter.ReportEvent("Em_Feedback_Submit");
            EC.Communication.FeedBack(ContentTextBox.Text, ContactTextBox.Text, _uploadImages, succeeded =>
            {
                EC.Notification.ShowInfo(Lang.Get(succeeded ? "Lang.Feedback.Succeeded" : "Lang.Feedback.Failed"));
                if (succeeded)
                {
                    Close();
                }
                else
                {
                    SubmitButton.IsEnabled = true;
                }
            });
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
