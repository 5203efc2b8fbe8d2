using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using LANLAREL.NotificationAlert.Views;


namespace LANLAREL.NotificationCenter.Win8.Controls
{
    /// <summary>
    /// Header button whose look comes from a style chosen by WindowHeaderButtonType, with brush,
    /// icon and hit-area values for that style to bind to.
    /// </summary>
    internal class Torritix_WindowHeaderButton : Button
    {
        /// <summary>
        /// Every tested point is reported as a hit on the button itself, so transparent or empty
        /// parts of the template still take clicks.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }


        #region HoverForegroundProperty

        /// <summary>Brush to apply to the header text/content on mouseover.</summary>
        public static readonly DependencyProperty HoverForegroundProperty =
                               DependencyProperty.Register("HoverForeground",
                               typeof(Brush), typeof(Torritix_WindowHeaderButton),
                               new FrameworkPropertyMetadata((Brush)null,
                                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Brush to apply to the header text/content on mouseover.</summary>
        public Brush HoverForeground
        {
            // Null by default; the brush takes effect only where a style or template binds to it.
            get { return (Brush)GetValue(HoverForegroundProperty); }
            set { SetValue(HoverForegroundProperty, value); }
        }

        #endregion


        #region HoverBackgroundProperty

        /// <summary>Brush to apply to the header background on mouseover.</summary>
        public static readonly DependencyProperty HoverBackgroundProperty =
                               DependencyProperty.Register("HoverBackground",
                               typeof(Brush), typeof(Torritix_WindowHeaderButton),
                               new FrameworkPropertyMetadata((Brush)null,
                                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Brush to apply to the header background on mouseover.</summary>
        public Brush HoverBackground
        {
            get { return (Brush)GetValue(HoverBackgroundProperty); }
            set { SetValue(HoverBackgroundProperty, value); }
        }

        #endregion

        #region PressForegroundProperty

        /// <summary>Brush to apply to the header text/content on mouse down.</summary>
        public static readonly DependencyProperty PressForegroundProperty =
                               DependencyProperty.Register("PressForeground",
                               typeof(Brush), typeof(Torritix_WindowHeaderButton),
                               new FrameworkPropertyMetadata((Brush)null,
                                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Brush to apply to the header text/content on mouse down.</summary>
        public Brush PressForeground
        {
            get { return (Brush)GetValue(PressForegroundProperty); }
            set { SetValue(PressForegroundProperty, value); }
        }

        #endregion

        #region PressBackgroundProperty

        /// <summary>Brush to apply to the header background on mouse down.</summary>
        public static readonly DependencyProperty PressBackgroundProperty =
                               DependencyProperty.Register("PressBackground",
                               typeof(Brush), typeof(Torritix_WindowHeaderButton),
                               new FrameworkPropertyMetadata((Brush)null,
                                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Brush to apply to the header background on mouse down.</summary>
        public Brush PressBackground
        {
            get { return (Brush)GetValue(PressBackgroundProperty); }
            set { SetValue(PressBackgroundProperty, value); }
        }

        #endregion


        #region HitAreaHeightProperty

        /// <summary>Provides a more negotiable hit area than just
        /// the rendered height of the icon.</summary>
        public static readonly DependencyProperty HitAreaHeightProperty =
        DependencyProperty.Register(
        "HitAreaHeight", typeof(double), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata(0.0));

        /// <summary>Provides a more negotiable hit area than just
        /// the rendered height of the icon.</summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(LengthConverter))]
        public double HitAreaHeight
        {
            // Zero by default; this value affects hit testing only through a template that uses
            // it, because HitTestCore ignores it.
            get { return (double)GetValue(HitAreaHeightProperty); }
            set { SetValue(HitAreaHeightProperty, value); }
        }

        #endregion

        #region HitAreaWidthProperty

        /// <summary>Provides a more negotiable hit area than just
        /// the rendered width of the icon.</summary>
        public static readonly DependencyProperty HitAreaWidthProperty =
        DependencyProperty.Register(
        "HitAreaWidth", typeof(double), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata(0.0));

        /// <summary>Provides a more negotiable hit area than just
        /// the rendered width of the icon.</summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(LengthConverter))]
        public double HitAreaWidth
        {
            get { return (double)GetValue(HitAreaWidthProperty); }
            set { SetValue(HitAreaWidthProperty, value); }
        }

        #endregion



        #region IconProperty

        /// <summary>The icon geometry to display in the button.</summary>
        public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(
        "Icon", typeof(Geometry), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata((Geometry)null));

        /// <summary>The icon geometry to display in the button.</summary>
        public Geometry Icon
        {
            // Null by default, so no icon is drawn until a geometry is set.
            get { return (Geometry)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        #endregion

        #region IconHeightProperty

        /// <summary>The height of the Icon within the button.</summary>
        public static readonly DependencyProperty IconHeightProperty =
        DependencyProperty.Register(
        "IconHeight", typeof(double), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata(0.0));

        /// <summary>The height of the Icon within the button.</summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(LengthConverter))]
        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        #endregion

        #region IconWidthProperty

        /// <summary>The Width of the Icon within the button.</summary>
        public static readonly DependencyProperty IconWidthProperty =
        DependencyProperty.Register(
        "IconWidth", typeof(double), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata(0.0));

        /// <summary>The Width of the Icon within the button.</summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(LengthConverter))]
        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        #endregion

        #region IconStretchProperty

        /// <summary>The stretch of the Icon within the button.</summary>
        public static readonly DependencyProperty IconStretchProperty =
        DependencyProperty.Register(
        "IconStretch", typeof(Stretch), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata(Stretch.Uniform));

        /// <summary>The stretch of the Icon within the button.</summary>
        public Stretch IconStretch
        {
            // Uniform by default, which keeps the icon's aspect ratio inside IconWidth by
            // IconHeight.
            get { return (Stretch)GetValue(IconStretchProperty); }
            set { SetValue(IconStretchProperty, value); }
        }

        #endregion



        #region HasTextProperty

        /// <summary>Is true when Text is not string.Empty or null.</summary>
        public static readonly DependencyProperty HasTextProperty =
        DependencyProperty.Register(
        "HasText", typeof(bool), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata(false));

        /// <summary>Is true when Text is not string.Empty or null.</summary>
        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
            private set { SetValue(HasTextProperty, value); }
        }

        #endregion

        #region TextProperty

        /// <summary>The Text to display in the button.</summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(
        "Text", typeof(string), typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata((string)null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(TextChanged)));

        /// <summary>Called when the Text property has changed. Updates HasText.</summary>
        private static void TextChanged(DependencyObject instance,
                                        DependencyPropertyChangedEventArgs args)
        {
            // The callback is static and shared by all instances, so it acts only when the sender
            // is this button type.
            var button = instance as Torritix_WindowHeaderButton;

            if (button != null)
            {
                // HasText is derived here and has a private setter, so it always follows Text and
                // cannot be set from outside.
                button.HasText = !string.IsNullOrEmpty(button.Text);
            }
        }

        /// <summary>The Text to display in the WindowHeaderButton.</summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        #region WindowHeaderButtonTypeProperty
        /// <summary>The WindowHeaderButtonType, which indicate the style to display in the button.</summary>
        public static readonly DependencyProperty WindowHeaderButtonTypeProperty =
        DependencyProperty.Register(
        "WindowHeaderButtonType", typeof(TorritixWindowHeaderButtonType),
        typeof(Torritix_WindowHeaderButton),
        new FrameworkPropertyMetadata(TorritixWindowHeaderButtonType.Light,
            FrameworkPropertyMetadataOptions.AffectsRender,
            new PropertyChangedCallback(ButtonTypeChanged)));

        /// <summary>Called when the ButtonType property has changed. Updates Style.</summary>
        private static void ButtonTypeChanged(DependencyObject instance,
                                        DependencyPropertyChangedEventArgs args)
        {
            // Runs only when the value changes. A button left at the Light default never reaches
            // this callback, so its style is not set by this path.
            var button = instance as Torritix_WindowHeaderButton;

            if (button != null)
            {
                switch (button.WindowHeaderButtonType)
                {
                    // Custom keeps whatever Style the button already has.
                    case TorritixWindowHeaderButtonType.Custom:
                        break;
                    case TorritixWindowHeaderButtonType.Blue:
                        // TryFindResource returns null when the key is missing, and "as Style"
                        // also gives null for a resource of another type; either way the button's
                        // Style is cleared.
                        button.Style =
                            Application.Current.TryFindResource(
                                "ClarityBlueWindowHeaderButton")
                                as Style;
                        break;
                    case TorritixWindowHeaderButtonType.Light:
                        button.Style =
                            Application.Current.TryFindResource(
                                "ClarityLightWindowHeaderButton")
                                as Style;
                        break;
                    // Any value not listed above falls back to the Light style.
                    default:
                        button.Style =
                            Application.Current.TryFindResource(
                                "ClarityLightWindowHeaderButton")
                                as Style;
                        break;
                }
            }
        }

        /// <summary>The ButtonType, which indicate the style to display in the button.</summary>
        public TorritixWindowHeaderButtonType WindowHeaderButtonType
        {
            get { return (TorritixWindowHeaderButtonType)GetValue(WindowHeaderButtonTypeProperty); }
            set { SetValue(WindowHeaderButtonTypeProperty, value); }
        }

        #endregion

        static Torritix_WindowHeaderButton()
        {
            // Points the default style key at this type, so a theme style keyed on
            // Torritix_WindowHeaderButton applies instead of the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Torritix_WindowHeaderButton),
                new FrameworkPropertyMetadata(typeof(Torritix_WindowHeaderButton)));
        }
    }
}
