/*
 * Shows one corrected composition: its paragraphs in a flow document, a score point, and a panel
 * that breaks the text into sentences with spelling and grammar errors numbered, underlined in red
 * and followed by correction tips. The constructor sets the bound properties, builds the error
 * panels from the result's character offsets, and then fills the flow document. The score point
 * and the show and hide storyboards are set up only once the control has loaded. The view and
 * return buttons move the slide's ink between the general page and the details grid, so each view
 * keeps its own ink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Localization;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// CorrectionResultElement.xaml 的交互逻辑
    /// </summary>
    public partial class CorrectionResultElement
    {
        /// <summary>
        /// Like the other three properties, the setter raises a change notification so bindings on
        /// this control, which is its own DataContext, update.
        /// </summary>
        public CorrectionResult CorrectionResult
        {
            get => _correctionResult;

            set
            {
                _correctionResult = value;

                OnPropertyChanged(nameof(CorrectionResult));
            }
        }

        public string CompositionText
        {
            get => _compositionText;

            set
            {
                _compositionText = value;

                OnPropertyChanged(nameof(CompositionText));
            }
        }

        public string CompositionTitle
        {
            get => _compositionTitle;

            set
            {
                _compositionTitle = value;

                OnPropertyChanged(nameof(CompositionTitle));
            }
        }

        /// <summary>
        /// Set by CalculateScorePoint once the control has loaded.
        /// </summary>
        public Point ScorePoint
        {
            get => _scorePoint;

            set
            {
                _scorePoint = value;

                OnPropertyChanged(nameof(ScorePoint));
            }
        }

        public CorrectionResultElement(CorrectionResult correctionResult, string compositionText,
            string compositionTitle)
        {
            InitializeComponent();

            DataContext = this;

            CorrectionResult = correctionResult;

            CompositionText = compositionText;

            CompositionTitle = compositionTitle;

            Loaded += OnLoaded;

            // Both builders read CompositionText and CorrectionResult, so they must run after the
            // properties above are set.
            DealWithCorrectionErrors();

            HandleContext();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Resources are looked up at load time, not in the constructor.
            _showDetailStoryboard = FindResource("ShowDetailsGridStoryBoard") as Storyboard;

            _hideDetailStoryboard = FindResource("HideDetailsGridStoryBoard") as Storyboard;

            // The grid is collapsed only when the hide animation has finished, so the animation
            // stays visible while it runs.
            _hideDetailStoryboard.Completed += (s, e) => { DetailsGrid.Visibility = Visibility.Collapsed; };

            CalculateScorePoint(CorrectionResult.EssayScore);
        }

        /// <summary>
        /// Each non-empty paragraph is indented with four spaces.
        /// </summary>
        private void HandleContext()
        {
            // The whole separator is the split point, and empty pieces are skipped, so a run of
            // separators adds no blank paragraphs.
            var paragraphs = _compositionText.Split(new[] { ParagraphSeparator }, StringSplitOptions.None);

            foreach (var paragraph in paragraphs)
            {
                if (!string.IsNullOrEmpty(paragraph))
                {
                    FlowDocument.Blocks.Add(new Paragraph(new Run("    " + paragraph)));
                }
            }
        }

        private void DealWithCorrectionErrors()
        {
            // Each separator is replaced by the same number of spaces, so error offsets, which
            // count from the start of the full text, still line up. The text is then cut into
            // sentences at each period followed by a space.
            var paragraphs = Regex.Split(CompositionText.Replace(ParagraphSeparator, new string(' ', ParagraphSeparator.Length)), @"\. ");

            var spellingErrorsList = CorrectionResult.SpellingErrors;

            var grammarErrorsList = CorrectionResult.GrammarErrors;

            // Absolute offset of the current sentence's first character in the composition text.
            var lineStartOffset = 0;

            // number labels the markers in the text and allErrorNumber labels the tips; both rise
            // once per shown error, so they stay in step across sentences.
            var number = 1;

            var allErrorNumber = 1;

            foreach (var text in paragraphs)
            {
                // An empty piece returns from the method, so no later sentence is added.
                if (string.IsNullOrEmpty(text))
                {
                    lineStartOffset += text.Length;

                    return;
                }

                var lineEndOffset = text.Insert(text.Length, ". ");

                var lineLength = lineEndOffset.Length;

                // Only the first list in SpellingErrors is used; a spelling error belongs to this
                // sentence when its start lies inside it.
                var spellingErrors = spellingErrorsList?.FirstOrDefault()?.Where(x =>
                        x.StartOffset >= lineStartOffset && x.StartOffset < lineStartOffset + lineLength)
                    .ToList();

                // A grammar error must both start and end inside the sentence.
                var grammarErrors = grammarErrorsList?.FirstOrDefault()?.Where(x =>
                    x.FromX >= lineStartOffset && x.ToX < lineStartOffset + lineLength).ToList();

                if (spellingErrors != null && spellingErrors.Any() || grammarErrors != null && grammarErrors.Any())
                {
                    // After merging, errors sharing a start offset are reduced to the first one in
                    // the merged order.
                    var errors = GetAllErrors(spellingErrors, grammarErrors).Distinct(new ErrorComparer()).ToList();

                    // Offset inside the sentence where the text not yet emitted begins.
                    var startOffset = 0;

                    var errorCount = 0;

                    var runs = new List<Run>();

                    foreach (var error in errors.ToList())
                    {
                        // The text before each error is taken relative to the sentence.
                        // startOffset holds the end of the previous error, so errors must be
                        // sorted, and an error starting inside the previous one is dropped.
                        if (error.StartOffset - lineStartOffset < startOffset)
                        {
                            errors.Remove(error);

                            continue;
                        }

                        var headerContext = lineEndOffset.Substring(startOffset, error.StartOffset - lineStartOffset - startOffset);

                        // Leading spaces from a replaced separator or after the previous period
                        // are trimmed only from the first piece.
                        if (startOffset == 0)
                        {
                            headerContext = headerContext.TrimStart();
                        }

                        runs.Add(new Run(headerContext));

                        // For example, the third error overall gets the marker U+2462 followed by
                        // a space.
                        runs.Add(new Run(GetCircleNumber(number++) + " ") {Foreground = Brushes.Red});

                        errorCount++;

                        // The erroneous text itself is cut out using offsets made relative to the
                        // sentence.
                        runs.Add(new Run(lineEndOffset.Substring(error.StartOffset - lineStartOffset, error.EndOffset - error.StartOffset))
                        {
                            TextDecorations = TextDecorations.Underline,
                            Foreground = Brushes.Red
                        });


                        startOffset = error.EndOffset - lineStartOffset;
                    }

                    // Whatever follows the last error, including the restored ". ", closes the
                    // sentence.
                    runs.Add(new Run(lineEndOffset.Substring(startOffset)));

                    GeneralPanel.Children.Add(CreateRichTextBox(runs));

                    var outer = CreateOuterStackPanel();

                    var inner = CreateInnerStackPanel();

                    // Dropped errors were removed from the list above, so the first errorCount
                    // entries are exactly the errors that got markers, in the same order.
                    for (var i = 0; i < errorCount; i++)
                    {
                        var error = errors[i];

                        // Spelling tips show only the suggested word; grammar tips also carry the
                        // explanation.
                        if (error.ErrorType == ErrorType.SpellingError)
                        {
                            inner.Children.Add(new CorrectionTipControl(allErrorNumber++,
                                Lang.Get("Lang.CompositionResult.SpellErrorTip") + error.Correct));
                        }
                        else
                        {
                            inner.Children.Add(new CorrectionTipControl(allErrorNumber++,
                                Lang.Get("Lang.CompositionResult.GrammerErrorTip") + error.ErrorAnalyze,
                                error.Correct));
                        }
                    }

                    outer.Children.Add(inner);

                    GeneralPanel.Children.Add(outer);
                }
                else
                {
                    // Sentences without errors are shown as plain text with leading spaces
                    // trimmed.
                    lineEndOffset = lineEndOffset.TrimStart();

                    GeneralPanel.Children.Add(CreateRichTextBox(new List<Run> { new Run(lineEndOffset)}));
                }

                // The next sentence starts right after this one and its restored ". ".
                lineStartOffset += lineLength;
            }
        }

        private StackPanel CreateInnerStackPanel()
        {
            return new StackPanel()
            {
                Width = 1090,
                Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xFA, 0xFA, 0xFA)),
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0,10, 0, 16)
            };
        }

        /// <summary>
        /// Merges the two lists by start offset. The result is ordered only if each input is. On
        /// equal starts the grammar error comes first, so after Distinct it is the one kept. A null
        /// list has a null count, the lifted comparison is then false, and that list adds nothing.
        /// </summary>
        private List<CorrectionErrors> GetAllErrors(List<SpellingError> spellingErrors, List<GrammarError> grammarErrors)
        {
            var result = new List<CorrectionErrors>();

            var spellingCount = spellingErrors?.Count;

            var grammarCount = grammarErrors?.Count;

            var sIndex = 0;

            var gIndex = 0;

            while (sIndex < spellingCount && gIndex < grammarCount)
            {
                if (spellingErrors[sIndex].StartOffset < grammarErrors[gIndex].FromX)
                {
                    result.Add(CreateBySpellingError(spellingErrors[sIndex]));

                    sIndex++;
                }
                else
                {

                    result.Add(CreateByGrammerError(grammarErrors[gIndex]));

                    gIndex++;
                } 
            }

            while (sIndex < spellingCount)
            {
                result.Add(CreateBySpellingError(spellingErrors[sIndex]));

                sIndex++;
            }

            while (gIndex < grammarCount)
            {
                result.Add(CreateByGrammerError(grammarErrors[gIndex]));

                gIndex++;
            }

            return result;
        }

        /// <summary>
        /// Only the first suggestion is kept; with no suggestions Correct is null.
        /// </summary>
        private CorrectionErrors CreateBySpellingError(SpellingError spellingError)
        {
            return new CorrectionErrors
            {
                Correct = spellingError.Correct.FirstOrDefault(),

                EndOffset = spellingError.EndOffset,

                StartOffset = spellingError.StartOffset,

                ErrorType = ErrorType.SpellingError
            };
        }

        /// <summary>
        /// Grammar offsets FromX and ToX become the common start and end.
        /// </summary>
        private CorrectionErrors CreateByGrammerError(GrammarError grammarError)
        {
            return new CorrectionErrors
            {
                Correct = grammarError.Replacements.FirstOrDefault(),

                EndOffset = grammarError.ToX,

                StartOffset = grammarError.FromX,

                ErrorAnalyze = grammarError.Explanation,

                ErrorType = ErrorType.GrammerError
            };
        }

        /// <summary>
        /// Maps 1 to U+2460 and each next number to the next character.
        /// </summary>
        private static string GetCircleNumber(int num)
        {
            return (Convert.ToChar(0x2460 + num - 1)).ToString();
        }

        private StackPanel CreateOuterStackPanel()
        {
            return new StackPanel
            {
                Width = 1090,
                Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xFA, 0xFA, 0xFA)),
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 12, 0, 24)
            };
        }

        /// <summary>
        /// Each sentence gets its own read-only box that ignores hit testing, so it cannot take
        /// focus or be edited.
        /// </summary>
        private RichTextBox CreateRichTextBox(List<Run> runs)
        {
            var contextParagraph = new Paragraph
            {
                FontSize = 30,

                TextAlignment = TextAlignment.Left
            };

            runs.ForEach(run => { contextParagraph.Inlines.Add(run); });

            return new RichTextBox
            {
                FontFamily = new FontFamily("Arial"),

                IsHitTestVisible = false,

                BorderThickness = new Thickness(0),

                Document = new FlowDocument(contextParagraph) {FlowDirection = FlowDirection.LeftToRight},

                IsReadOnly = true,
            };
        }

        /// <summary>
        /// The point starts 71 units straight above the centre (76, 76) and is turned in proportion
        /// to the rounded score: 100 maps to 360 degrees. For example, a score of 24.6 rounds to 25
        /// and gives an angle of 90 degrees for MathUtility.GetRotateVector.
        /// </summary>
        private void CalculateScorePoint(double essayScore)
        {
            const double originalX = 76f;

            const double originalY = 76f;

            var originPoint = new Point(originalX, originalY);

            var startPoint = new Point() {X = originalX, Y = 5};

            var originalVector = startPoint - originPoint;

            var roundScore = Math.Round(essayScore);

            var angle = roundScore / 100d * 360d;

            var targetVector = MathUtility.GetRotateVector(originalVector, angle);

            ScorePoint = targetVector + originPoint;
        }

        private void ViewDetailButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens a temporary undo branch that ReturnButton_OnClick closes.
            EC.UndoRedo.BeginTempBranch(302);

            // The query is lazy; its ink is copied into _generalPageInks before anything is
            // removed from the slide.
            var generalInkCollection = EC.BoardApi.CurrentSlide.Elements.OfType<Ink>();

            _generalPageInks.Clear();

            foreach (var ink in generalInkCollection)
            {
                _generalPageInks.Add(ink);
            }

            if (generalInkCollection.Any())
            {
                EC.BoardApi.CurrentSlide.Remove(generalInkCollection);
            }

            // Ink drawn on the details grid earlier is put back.
            if (_detailPageInks != null && _detailPageInks.Any())
            {
                EC.BoardApi.CurrentSlide.Add(_detailPageInks);
            }

            DetailsGrid.Visibility = Visibility.Visible;

            _showDetailStoryboard.Begin();
        }

        /// <summary>
        /// Mirror of ViewDetailButton_OnClick: it saves the details ink, restores the general ink
        /// and plays the hide animation, whose completion collapses the grid.
        /// </summary>
        private void ReturnButton_OnClick(object sender, RoutedEventArgs e)
        {
            EC.UndoRedo.EndTempBranch();

            var detailInkCollection = EC.BoardApi.CurrentSlide.Elements.OfType<Ink>();

            _detailPageInks.Clear();

            foreach (var ink in detailInkCollection)
            {
                _detailPageInks.Add(ink);
            }

            if (detailInkCollection.Any())
            {
                EC.BoardApi.CurrentSlide.Remove(detailInkCollection);
            }

            if (_generalPageInks != null && _generalPageInks.Any())
            {
                EC.BoardApi.CurrentSlide.Add(_generalPageInks);
            }

            _hideDetailStoryboard.Begin();
        }

        private Storyboard _showDetailStoryboard;

        private Storyboard _hideDetailStoryboard;

        private const string ParagraphSeparator = "##$$##";

        private CorrectionResult _correctionResult;

        private string _compositionText;

        private string _compositionTitle;

        private Point _scorePoint;

        private bool _isLoaded;

        /// <summary>
        /// Each list holds the ink of the view that is not currently shown.
        /// </summary>
        private readonly List<Ink> _generalPageInks = new List<Ink>();

        private readonly List<Ink> _detailPageInks = new List<Ink>();
    }

    /// <summary>
    /// Common form for both error kinds. Offsets are absolute positions in the composition text,
    /// and the end is exclusive, since the length is EndOffset minus StartOffset.
    /// </summary>
    internal class CorrectionErrors
    {
        internal int StartOffset { get; set; }

        internal int EndOffset { get; set; }

        internal ErrorType ErrorType { get; set; }

        internal string Correct { get; set; }

        internal string ErrorAnalyze { get; set; }
    }

    /// <summary>
    /// Two errors count as equal when they start at the same offset, whatever their kind. The
    /// constant hash code agrees with that equality.
    /// </summary>
    internal class ErrorComparer : IEqualityComparer<CorrectionErrors>
    {
        public bool Equals(CorrectionErrors x, CorrectionErrors y)
        {
            return x?.StartOffset == y?.StartOffset;
        }

        public int GetHashCode(CorrectionErrors obj)
        {
            return 0;
        }
    }
}
