// Stand-in for the maker's dialog contracts (Sytazo.Windows.Notifications): only the members EasiCamera calls.
namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// The application's dialog service; EasiCamera adds its own show methods as extensions.
    /// </summary>
    public interface IDialogProvider
    {
    }

    public enum MessageResult
    {
        Positive,
        Negative
    }

    /// <summary>
    /// A button of a message box and the answer it gives.
    /// </summary>
    public interface IMessageCommand
    {
        MessageResult Result { get; }
    }

    public class MessageCommand : IMessageCommand
    {
        public MessageCommand(MessageResult result)
        {
            Result = result;
        }

        public static MessageCommand Ok { get; } = new MessageCommand(MessageResult.Positive);

        public static MessageCommand Yes { get; } = new MessageCommand(MessageResult.Positive);

        public static MessageCommand No { get; } = new MessageCommand(MessageResult.Negative);

        public MessageResult Result { get; }

        /// <summary>
        /// Whether Enter clicks this button.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// The button's text; its answer's name when not set.
        /// </summary>
        public string Label { get; set; }

        public override string ToString() => Label ?? Result.ToString();
    }
}

namespace Sytazo.Windows
{
    /// <summary>
    /// A loading screen shown over a window while work runs.
    /// </summary>
    public interface ILoadingScreen
    {
        void Hide();
    }
}

namespace Sytazo.Windows.Notifications
{
    public enum FileDialogType
    {
        Open,
        Save
    }

    /// <summary>
    /// What a file dialog asks for; FileName holds the answer after it is shown.
    /// </summary>
    public class FileDialog
    {
        public FileDialogType Type { get; set; }

        public string Title { get; set; }

        public string DefaultExt { get; set; }

        public bool AddExtension { get; set; }

        public string Filter { get; set; }

        public string FileName { get; set; }
    }

    /// <summary>
    /// What a folder dialog asks for; SelectedPath holds the answer after it is shown.
    /// </summary>
    public class FolderDialog
    {
        public string Description { get; set; }

        public string SelectedPath { get; set; }
    }
}

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// The dialog provider the application set at start-up.
    /// </summary>
    public static class DialogService
    {
        public static IDialogProvider Current { get; set; }
    }
}
