/*
 * An attached flag that, when set to true on an element, gives that element right-to-left flow if
 * the static IsArab switch is on and left-to-right flow otherwise.
 */
using System.ComponentModel;
using System.Windows;

namespace WindowsBackUp.AttachProperty
{
	public static class ArabAttachProperty
	{
		public static bool GetAttachArab(DependencyObject obj)
		{
			return (bool)obj.GetValue(ArabAttachProperty.AttachArabProperty);
		}

		public static void SetAttachArab(DependencyObject obj, bool value)
		{
			obj.SetValue(ArabAttachProperty.AttachArabProperty, value);
		}

		private static void OnAttachArabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			bool flag = DesignerProperties.GetIsInDesignMode(d);
			if (flag)
			{
				return;
			}
			bool flag3 = (bool)e.NewValue;
			bool flag4 = flag3;
			// Only a true value has an effect; setting the flag to false leaves FlowDirection as
			// it was, and the element must be a FrameworkElement or the cast throws.
			if (flag4)
			{
				((FrameworkElement)d).FlowDirection = (ArabAttachProperty.IsArab ? FlowDirection.RightToLeft : FlowDirection.LeftToRight);
			}
		}

		public static readonly DependencyProperty AttachArabProperty = DependencyProperty.RegisterAttached("AttachArab", typeof(bool), typeof(ArabAttachProperty), new PropertyMetadata(false, new PropertyChangedCallback(ArabAttachProperty.OnAttachArabChanged)));

		private static bool isArab = false;

		/// <summary>
		/// This is read only when an element's flag changes, so changing it later does not update
		/// elements that are already set.
		/// </summary>
		public static bool IsArab
		{
			get
			{
				return ArabAttachProperty.isArab;
			}
			set
			{
				ArabAttachProperty.isArab = value;
			}
		}
	}
}
