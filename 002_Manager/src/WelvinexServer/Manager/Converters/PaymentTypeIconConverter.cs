/*
 * Binding converter that maps a PaymentMethodType to an icon resource looked up through
 * Application.Current.FindResource.
 */
using Welvinex;
using SharedLib;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Manager.Converters
{
	public class PaymentTypeIconConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null is returned as is, so no icon is shown.
			if (value == null)
				return value;

			// A value of another type makes this cast throw.
			var type = (PaymentMethodType)value;
			switch (type)
			{
				case PaymentMethodType.Voucher:
					return Application.Current.FindResource("appbar_gift");
				case PaymentMethodType.InternetAccount:
					return Application.Current.FindResource("bank");
				case PaymentMethodType.Card:
					return Application.Current.FindResource("appbar_creditcard");
				case PaymentMethodType.Cash:
					return Application.Current.FindResource("appbar_money");
				case PaymentMethodType.CashMixed:
					return Application.Current.FindResource("appbar_money");
				// Cash, mixed cash and any type not listed all share the money icon.
				default:
					return Application.Current.FindResource("appbar_money");
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
