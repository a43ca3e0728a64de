/*
 * Holds a corner radius that styles and templates can read from an element; nothing in this class
 * draws it.
 */
using System.Windows;

namespace WindowsBackUp.AttachProperty
{
	/// <summary>
	/// 用于设置Button.CornerRadius的属性
	/// </summary>
	public class CommonControlAttribute
	{
		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static CornerRadius GetBtnCornerRadius(DependencyObject obj)
		{
			return (CornerRadius)obj.GetValue(CommonControlAttribute.BtnCornerRadiusProperty);
		}

		public static void SetBtnCornerRadius(DependencyObject obj, CornerRadius value)
		{
			obj.SetValue(CommonControlAttribute.BtnCornerRadiusProperty, value);
		}

		/// <summary>
		/// Inherits lets one value set on a container reach every descendant, and AffectsRender
		/// redraws the element on change; the default is zero on all corners.
		/// </summary>
		public static readonly DependencyProperty BtnCornerRadiusProperty = DependencyProperty.RegisterAttached("BtnCornerRadius", typeof(CornerRadius), typeof(CommonControlAttribute), new FrameworkPropertyMetadata(default(CornerRadius), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
	}
}
