/*
 * Lets XAML attach a YAML language location (Source) and a culture (Culture) to an element so that
 * localized text can be previewed in the designer. A change to either property reloads the
 * language setup, but only in design mode; at run time the callback returns at once. An optional
 * debug window, switched by a static flag shared by all instances, collects trace lines about what
 * was loaded.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Localization;

namespace EasiCamera.Shell.Localizations.Yaml {
    // ReSharper disable once InconsistentNaming
    internal class DesignTimeYamlLang : DependencyObject {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(
            "Source", typeof(Uri), typeof(DesignTimeYamlLang), new PropertyMetadata(null, PropertyChangedCallback));

        public static void SetSource(DependencyObject element, Uri value) {
            element.SetValue(SourceProperty, value);
        }

        public static Uri GetSource(DependencyObject element) {
            return (Uri) element.GetValue(SourceProperty);
        }

        public Uri Source {
            get => (Uri) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly DependencyProperty CultureProperty = DependencyProperty.RegisterAttached(
            "Culture", typeof(CultureInfo), typeof(DesignTimeYamlLang), new PropertyMetadata(null, PropertyChangedCallback));

        public static void SetCulture(DependencyObject element, CultureInfo value) {
            element.SetValue(CultureProperty, value);
        }

        public static CultureInfo GetCulture(DependencyObject element) {
            return (CultureInfo) element.GetValue(CultureProperty);
        }

        public CultureInfo Culture {
            get => (CultureInfo) GetValue(CultureProperty);
            set => SetValue(CultureProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject dp, DependencyPropertyChangedEventArgs args) {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject())) {
                return;
            }
            UpdateDesignTimeLanguage(dp);
        }

        /// <summary>
        /// Instance wrapper over a static flag: setting Debug on any instance turns tracing on or
        /// off for every instance.
        /// </summary>
        public bool Debug {
            get => DebugInner;
            set => DebugInner = value;
        }

        private static bool DebugInner { get; set; }

        /// <summary>
        /// Does nothing unless Debug is on. text is a composite format string filled in from args
        /// with a CRLF appended, so literal braces in text must be doubled.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static void DebugInDesignTime(bool forceShow, string text, params object[] args) {
            if (!DebugInner) {
                return;
            }
            // A forced show only counts when a debugger is attached; otherwise output appears only
            // in design mode.
            forceShow = Debugger.IsAttached & forceShow;
            if (forceShow || DesignerProperties.GetIsInDesignMode(new DependencyObject())) {
                // The window is built lazily and rebuilt when the previous one was closed, so
                // closing it does not stop later trace lines.
                if (_designTimeWindow == null || !_designTimeWindow.IsLoaded) {
                    _designTimeWindow = new Window {
                        Title = "EasiNote 多语言设计时调试窗口",
                        Width = 320,
                        Height = 540,
                        Left = 100,
                        Top = 100,
                        Content = new TextBox {
                            VerticalContentAlignment = VerticalAlignment.Top,
                            TextAlignment = TextAlignment.Left,
                            IsReadOnly = true,
                        },
                    };
                    _designTimeWindow.Show();
                }

                ((TextBox) _designTimeWindow.Content).Text += string.Format(text + "\r\n", args);
            }
        }

        private static Window _designTimeWindow;

        public DesignTimeYamlLang() {
            // DebugInner is static and starts false, so this line only shows if Debug was already
            // set true, for example by an earlier instance.
            DebugInDesignTime(true, "设计时语言模块初始化……");
        }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private static void UpdateDesignTimeLanguage(DependencyObject dp) {
            // Removing the handler before adding it keeps repeated property changes from stacking
            // duplicate handlers on the shared Lang event.
            Lang.CurrentLanguageKeyNotFound -= OnCurrentLanguageKeyNotFound;
            Lang.CurrentLanguageKeyNotFound += OnCurrentLanguageKeyNotFound;

            var source = GetSource(dp);
            var culture = GetCulture(dp);
            if (culture != null) {
                DebugInDesignTime(false, "正在尝试设置设计时区域属性……");
                DebugInDesignTime(false, "区域：{0}", culture.Name);
                // The culture is applied before the source is added, and both steps run again on
                // every change to either property.
                Lang.Current = culture;
                DebugInDesignTime(false, "完成。");
            }

            if (source != null) {
                DebugInDesignTime(false, "正在尝试读取设计时语言……");
                // AbsolutePath is percent-escaped and is unescaped to a file path, so %20 becomes
                // a space.
                var path = Uri.UnescapeDataString(source.AbsolutePath);
                DebugInDesignTime(false, "路径：{0}", path);
                // Earlier sources are never removed, so each Source change adds one more entry to
                // Lang.Sources.
                Lang.Sources.Add(new YamlLanguageSource(path));
                DebugInDesignTime(false, "完成。");
            }

            // Probes two known keys and logs whether each one resolves, as a quick check that the
            // files were read.
            foreach (var key in new [] {
                @"Lang.Language.DisplayName",
                @"Lang.Windows.Yes",
            }) {
                if (Lang.TryGet(key, out string v)) {
                    DebugInDesignTime(false, "测试 [{0}] {1}", key, v);
                }
                else {
                    DebugInDesignTime(false, "测试 [{0}] 失败！", key);
                }
            }
        }

        private static string OnCurrentLanguageKeyNotFound(object sender, LanguageKeyNotFoundEventArgs e) {
            DebugInDesignTime(false, "测试 [{0}] 失败！", e.Key);
            // In the designer, missing keys show a fixed placeholder string instead of a blank and
            // are logged as failures.
            return "设计";
        }
    }
}
