/*
 * Base for display toolbar buttons. The constructor derives Key from the concrete type name when
 * none is set and sets Text to the localized string for that key. It falls back to the key itself,
 * and uses the raw key in the designer. IconKey becomes "Geometry." plus the key. A change handler
 * on IsCanClickDisabled swaps the image Content for items whose icon key starts with "Image.".
 * Whether the item is shown depends on overlapping FunctionModule flags.
 */
using Sytazo.Windows.Localization;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera
{
    public abstract class DisplayToolBarItem : UiItem
    {
        public static readonly DependencyProperty IconKeyProperty =
          DependencyProperty.Register("IconKey", typeof(string), typeof(DisplayToolBarItem),
              new PropertyMetadata(null));
        public static readonly DependencyProperty IsEnabledProperty =
          DependencyProperty.Register("IsEnabled", typeof(bool), typeof(DisplayToolBarItem),
              new PropertyMetadata(true));
        public static readonly DependencyProperty VisibilityProperty =
          DependencyProperty.Register("Visibility", typeof(Visibility), typeof(DisplayToolBarItem),
              new PropertyMetadata(Visibility.Visible));

     
        /// <summary>
        /// hasSeparationLine makes InitDisplayToolBarUiItems add a SeparationLineItem after this
        /// item; itemType decides which configuration (EN5 or not) keeps the item.
        /// </summary>
        protected DisplayToolBarItem(bool hasSeparationLine = false, ItemType itemType = ItemType.UniversalItem)
        {
            HasSeparationLine = hasSeparationLine;
            ItemType = itemType;

            if (String.IsNullOrEmpty(Key))
            {
                // The pattern is plain text, so this is a substring test. For example,
                // UndoDisplayToolBarItem gives Key "Undo". A name ending in DisplayModeToolBarItem
                // does not contain this text, so it falls to the next branch:
                // AnnotateDisplayModeToolBarItem gives "Annotate".
                if (Regex.IsMatch(GetType().Name, "DisplayToolBarItem"))
                {
                    Key = GetType().Name.Replace("DisplayToolBarItem", string.Empty);
                }
                else if (Regex.IsMatch(GetType().Name, "DisplayModeToolBarItem"))
                {
                    Key = GetType().Name.Replace("DisplayModeToolBarItem", string.Empty);
                }
            }

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                SetValue(TextProperty, Key);
            }
            else
            {
                // Looks up "Lang.DisplayToolBar." plus the key, e.g. "Lang.DisplayToolBar.Undo";
                // when the lookup fails the key itself becomes the text.
                SetValue(TextProperty, Lang.TryGet($"Lang.DisplayToolBar.{Key}", out var result) ? result : Key);
            }

            // Here the key always starts with "Geometry.", so the Image branch below only applies
            // after a subclass reassigns IconKey to an "Image." key.
            IconKey = "Geometry." + Key;

            // This is a second handler on the same property; UiItem's constructor already
            // registered one that parks or restores the Command.
            DependencyPropertyDescriptor.FromProperty(IsCanClickDisabledProperty, typeof(RichTextBox)).AddValueChanged(this, (s, e) =>
            {
                // Acts only when Content is already set and the icon key starts with "Image.";
                // other items keep their Content unchanged.
                if (IconKey.IndexOf("Image.", StringComparison.InvariantCulture) == 0 && this.Content != null)
                {
                    if (IsCanClickDisabled)
                    {
                        // Replace changes every dot, so "Image.Camera" looks up "Image.UnCamera".
                        // FindResource throws when no such resource exists, and the Source is null
                        // when the resource is not a DrawingImage.
                        Content = new Image()
                        {
                            Source = Application.Current.FindResource(IconKey.Replace(".", ".Un")) as System.Windows.Media.DrawingImage
                        };
                    }
                    else
                    {
                        Content = new Image()
                        {
                            Source = Application.Current.FindResource(IconKey) as System.Windows.Media.DrawingImage
                        };
                    }

                }
            });
        }

        /// <summary>
        /// Bitwise flag overlap: the item shows when it shares at least one FunctionModule bit with
        /// the argument.
        /// </summary>
        public override bool IsShowUiItem(FunctionModule functionModule)
        {
            return (FunctionModule & functionModule) != 0;
        }

        /// <summary>
        /// 是否含分割线
        /// </summary>
        public bool HasSeparationLine { get; protected set; }

        public string IconKey
        {
            get => (string)GetValue(IconKeyProperty);
            set => SetValue(IconKeyProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }
    }
}
