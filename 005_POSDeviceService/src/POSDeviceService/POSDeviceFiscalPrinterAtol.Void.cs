using System;
using System.Linq;
using System.Threading.Tasks;

namespace POSDeviceService
{
    public partial class POSDeviceFiscalPrinterAtol
    {
        /// <summary>
        /// Аннулирование чека: печать чека возврата прихода с позициями и оплатами чека.
        /// </summary>
        /// <param name="receipt">Аннулируемый чек.</param>
        public override ValueTask ReceiptVoidAsync(POSReceipt receipt)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException(nameof(receipt));
            }

            OperatorLogin();

            Device.setParam(Definitions.LIBFPTR_PARAM_RECEIPT_TYPE, (uint)FiscalPrinterAtolReceiptTypes.LIBFPTR_RT_SELL_RETURN);
            ThrowPosException(Device.openReceipt(), Device, true);

            try
            {
                foreach (var s in receipt.Entries)
                {
                    Device.setParam(Definitions.LIBFPTR_PARAM_COMMODITY_NAME, s.Description);
                    Device.setParam(Definitions.LIBFPTR_PARAM_PRICE, (double)s.UnitPrice);
                    Device.setParam(Definitions.LIBFPTR_PARAM_QUANTITY, (double)s.Quantity);
                    Device.setParam(Definitions.LIBFPTR_PARAM_POSITION_SUM, (double)s.Total);
                    Device.setParam(Definitions.LIBFPTR_PARAM_TAX_TYPE, GetAtolTax(s.TaxRate));

                    if (!string.IsNullOrWhiteSpace(s.UnitName))
                    {
                        Device.setParam(Definitions.LIBFPTR_PARAM_MEASUREMENT_UNIT, s.UnitName);
                    }

                    ThrowPosException(Device.registration(), Device, true);
                }

                Device.setParam(Definitions.LIBFPTR_PARAM_SUM, (double)receipt.Total);
                ThrowPosException(Device.receiptTotal(), Device, true);

                decimal cardAmounts = receipt.Payments.Where(a => a.PaymentMethod == FiscalPrinterPaymentMethods.CreditCard).Sum(a => a.Amount);

                if (cardAmounts != 0)
                {
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_TYPE, Definitions.LIBFPTR_PT_ELECTRONICALLY);
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_SUM, (double)cardAmounts);
                    ThrowPosException(Device.payment(), Device, true);
                }

                decimal cashAmounts = receipt.Total - cardAmounts;

                if (cashAmounts != 0)
                {
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_TYPE, Definitions.LIBFPTR_PT_CASH);
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_SUM, (double)cashAmounts);
                    ThrowPosException(Device.payment(), Device, true);
                }

                ThrowPosException(Device.closeReceipt(), Device, true);
            }
            catch (POSException)
            {
                // The return receipt that could not be closed is canceled.
                Device.cancelReceipt();
                throw;
            }

            return new ValueTask();
        }
    }
}
