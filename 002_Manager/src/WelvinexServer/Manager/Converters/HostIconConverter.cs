/*
 * Multi-value converters that choose a host's tile image and the brush behind it from eight bound
 * values, in this order: connection count, in-use, enabled, awake, powered-on and locked flags, an
 * optional icon id, and the host view model. The binding must supply the values in that order,
 * because they are read by index. Any value the binding has not yet set falls back to zero, false
 * or null. HostIconConverter returns a custom icon from the IconLocator when the id resolves, and
 * otherwise returns a named application resource chosen by power, connection and lock state.
 * HostIconBackgroundConverter colours the backdrop only when an icon id is set.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.ViewModels;
using SharedLib.Plugins;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Manager.Converters
{
	public class HostIconConverter : IMultiValueConverter
	{
		/// <summary>
		/// Resolved once from the composition container in the constructor and reused for every
		/// conversion.
		/// </summary>
		private IconLocator locator;

		public HostIconConverter()
		{
			locator = ImportComposer.Container.GetExportedValue<IconLocator>();
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Each slot is compared with UnsetValue before casting, since a binding that has
				// not resolved yet supplies that marker instead of a typed value.
				var connected = values[0] != DependencyProperty.UnsetValue ? ((int)values[0]) : 0;
				var isInUse = values[1] != DependencyProperty.UnsetValue ? ((bool)values[1]) : false;
				var isEnabled = values[2] != DependencyProperty.UnsetValue ? ((bool)values[2]) : false;
				var isAwake = values[3] != DependencyProperty.UnsetValue ? ((bool)values[3]) : false;
				var isPoweredOn = values[4] != DependencyProperty.UnsetValue ? ((bool)values[4]) : false;
				var isLocked = values[5] != DependencyProperty.UnsetValue ? ((bool)values[5]) : false;
				var iconId = values[6] != DependencyProperty.UnsetValue ? ((int?)values[6]) : null;
				// True only when the eighth value is a computer host view model; any other host,
				// or an unset value, counts as not a computer.
				var isComputer = (values[7] != DependencyProperty.UnsetValue ? ((IHostViewModel)values[7]) : null) is IHostComputerViewModel;

				Icon icon;

				if (iconId != null)
				{
					if (locator.TryGet(iconId.Value, out icon))
					{
						try
						{
							BitmapImage bitmap = new BitmapImage();
							bitmap.BeginInit();
							// The stored icon bytes are decoded from memory, and EndInit performs
							// the decode.
							bitmap.StreamSource = new MemoryStream(icon.Image);
							bitmap.EndInit();
							// Freezing makes the bitmap read-only so it can be shared across
							// threads.
							bitmap.Freeze();

							return bitmap;
						}
						catch (NotSupportedException)
						{
							// An undecodable image raises NotSupportedException here, and the
							// outer handler turns it into a null result.
							throw;
						}
					}
				}

				// Non-computer hosts skip the power check. Example: a computer that is powered on
				// with connected = 2 and not locked gets the in-use icon, while the same computer
				// when locked falls through to the locked icon below.
				if (isPoweredOn || !isComputer)
				{
					if (connected > 0 && !isLocked)
					{
						return Application.Current.Resources["icon-computer-inuse-large"];
					}
				}

				// A non-computer host with no connections shows as ready. With connections and a
				// lock, it reaches the power checks and, while its powered flag is false, gets the
				// off icon.
				if (!isComputer)
				{
					if (connected == 0)
					{
						return Application.Current.Resources["icon-computer-ready-large"];
					}
				}

				if (isPoweredOn && connected == 0 && !isLocked)
				{
					return Application.Current.Resources["icon-computer-ready-large"];
				}
				if (isPoweredOn && isLocked)
				{
					return Application.Current.Resources["icon-computer-large"];
				}
				// Any host that is not powered on and was not matched above gets the off icon.
				if (!isPoweredOn)
				{
					return Application.Current.Resources["icon-computer-off-large"];
				}
			}
			catch (NotSupportedException)
			{
			}
			return null;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Reads the same eight values as HostIconConverter and returns a state colour to sit behind a
	/// custom icon.
	/// </summary>
	public class HostIconBackgroundConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				var connected = values[0] != DependencyProperty.UnsetValue ? ((int)values[0]) : 0;
				var isInUse = values[1] != DependencyProperty.UnsetValue ? ((bool)values[1]) : false;
				var isEnabled = values[2] != DependencyProperty.UnsetValue ? ((bool)values[2]) : false;
				var isAwake = values[3] != DependencyProperty.UnsetValue ? ((bool)values[3]) : false;
				var isPoweredOn = values[4] != DependencyProperty.UnsetValue ? ((bool)values[4]) : false;
				var isLocked = values[5] != DependencyProperty.UnsetValue ? ((bool)values[5]) : false;
				var iconId = values[6] != DependencyProperty.UnsetValue ? ((int?)values[6]) : null;
				var isComputer = (values[7] != DependencyProperty.UnsetValue ? ((IHostViewModel)values[7]) : null) is IHostComputerViewModel;

				// Without an icon id the result is transparent, since the default resource icons
				// already carry their state.
				if (iconId != null)
				{
					if (isComputer)
					{
						// A computer that is powered off gets no case below and ends up
						// transparent.
						if (isPoweredOn)
						{
							if (connected > 0 && !isLocked)
							{
								return new SolidColorBrush(Colors.Red);
							}
							if (connected == 0 && !isLocked)
							{
								return new SolidColorBrush(Colors.Green);
							}
							// A locked computer gets blue whatever its connection count.
							if (isLocked)
							{
								return new SolidColorBrush(Color.FromRgb(33, 110, 213));
							}
						}
					}
					else
					{
						if (connected > 0)
						{
							return new SolidColorBrush(Colors.Red);
						}
						return new SolidColorBrush(Colors.Green);
					}
				}
				return new SolidColorBrush(Colors.Transparent);
			}
			catch (NotSupportedException)
			{
			}
			return null;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
