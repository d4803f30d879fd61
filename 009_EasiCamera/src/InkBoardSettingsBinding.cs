/*
 * A XAML markup extension that binds a property path to the board's InkBoardSettings. Each use
 * builds a new Binding whose source is the settings object returned by the board when the value is
 * provided, with an optional converter.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace EasiCamera
{
    /// <summary>
    /// Bind to Ink board settings.
    /// 请不要在 Windows C# 里直接用，要经过 EC 类型隔离层
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class InkBoardSettingsBinding : MarkupExtension
    {
        private readonly string _path;

        public InkBoardSettingsBinding(string path) {
            _path = path;
        }

        private IBoardService BoardApi {
            get { return EC.BoardApi; }
        }

        public IValueConverter Converter { get; set; }

        /// <summary>
        /// The source is resolved when XAML asks for the value, so EC.BoardApi must already be
        /// available at that point.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            var b = new Binding(_path);
            if (Converter != null) {
                b.Converter = Converter;
            }

            b.Source = BoardApi.Board.GetSettings<InkBoardSettings>();
            return b.ProvideValue(serviceProvider);
        }
    }
}
