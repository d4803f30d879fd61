using System;
using System.Windows.Data;
using System.Windows.Markup;
using Sytazo.Paint;

namespace EasiCamera
{
    /// <summary>
    /// Binds markup to the board state, with an optional converter.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    [Obsolete("请使用 InkBoardSettingsBinding")]
    public class BoardStateBinding : MarkupExtension
    {
        private readonly string _path;

        /// <summary>
        ///     Constructor with binding path
        /// </summary>
        /// <param name="path">Path to bind to</param>
        public BoardStateBinding(string path)
        {
            _path = path;
        }

        /// <summary>
        ///     Sets or gets a custom value converter that will be applied to the binding.
        /// </summary>
        public IValueConverter Converter { get; set; }

        /// <summary>
        ///  Returns the value provided by a binding to the given path on the board state.
        /// </summary>
        /// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
        /// <returns>
        ///    The value provided by the System.Windows.Data.Binding.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new Binding(_path);

            if (Converter != null)
            {
                binding.Converter = Converter;
            }

            // The source is chosen once, when the markup is applied. If no board exists then, the
            // binding keeps a null source and does not pick up a board created later.
            if (EC.BoardApi.Board != null)
            {
                binding.Source = EC.BoardApi.State;
            }
            else
            {
                binding.Source = null;
            }

            return binding.ProvideValue(serviceProvider);
        }
    }
}
