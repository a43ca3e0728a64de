/*
 * A templated control that shows four backup figures (task count, last backup time, total size,
 * archive count) as strings and tracks whether the pointer is over it. Its static constructor
 * registers all six dependency properties and points the default style key at its own type, so its
 * look comes from a theme style keyed by StatTile. Callers format the figures before setting them,
 * and the control never parses them. Mouse enter and leave drive the two boolean flags, which the
 * template can bind to for hover and tooltip display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WindowsBackUp.Views
{
    public sealed class StatTile : Control
    {
        /// <summary>
        /// Runs once before the type is first used. The readonly property fields have no
        /// initializers, so this is the only place they are assigned, and every accessor below
        /// depends on it having run.
        /// </summary>
        static StatTile()
        {
            #region Dependency Properties
            // The four string figures share one default value, so an unset tile shows the same
            // placeholder in every slot.
            TotalMissionsProperty = DependencyProperty.Register(StringResources.eco(1380005989), typeof(string),
                typeof(StatTile), new
                    PropertyMetadata(StringResources.eco(1380005913)));
            LastBackupTimeProperty = DependencyProperty.Register(StringResources.eco(1380005894), typeof(string),
                typeof(StatTile), new
                    PropertyMetadata(StringResources.eco(1380005913)));
            TotalSizeProperty = DependencyProperty.Register(StringResources.eco(1380005945), typeof(string),
                typeof(StatTile), new
                    PropertyMetadata(StringResources.eco(1380005913)));
            ArchiveCountProperty = DependencyProperty.Register(StringResources.eco(1380005929), typeof(string),
                typeof(StatTile), new
                    PropertyMetadata(StringResources.eco(1380005913)));
            IsHoveredProperty = DependencyProperty.Register(StringResources.eco(1380006366), typeof(Boolean),
                typeof(StatTile), new
                    PropertyMetadata(false));
            ShowTooltipProperty = DependencyProperty.Register(StringResources.eco(1380006350), typeof(Boolean),
                typeof(StatTile), new
                    PropertyMetadata(false));
            #endregion

            // Without this override, WPF keeps looking up the base class's style instead of one
            // keyed by StatTile.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StatTile), new
                FrameworkPropertyMetadata(typeof(StatTile)));
        }

        public static readonly DependencyProperty TotalMissionsProperty;
        public string TotalMissions
        {
            set
            {
                SetValue(TotalMissionsProperty, value);
            }
            get
            {
                return (string)(GetValue(TotalMissionsProperty));
            }
        }

        public static readonly DependencyProperty LastBackupTimeProperty;
        public string LastBackupTime
        {
            set
            {
                SetValue(LastBackupTimeProperty, value);
            }
            get
            {
                return (string)(GetValue(LastBackupTimeProperty));
            }
        }

        public static readonly DependencyProperty TotalSizeProperty;
        public string TotalSize
        {
            set
            {
                SetValue(TotalSizeProperty, value);
            }
            get
            {
                return (string)(GetValue(TotalSizeProperty));
            }
        }

        public static readonly DependencyProperty ArchiveCountProperty;
        public string ArchiveCount
        {
            set
            {
                SetValue(ArchiveCountProperty, value);
            }
            get
            {
                return (string)(GetValue(ArchiveCountProperty));
            }
        }

        public static readonly DependencyProperty IsHoveredProperty;
        public bool IsHovered
        {
            set
            {
                SetValue(IsHoveredProperty, value);
            }
            get
            {
                return (bool)(GetValue(IsHoveredProperty));
            }
        }

        public static readonly DependencyProperty ShowTooltipProperty;
        public bool ShowTooltip
        {
            set
            {
                SetValue(ShowTooltipProperty, value);
            }
            get
            {
                return (bool)(GetValue(ShowTooltipProperty));
            }
        }

        protected override void OnMouseEnter(MouseEventArgs args)
        {
            base.OnMouseEnter(args);
            // Both flags are always set together, here and on leave, so a binding may use either;
            // they stay true until the pointer leaves or a caller sets them.
            IsHovered = true;
            ShowTooltip = true;
        }

        protected override void OnMouseLeave(MouseEventArgs args)
        {
            base.OnMouseLeave(args);
            IsHovered = false;
            ShowTooltip = false;
        }
    }
}
