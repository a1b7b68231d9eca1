/*
 * Canvas that reports the extent of its children as its desired size, where a plain Canvas reports
 * none, so an enclosing ScrollViewer has something to scroll.
 */
namespace Manager.Views
{
	using System;
	using System.Windows;
	using System.Windows.Controls;

	public class ScrollableCanvasControl : Canvas
	{
		#region Constructors
		static ScrollableCanvasControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollableCanvasControl), new FrameworkPropertyMetadata(typeof(ScrollableCanvasControl)));
		}

		public ScrollableCanvasControl()
		{
		}
		#endregion

		#region Overrides
		/// <summary>
		/// An unset Top or Left (NaN) counts as 0; a child at Left 100 with a desired width of 50
		/// makes the width at least 150.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			double bottom = 0;
			double right = 0;

			foreach (object child in this.Children)
			{
				var element = child as FrameworkElement;
				if (element != null)
				{
					element.Measure(constraint);
					double top = Canvas.GetTop(element);
					double left = Canvas.GetLeft(element);
					bottom = Math.Max(bottom, (double.IsNaN(top) ? 0 : top) + element.DesiredSize.Height);
					right = Math.Max(right, (double.IsNaN(left) ? 0 : left) + element.DesiredSize.Width);
				}
			}

			return new Size(right, bottom);
		}
		#endregion
	}
}
