using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WindowsBackUp.Views;

/// <summary>
/// AnimatedCounter 的交互逻辑
/// </summary>
public sealed partial class AnimatedCounter : UserControl, INotifyPropertyChanged {
    public static readonly DependencyProperty TargetValueProperty =
        DependencyProperty.Register(ResourceLookup.aup(249322156), typeof(double), typeof(AnimatedCounter),
            new PropertyMetadata(0.0));
    
    public static readonly DependencyProperty DurationProperty =
        DependencyProperty.Register(ResourceLookup.aup(249322138), typeof(Duration), typeof(AnimatedCounter),
            new PropertyMetadata(new Duration(TimeSpan.FromSeconds(1.0))));
    
    public static readonly DependencyProperty FormatStringProperty =
        DependencyProperty.Register(ResourceLookup.aup(249322123), typeof(string), typeof(AnimatedCounter),
            new PropertyMetadata(ResourceLookup.aup(249322360)));

    /// <summary>
    /// The animation runs on this property only so that WPF has something to drive. Its value is
    /// never read here. The shown number comes from the clock progress.
    /// </summary>
    public static readonly DependencyProperty AnimationTargetProperty =
        DependencyProperty.Register(ResourceLookup.aup(249322351), typeof(double), typeof(AnimatedCounter),
            new PropertyMetadata(0.0));
    
    /// <summary>
    /// This is a plain field, not a dependency property, so the TextBlock sees changes only through
    /// the PropertyChanged raised for it.
    /// </summary>
    private double currentValue;
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// 初始化 AnimatedCounter 类的新实例。
    /// </summary>
    public AnimatedCounter() {
        InitializeComponent();
        // The XAML binds to DisplayText with no source, so it resolves against this control. A
        // DataContext set on the control from outside replaces this and breaks that binding.
        DataContext = this;
    }

    /// <summary>
    /// 获取或设置目标数值
    /// </summary>
    public double TargetValue {
        get => (double)GetValue(TargetValueProperty);
        set => SetValue(TargetValueProperty, value);
    }

    /// <summary>
    /// 获取或设置动画持续时间
    /// </summary>
    public Duration Duration {
        get => (Duration)GetValue(DurationProperty);
        set => SetValue(DurationProperty, value);
    }

    /// <summary>
    /// 获取或设置显示格式字符串
    /// </summary>
    public string FormatString {
        get => (string)GetValue(FormatStringProperty);
        set => SetValue(FormatStringProperty, value);
    }

    /// <summary>
    /// 获取格式化后的显示文本
    /// </summary>
    public string DisplayText {
        get {
            // The suffix checks run in order and the first match wins. Anything else is passed to
            // double.ToString, so an invalid numeric format throws FormatException. A null
            // FormatString throws on EndsWith.
            if (FormatString.EndsWith(ResourceLookup.aup(249322339)))
                return currentValue.ToString(ResourceLookup.aup(249322330), CultureInfo.InvariantCulture) + ResourceLookup.aup(249322321);
            
            if (FormatString.EndsWith(ResourceLookup.aup(249322311)))
                return ((long)currentValue).ToString(ResourceLookup.aup(249322360), CultureInfo.InvariantCulture) + ResourceLookup.aup(249322311);
            
            if (FormatString.EndsWith(ResourceLookup.aup(249322303)))
                return ((long)currentValue).ToString(ResourceLookup.aup(249322360), CultureInfo.InvariantCulture) + ResourceLookup.aup(249322303);
            
            if (FormatString.EndsWith(ResourceLookup.aup(249322295)))
                return ((long)currentValue).ToString(ResourceLookup.aup(249322360), CultureInfo.InvariantCulture) + ResourceLookup.aup(249322295);

            // 使用标准格式
            return currentValue.ToString(FormatString, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Every call counts up from 0, whatever is shown now. Each call also attaches the handlers to
    /// a new animation. FillBehavior.Stop lets the animated property revert when it ends, so the
    /// completion handler sets the final value itself.
    /// </summary>
    public void StartAnimation() {
        var animation = new DoubleAnimation {
            From = 0.0, To = TargetValue, Duration = Duration,
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
            FillBehavior = FillBehavior.Stop
        };
        animation.CurrentTimeInvalidated += OnAnimationTimeInvalidated;
        animation.Completed += OnAnimationCompleted;

        BeginAnimation(AnimationTargetProperty, animation);
    }

    protected void RaisePropertyChanged(string? propertyName) {
        if (PropertyChanged == null) return;
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnAnimationTimeInvalidated(object? sender, EventArgs e) {
        var clock = (AnimationClock)sender!;
        if (clock.CurrentProgress.HasValue) {
            // The value is computed from clock progress rather than read from the animated
            // property. With TargetValue 200 and progress 0.25, it shows 50.
            currentValue = 0.0 + TargetValue * clock.CurrentProgress.Value;
            RaisePropertyChanged(ResourceLookup.aup(249322474));
        }
    }

    private void OnAnimationCompleted(object? sender, EventArgs e) {
        // The last tick may not land exactly on progress 1, so the exact target is forced here.
        currentValue = TargetValue;
        RaisePropertyChanged(ResourceLookup.aup(249322474));
    }
}
