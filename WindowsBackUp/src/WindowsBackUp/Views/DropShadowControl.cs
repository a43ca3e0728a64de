/*
 * A content control that holds the settings of a drop shadow (visibility, color, opacity, blur
 * radius, depth, direction) plus a corner radius as dependency properties. It draws nothing
 * itself; styles, templates and bindings read and set these values, and each can be overridden per
 * instance or through a style. Each CLR property only wraps GetValue and SetValue on its
 * registered field.
 */
namespace WindowsBackUp.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public sealed class DropShadowControl : ContentControl
    {
        /// <summary>
        /// Parsed once when the type is initialised; a string that ColorConverter cannot read would
        /// make that initialisation throw and leave the control unusable.
        /// </summary>
        public static readonly Color DefaultShadowColor = (Color)ColorConverter.ConvertFromString(StringResources.eco(1379991747));
        public static readonly DependencyProperty ShowShadowProperty = DependencyProperty.Register(StringResources.eco(1379991757),
            typeof(bool), typeof(DropShadowControl),
            new PropertyMetadata(true));
        /// <summary>
        /// new CornerRadius() is zero on all four corners, so corners are square until a value is
        /// set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(StringResources.eco(1379991804),
            typeof(CornerRadius), typeof(DropShadowControl),
            new PropertyMetadata(new CornerRadius()));
        /// <summary>
        /// No validation callback is registered, so any double, including one outside 0 to 1, is
        /// stored as given.
        /// </summary>
        public static readonly DependencyProperty ShadowOpacityProperty = DependencyProperty.Register(StringResources.eco(1379991697),
            typeof(double), typeof(DropShadowControl),
            new PropertyMetadata(0.1));
        /// <summary>
        /// DefaultShadowColor must stay declared above this field: static initialisers run in text
        /// order, and moving it below would register default(Color), all channels zero, as the
        /// default.
        /// </summary>
        public static readonly DependencyProperty ShadowColorProperty = DependencyProperty.Register(StringResources.eco(1379991685),
            typeof(Color),
            typeof(DropShadowControl),
            new PropertyMetadata(DefaultShadowColor));
        public static readonly DependencyProperty ShadowBlurRadiusProperty = DependencyProperty.Register(StringResources.eco(1379991739),
            typeof(double), typeof(DropShadowControl),
            new PropertyMetadata(18.0));
        /// <summary>
        /// Like the other double defaults, 1.0 is written as a double literal; an int literal such
        /// as 1 would make registration throw, since a PropertyMetadata default must match the
        /// property type.
        /// </summary>
        public static
            readonly DependencyProperty ShadowDepthProperty = DependencyProperty.Register(StringResources.eco(1379991724), typeof
                (double), typeof(DropShadowControl),
            new PropertyMetadata(1.0));
        public static
            readonly DependencyProperty ShadowDirectionProperty = DependencyProperty.Register(StringResources.eco(1379991618), typeof
                (double), typeof(DropShadowControl),
            new PropertyMetadata(315.0));
        public bool ShowShadow
        {
            get
            {
                return (bool)GetValue(ShowShadowProperty);
            }
            set
            {
                this.SetValue(ShowShadowProperty, value);
            }
        }

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                this.SetValue(CornerRadiusProperty, value);
            }
        }

        public double ShadowOpacity
        {
            get
            {
                return (double)GetValue(ShadowOpacityProperty);
            }
            set
            {
                this.SetValue(ShadowOpacityProperty, value);
            }
        }

        public Color ShadowColor
        {
            get
            {
                return (Color)GetValue(ShadowColorProperty);
            }
            set
            {
                this.SetValue(ShadowColorProperty, value);
            }
        }

        public double ShadowBlurRadius
        {
            get
            {
                return (double)GetValue(ShadowBlurRadiusProperty);
            }
            set
            {
                this.SetValue(ShadowBlurRadiusProperty, value);
            }
        }

        public double ShadowDepth
        {
            get
            {
                return (double)GetValue(ShadowDepthProperty);
            }
            set
            {
                this.SetValue(ShadowDepthProperty, value);
            }
        }

        public double ShadowDirection
        {
            get
            {
                return (double)GetValue(ShadowDirectionProperty);
            }
            set
            {
                this.SetValue(ShadowDirectionProperty, value);
            }
        }
    }
}
