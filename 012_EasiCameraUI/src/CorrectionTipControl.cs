using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EasiCamera.UI
{
    /// <summary>
    /// Kind of a mistake found in an English composition.
    /// </summary>
    public enum ErrorType
    {
        SpellingError,
        GrammerError
    }

    /// <summary>
    /// One numbered tip under a sentence of a corrected composition: what is wrong and, for a
    /// grammar mistake, the suggested wording.
    /// </summary>
    public class CorrectionTipControl : StackPanel
    {
        public CorrectionTipControl(int number, string tip)
            : this(number, tip, null)
        {
        }

        public CorrectionTipControl(int number, string tip, string correct)
        {
            Children.Add(new TextBlock { Text = $"{number}. {tip}", TextWrapping = TextWrapping.Wrap });
            if (!string.IsNullOrEmpty(correct))
            {
                Children.Add(new TextBlock { Text = correct, Foreground = Brushes.Green, TextWrapping = TextWrapping.Wrap });
            }
        }
    }
}
