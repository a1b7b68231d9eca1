/*
 * Drives a fiscal printer through the Fptr driver, loaded from a fixed path, over one handle that
 * the constructor opens at once. Receipt printing and both shift operations first log in with the
 * stored operator name and password. Each command sets driver parameters and then calls the
 * driver. ThrowPosException turns any nonzero driver result into a POSException, after reading the
 * driver's error and resetting it. ReceiptPrintAsync tracks which stage was running so it can
 * report what went wrong. CloseNonClosedDocumentAsync and ReceiptRetryPrintAsync recover after
 * such a failure. Every ValueTask method here runs synchronously on the caller's thread.
 */
using System;
using Atol.Drivers10.Fptr;
using System.Linq;
using System.Threading.Tasks;

namespace POSDeviceService
{
    /// <summary>
    /// Outcome of a printer operation: a status plus a message. The message carries the driver's
    /// error text on the failure paths and is an empty string on most others.
    /// </summary>
    public class PosDeviceFiscalPrinterPrintStatus
    {
        public PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus status, string message)
        {
            Status = status;
            Message = message;
        }

        public FiscalPrinterReceiptPrintStatus Status { get; internal set; }

        public string Message { get; internal set; }
    }

    public partial class POSDeviceFiscalPrinterAtol : POSDeviceFiscalPrinter
    {
        /// <summary>
        /// Both the constructor and DetectDevice load the driver from this one location.
        /// </summary>
        const string ATOL_DRIVER_PATH = @"C:\Program Files\ATOL\Drivers10\KKT\bin\fptr10.dll";

        /// <summary>
        /// Parameter identifiers and enumeration values passed to setParam and read back with the
        /// getParam methods. Each number has to match the identifier the driver itself uses.
        /// </summary>
        private static class Definitions
        {
            public const int LIBFPTR_PARAM_OPERATOR_NAME = 1021;
            public const int LIBFPTR_PARAM_MEASUREMENT_UNIT = 1197;
            public const int LIBFPTR_PARAM_OPERATOR_PASSWORD = 1203;
            public const int LIBFPTR_PARAM_MODEL = 65544;
            public const int LIBFPTR_PARAM_RECEIPT_TYPE = 65545;
            public const int LIBFPTR_PARAM_REPORT_TYPE = 65546;
            public const int LIBFPTR_PARAM_MODE = 65547;
            public const int LIBFPTR_PARAM_SERIAL_NUMBER = 65559;
            public const int LIBFPTR_PARAM_PAYMENT_TYPE = 65564;
            public const int LIBFPTR_PARAM_PAYMENT_SUM = 65565;
            public const int LIBFPTR_PARAM_REMAINDER = 65566;
            public const int LIBFPTR_PARAM_CHANGE = 65567;
            public const int LIBFPTR_PARAM_TAX_TYPE = 65569;
            public const int LIBFPTR_PARAM_DATA_TYPE = 65587;
            public const int LIBFPTR_PARAM_OPERATOR_ID = 65588;
            public const int LIBFPTR_PARAM_LOGICAL_NUMBER = 65589;
            public const int LIBFPTR_PARAM_DATE_TIME = 65590;
            public const int LIBFPTR_PARAM_FISCAL = 65591;
            public const int LIBFPTR_PARAM_SHIFT_STATE = 65592;
            public const int LIBFPTR_PARAM_DRAWER_OPENED = 65593;
            public const int LIBFPTR_PARAM_RECEIPT_PAPER_PRESENT = 65594;
            public const int LIBFPTR_PARAM_COVER_OPENED = 65595;
            public const int LIBFPTR_PARAM_SUBMODE = 65596;
            public const int LIBFPTR_PARAM_RECEIPT_NUMBER = 65597;
            public const int LIBFPTR_PARAM_DOCUMENT_NUMBER = 65598;
            public const int LIBFPTR_PARAM_SHIFT_NUMBER = 65599;
            public const int LIBFPTR_PARAM_RECEIPT_SUM = 65600;
            public const int LIBFPTR_PARAM_RECEIPT_LINE_LENGTH = 65601;
            public const int LIBFPTR_PARAM_RECEIPT_LINE_LENGTH_PIX = 65602;
            public const int LIBFPTR_PARAM_MODEL_NAME = 65603;
            public const int LIBFPTR_PARAM_UNIT_VERSION = 65604;
            public const int LIBFPTR_PARAM_PRINTER_CONNECTION_LOST = 65605;
            public const int LIBFPTR_PARAM_PRINTER_ERROR = 65606;
            public const int LIBFPTR_PARAM_PRINTER_CUT_ERROR = 65607;
            public const int LIBFPTR_PARAM_PRINTER_OVERHEAT = 65608;
            public const int LIBFPTR_PARAM_SUM = 65613;
            public const int LIBFPTR_PARAM_FN_DATA_TYPE = 65622;
            public const int LIBFPTR_PARAM_FISCAL_SIGN = 65626;
            public const int LIBFPTR_PARAM_COMMODITY_NAME = 65631;
            public const int LIBFPTR_PARAM_PRICE = 65632;
            public const int LIBFPTR_PARAM_QUANTITY = 65633;
            public const int LIBFPTR_PARAM_POSITION_SUM = 65634;
            public const int LIBFPTR_PARAM_DOCUMENT_CLOSED = 65644;
            public const int LIBFPTR_PARAM_FN_FISCAL = 65662;
            public const int LIBFPTR_PARAM_FN_PRESENT = 65707;
            public const int LIBFPTR_PARAM_DEVICE_LOCKED = 65708;
            public const int LIBFPTR_PARAM_RECEIPT_PAPER_NEAR_END = 65748;

            public const uint LIBFPTR_DT_STATUS = 0;
            public const uint LIBFPTR_DT_DATE_TIME = 13;
            public const uint LIBFPTR_DT_SHIFT_STATE = 14;
            public const uint LIBFPTR_RT_SELL = 1;
            public const uint LIBFPTR_RT_CLOSE_SHIFT = 0;
            public const uint LIBFPTR_PT_CASH = 0;
            public const uint LIBFPTR_PT_ELECTRONICALLY = 1;
            public const uint LIBFPTR_FNDT_LAST_DOCUMENT = 5;

            /// <summary>
            /// GetAtolTax returns one of these codes. A rate with no listed code maps to
            /// LIBFPTR_TAX_NO.
            /// </summary>
            public const int LIBFPTR_TAX_VAT18 = 1;
            public const int LIBFPTR_TAX_VAT10 = 2;
            public const int LIBFPTR_TAX_VAT0 = 5;
            public const int LIBFPTR_TAX_NO = 6;
            public const int LIBFPTR_TAX_VAT20 = 7;
        }

        /// <summary>
        /// The single driver handle, owned by this instance. Each operation sets parameters and
        /// then reads results on this same object, so the steps of two operations must not
        /// interleave.
        /// </summary>
        private readonly Fptr _device;
        private string _operatorName;
        private string _accessPassword;

        /// <summary>
        /// Opens the driver connection straight away, so a new instance is already connected. Open
        /// calls open on this same handle again. The display name becomes the operator name sent at
        /// every login.
        /// </summary>
        public POSDeviceFiscalPrinterAtol(string name, IPOSDeviceDiscoveryService discoveryService, string displayName, string accessPassword) : base(name, discoveryService)
        {
            _device = new Fptr(ATOL_DRIVER_PATH);
            _operatorName = displayName;
            _accessPassword = accessPassword;

            Device.open();
        }

        /// <summary> Поиск подключённого фискального принтера</summary>
        /// <returns>Параметры найденного устройства или null</returns>
        public static FiscalPrinterAtolParameters DetectDevice() 
        {
            // Stays null when the driver cannot open a device, or opens one that reports it is not
            // open.
            FiscalPrinterAtolParameters Parameters = null;

            // Создаем новое подключается к fptr10.dll
            var fptr = new Fptr(ATOL_DRIVER_PATH);
            
            // Открытие устройства
            if (fptr.open() == 0 && fptr.isOpened())
            {
                // Parameters are read on a temporary handle between open and close, independent of
                // any instance's connection.
                Parameters = GetPrinterParameters(fptr);
                
                // Закрытие устройства
                fptr.close();
            }

            return Parameters;
        }

        private Fptr Device
        {
            get { return _device; }
        }

        /// <summary> Фискальный печатник прочитал все доступные параметры</summary>
        /// <param name="fptr">Экземрляр фискального принтера</param>
        /// <returns>Параметры фискального принтера ATOL</returns>
        public static FiscalPrinterAtolParameters GetPrinterParameters(Fptr fptr)
        {
            var printerParameters = new FiscalPrinterAtolParameters();

            // Запрос состояния смены

            fptr.setParam(Definitions.LIBFPTR_PARAM_DATA_TYPE, Definitions.LIBFPTR_DT_STATUS); // Запрашиваем краткий запрос состояния
            fptr.queryData();

            // Every getter below reads from the single status reply requested just above, so all
            // of them must come after queryData. The result of queryData itself is not checked.
            printerParameters.OperatorID = fptr.getParamInt(Definitions.LIBFPTR_PARAM_OPERATOR_ID);
            printerParameters.LogicalNumber = fptr.getParamInt(Definitions.LIBFPTR_PARAM_LOGICAL_NUMBER);

            // Cast straight to the enum, so the driver's numeric shift state has to line up with
            // FiscalPrinterShiftStatus values.
            printerParameters.ShiftState = (FiscalPrinterShiftStatus)fptr.getParamInt(Definitions.LIBFPTR_PARAM_SHIFT_STATE);
            printerParameters.Model = fptr.getParamInt(Definitions.LIBFPTR_PARAM_MODEL);
            printerParameters.Mode = fptr.getParamInt(Definitions.LIBFPTR_PARAM_MODE);
            printerParameters.Submode = fptr.getParamInt(Definitions.LIBFPTR_PARAM_SUBMODE);
            printerParameters.ReceiptNumber = fptr.getParamInt(Definitions.LIBFPTR_PARAM_RECEIPT_NUMBER);
            printerParameters.DocumentNumber = fptr.getParamInt(Definitions.LIBFPTR_PARAM_DOCUMENT_NUMBER);
            printerParameters.ShiftNumber = fptr.getParamInt(Definitions.LIBFPTR_PARAM_SHIFT_NUMBER);
            printerParameters.ReceiptType = fptr.getParamInt(Definitions.LIBFPTR_PARAM_RECEIPT_TYPE);
            printerParameters.LineLength = fptr.getParamInt(Definitions.LIBFPTR_PARAM_RECEIPT_LINE_LENGTH);
            printerParameters.LineLengthPix = fptr.getParamInt(Definitions.LIBFPTR_PARAM_RECEIPT_LINE_LENGTH_PIX);
            printerParameters.ReceiptSum = fptr.getParamDouble(Definitions.LIBFPTR_PARAM_RECEIPT_SUM);

            printerParameters.IsFiscalDevice = fptr.getParamBool(Definitions.LIBFPTR_PARAM_FISCAL);
            printerParameters.IsFiscalFN = fptr.getParamBool(Definitions.LIBFPTR_PARAM_FN_FISCAL);
            printerParameters.IsFNPresent = fptr.getParamBool(Definitions.LIBFPTR_PARAM_FN_PRESENT);
            printerParameters.IsCashDrawerOpened = fptr.getParamBool(Definitions.LIBFPTR_PARAM_DRAWER_OPENED);
            printerParameters.IsPaperPresent = fptr.getParamBool(Definitions.LIBFPTR_PARAM_RECEIPT_PAPER_PRESENT);
            printerParameters.IsPaperNearEnd = fptr.getParamBool(Definitions.LIBFPTR_PARAM_RECEIPT_PAPER_NEAR_END);
            printerParameters.IsCoverOpened = fptr.getParamBool(Definitions.LIBFPTR_PARAM_COVER_OPENED);
            printerParameters.IsPrinterConnectionLost = fptr.getParamBool(Definitions.LIBFPTR_PARAM_PRINTER_CONNECTION_LOST);
            printerParameters.IsPrinterError = fptr.getParamBool(Definitions.LIBFPTR_PARAM_PRINTER_ERROR);
            printerParameters.IsCutError = fptr.getParamBool(Definitions.LIBFPTR_PARAM_PRINTER_CUT_ERROR);
            printerParameters.IsPrinterOverheat = fptr.getParamBool(Definitions.LIBFPTR_PARAM_PRINTER_OVERHEAT);
            printerParameters.IsDeviceBlocked = fptr.getParamBool(Definitions.LIBFPTR_PARAM_DEVICE_LOCKED);

            printerParameters.DateTime = fptr.getParamDateTime(Definitions.LIBFPTR_PARAM_DATE_TIME);

            printerParameters.SerialNumber = fptr.getParamString(Definitions.LIBFPTR_PARAM_SERIAL_NUMBER);
            printerParameters.ModelName = fptr.getParamString(Definitions.LIBFPTR_PARAM_MODEL_NAME);
            printerParameters.FirmwareVersion = fptr.getParamString(Definitions.LIBFPTR_PARAM_UNIT_VERSION);

            return printerParameters;
        }

        /// <summary>
        /// Issues the same status query as GetPrinterParameters but keeps only the receipt fields.
        /// CloseNonClosedDocumentAsync uses the Type from this call to see whether a receipt is
        /// still in progress.
        /// </summary>
        public FiscalPrinterAtolReceipt GetLastReceipt ()
        {
            var receipt = new FiscalPrinterAtolReceipt();

            // Запрос состояния смены

            Device.setParam(Definitions.LIBFPTR_PARAM_DATA_TYPE, Definitions.LIBFPTR_DT_STATUS); // Запрашиваем краткий запрос состояния
            Device.queryData();

            receipt.Type = Device.getParamInt(Definitions.LIBFPTR_PARAM_RECEIPT_TYPE);
            receipt.ReceiptNumber = Device.getParamInt(Definitions.LIBFPTR_PARAM_RECEIPT_NUMBER);
            receipt.DocumentNumber = Device.getParamInt(Definitions.LIBFPTR_PARAM_DOCUMENT_NUMBER);
            receipt.Sum = Device.getParamDouble(Definitions.LIBFPTR_PARAM_RECEIPT_SUM);
            receipt.Remainder = Device.getParamDouble(Definitions.LIBFPTR_PARAM_REMAINDER);
            receipt.Change = Device.getParamDouble(Definitions.LIBFPTR_PARAM_CHANGE);
            
            return receipt;

        }

        /// <summary> Фискальный печатник прочитал все подключённые и доступные параметры</summary>
        public FiscalPrinterAtolParameters GetPrinterParameters()
        {
            return POSDeviceFiscalPrinterAtol.GetPrinterParameters(Device);
        }

        /// <summary>
        /// Receipt printing and both shift operations call this before any fiscal command. A login
        /// failure reaches them as a POSException, with the driver error already reset.
        /// </summary>
        public void OperatorLogin()
        {
            Device.setParam(Definitions.LIBFPTR_PARAM_OPERATOR_NAME, _operatorName);
            Device.setParam(Definitions.LIBFPTR_PARAM_OPERATOR_PASSWORD, _accessPassword);
            ThrowPosException(Device.operatorLogin(), this.Device, true);
        }

        /// <summary>
        /// Maps a percentage rate to the driver's tax code by exact value. For example, 20 gives
        /// VAT20 and 10 gives VAT10, while 12.5 or any rate not listed gives TAX_NO. Decimal
        /// equality ignores trailing zeros, so 20.00 also matches 20.
        /// </summary>
        private static int GetAtolTax(decimal tax)
        {
            switch (tax)
            {
                case 0:
                    return Definitions.LIBFPTR_TAX_VAT0;
                case 10:
                    return Definitions.LIBFPTR_TAX_VAT10;
                case 18:
                    return Definitions.LIBFPTR_TAX_VAT18;
                case 20:
                    return Definitions.LIBFPTR_TAX_VAT20;
                default:
                    return Definitions.LIBFPTR_TAX_NO;
            }
        }

        /// <summary>
        /// Prints a sell receipt as one synchronous sequence: login, openReceipt, one registration
        /// per entry, receiptTotal, payments, closeReceipt, checkDocumentClosed, then
        /// continuePrint. A POSException at any step becomes a returned status. Argument errors and
        /// non-POSException failures outside the inner cancel block propagate to the caller.
        /// </summary>
        public override ValueTask<PosDeviceFiscalPrinterPrintStatus> ReceiptPrintAsync(POSReceipt receipt)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException(nameof(receipt));
            }

            // An empty entry list throws the same ArgumentNullException as a null receipt, before
            // anything is sent to the printer.
            if (receipt.Entries.Count() == 0)
            {
                throw new ArgumentNullException(nameof(receipt));
            }
            // The flags record which stage was running when a POSException arrived. receiptOpened
            // is set from openReceipt until closeReceipt succeeds, receiptClosed only while
            // checkDocumentClosed runs, and receiptPrinted only while continuePrint runs. The
            // catch checks them in that order.
            bool receiptOpened = false;
            bool receiptClosed = false;
            bool receiptPrinted = false;
            try
            {
                // A login failure reaches the catch with no flag set and is reported as
                // DocumentOpenFailed.
                OperatorLogin();

                Device.setParam(Definitions.LIBFPTR_PARAM_RECEIPT_TYPE, Definitions.LIBFPTR_RT_SELL);
                ThrowPosException(Device.openReceipt(), Device, true);
                // From here until closeReceipt succeeds, any failure makes the catch cancel the
                // receipt.
                receiptOpened = true;
                
                // Each entry becomes one registration. Decimal price, quantity and line total are
                // converted to double for the driver. The measurement unit parameter is set only
                // when the entry has a unit name.
                foreach(var s in receipt.Entries)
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

                    // registration consumes the parameters set just above for this entry.
                    ThrowPosException(Device.registration(), Device, true);
                }

                // Sends the receipt's own total; the total is not recomputed from the entries.
                Device.setParam(Definitions.LIBFPTR_PARAM_SUM, (double)receipt.Total);
                ThrowPosException(Device.receiptTotal(), Device, true);

                // All credit card payments are summed into one electronic payment. Cash is
                // whatever remains of receipt.Total, so other payment entries are never read.
                // Example: a total of 150 with card payments of 100 and 20 gives an electronic
                // payment of 120 and a cash payment of 30.
                decimal cardAmounts = receipt.Payments.Where(a=>a.PaymentMethod == FiscalPrinterPaymentMethods.CreditCard).Sum(a => a.Amount);
                
                // A receipt with no card payments skips the electronic payment call.
                if (cardAmounts != 0)
                {
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_TYPE, Definitions.LIBFPTR_PT_ELECTRONICALLY);
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_SUM, (double)cardAmounts);
                    ThrowPosException(Device.payment(), Device, true);
                }

                decimal cashAmounts = receipt.Total - cardAmounts;

                // When cards cover the whole total, no cash payment is registered. Any other
                // nonzero remainder is sent as cash, including a negative one when card payments
                // exceed the total.
                if (cashAmounts !=0)
                {
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_TYPE, Definitions.LIBFPTR_PT_CASH);
                    Device.setParam(Definitions.LIBFPTR_PARAM_PAYMENT_SUM, (double)cashAmounts);
                    ThrowPosException(Device.payment(), Device, true);
                }

                ThrowPosException(Device.closeReceipt(), Device, true);
                // After closeReceipt succeeds, the catch must not cancel any more. receiptOpened
                // is cleared, and receiptClosed marks the verification step.
                receiptOpened = false;
                receiptClosed = true;
                // Need to check if receipt is closed
                ThrowPosException(Device.checkDocumentClosed(), Device, true);
                receiptClosed = false;

                // The DOCUMENT_CLOSED flag comes from the checkDocumentClosed call just above. If
                // the document did not close, the receipt is canceled. The method then returns
                // DocumentCanceled, or DocumentClosedStatusUnknown with the message if the cancel
                // throws.
                if (!Device.getParamBool(Definitions.LIBFPTR_PARAM_DOCUMENT_CLOSED))
                {
                    // This receipt what has not been printed will be canceled.
                    try
                    {
                        ThrowPosException(Device.cancelReceipt(), Device, true);
                        return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentCanceled, string.Empty));
                    }
                    catch(Exception e)
                    {
                        // This catches every exception type, not only POSException.
                        return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentClosedStatusUnknown, e.Message));
                    }
                }

                // continue printing if document not printed
                receiptPrinted = true;
                // By this point the document is known to be closed. A failure while finishing the
                // print is therefore reported as PrintFailed, not as a canceled receipt.
                ThrowPosException(Device.continuePrint(), Device, true);
                receiptPrinted = false;

                // Query information about last document
                Device.setParam(Definitions.LIBFPTR_PARAM_FN_DATA_TYPE, Definitions.LIBFPTR_FNDT_LAST_DOCUMENT);
                // The last document's fiscal sign and number are only written to the console. They
                // are not part of the returned status.
                Device.fnQueryData();
                Console.WriteLine(String.Format("Fiscal Sign = {0}", Device.getParamString(Definitions.LIBFPTR_PARAM_FISCAL_SIGN)));
                Console.WriteLine(String.Format("Fiscal Document Number = {0}", Device.getParamInt(Definitions.LIBFPTR_PARAM_DOCUMENT_NUMBER)));
            }
            catch (POSException ex)
            {
                // If canceling fails too, the receipt's outcome is unknown. The status then
                // carries the cancel error's message instead of the original one.
                if (receiptOpened)
                {
                    try
                    {
                        ThrowPosException(Device.cancelReceipt(), Device, true);
                    }
                    catch (POSException e)
                    {
                        return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentClosedStatusUnknown, e.Message));
                    }

                    return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentCanceled, ex.Message));
                }
                else if (receiptClosed)
                {
                    return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentClosedStatusUnknown, ex.Message));
                }
                else if (receiptPrinted)
                {
                    return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.PrintFailed, ex.Message));
                }
                else
                {
                    return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentOpenFailed, ex.Message));
                }
            }
           
            // Reached only when every step above completed without a POSException.
            return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.OK,string.Empty));
        }

        /// <summary>
        /// Recovery step for a receipt left unfinished, with no operator login. It cancels the
        /// receipt only when the driver reports the document not closed and the current receipt
        /// type is not closed. In that case it returns DocumentCanceled; every other path without a
        /// driver error returns OK. Any POSException becomes DocumentClosedStatusUnknown.
        /// </summary>
        public ValueTask<PosDeviceFiscalPrinterPrintStatus> CloseNonClosedDocumentAsync()
        {
            try
            {
                ThrowPosException(Device.checkDocumentClosed(), Device, true);

                if (!Device.getParamBool(Definitions.LIBFPTR_PARAM_DOCUMENT_CLOSED))
                {
                    // GetLastReceipt issues a fresh status query, which replaces the parameters
                    // left by checkDocumentClosed.
                    if (GetLastReceipt().Type != (uint)FiscalPrinterAtolReceiptTypes.LIBFPTR_RT_CLOSED)
                    {
                        // This receipt what has not been printed will be canceled.
                        ThrowPosException(Device.cancelReceipt(), Device, true);

                        return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentCanceled, string.Empty));
                    }
                }

            }
            catch (POSException e)
            {
                return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentClosedStatusUnknown, e.Message));
            }


            return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.OK, string.Empty));
        }

        /// <summary>
        /// Reruns only continuePrint and the last-document query, with no login and no
        /// closed-document check. A continuePrint failure returns PrintFailed.
        /// </summary>
        public ValueTask<PosDeviceFiscalPrinterPrintStatus> ReceiptRetryPrintAsync()
        {
            bool receiptPrinted = false;

            try
            {
                
                // continue printing if document not printed
                receiptPrinted = true;
                ThrowPosException(Device.continuePrint(), Device, true);
                receiptPrinted = false;

                // Query information about last document
                Device.setParam(Definitions.LIBFPTR_PARAM_FN_DATA_TYPE, Definitions.LIBFPTR_FNDT_LAST_DOCUMENT);
                Device.fnQueryData();
                Console.WriteLine(String.Format("Fiscal Sign = {0}", Device.getParamString(Definitions.LIBFPTR_PARAM_FISCAL_SIGN)));
                Console.WriteLine(String.Format("Fiscal Document Number = {0}", Device.getParamInt(Definitions.LIBFPTR_PARAM_DOCUMENT_NUMBER)));
            }
            catch (POSException e)
            {
                if (receiptPrinted)
                {
                    return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.PrintFailed, e.Message));
                }

                // A POSException raised after continuePrint succeeds is rethrown synchronously,
                // not returned as a status.
                throw;
            }

            return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.OK, string.Empty));

        }

        /// <summary>
        /// Needs no operator login. It queries the shift state, then the date and time, then the
        /// shift state again, because each queryData replaces the values the getters read. The date
        /// and the shift number stay null while the shift is closed.
        /// </summary>
        public override ValueTask<FiscalPrinterShiftInfo> GetShiftInfoAsync()
        {
            Device.setParam(Definitions.LIBFPTR_PARAM_DATA_TYPE, Definitions.LIBFPTR_DT_SHIFT_STATE);
            ThrowPosException(Device.queryData(), Device, true);

            FiscalPrinterShiftStatus shiftStatus = (FiscalPrinterShiftStatus)Device.getParamInt(Definitions.LIBFPTR_PARAM_SHIFT_STATE);

            // This query overwrites the shift reply, so the shift number cannot be read until the
            // state is queried again below.
            Device.setParam(Definitions.LIBFPTR_PARAM_DATA_TYPE, Definitions.LIBFPTR_DT_DATE_TIME);
            ThrowPosException(Device.queryData(), Device, true);

            DateTime? dateTime = null;

            // Example: with a closed shift the result is (Closed, null, null) even though the date
            // query succeeded.
            if (shiftStatus != FiscalPrinterShiftStatus.Closed)
            {
                dateTime = Device.getParamDateTime(Definitions.LIBFPTR_PARAM_DATE_TIME);
            }

            int? shiftNumber = null;

            // Only this last query is guarded. Native code 11 leaves shiftNumber null; any other
            // driver error propagates.
            try
            {
                Device.setParam(Definitions.LIBFPTR_PARAM_DATA_TYPE, Definitions.LIBFPTR_DT_SHIFT_STATE);
                ThrowPosException(Device.queryData(), Device, true);
                if (shiftStatus != FiscalPrinterShiftStatus.Closed)
                {
                    shiftNumber = (int)Device.getParamInt(Definitions.LIBFPTR_PARAM_SHIFT_NUMBER);
                }
            }
            catch (POSException e) when (e.NativeErrorCode == 11)
            {
                // NativeErrorCode = 11"Параметр находится вне допустимого диапазона"
                // means than shift is not opened
            }

            return new ValueTask<FiscalPrinterShiftInfo>(new FiscalPrinterShiftInfo(shiftStatus, dateTime, shiftNumber));
        }

        /// <summary>
        /// Returns an already completed task without contacting the printer.
        /// </summary>
        public override ValueTask ResetPrinterAsync()
        {
            return new ValueTask();
        }

        /// <summary>
        /// Logs in, runs the close-shift report, then checks that the document closed. A failure in
        /// the check returns DocumentClosedStatusUnknown. A failure in the login or the report is
        /// rethrown as POSException. OK means the check call succeeded; the DOCUMENT_CLOSED flag it
        /// sets is not read here.
        /// </summary>
        public override ValueTask<PosDeviceFiscalPrinterPrintStatus> ShiftCloseAsync()
        {
            bool shiftCheckStatusNeeded = false;

            try
            {
                OperatorLogin();

                Device.setParam(Definitions.LIBFPTR_PARAM_REPORT_TYPE, Definitions.LIBFPTR_RT_CLOSE_SHIFT);

                // The report type set just above selects the close-shift report.
                ThrowPosException(Device.report(), Device, true);

                shiftCheckStatusNeeded = true;
                ThrowPosException(Device.checkDocumentClosed(), Device, true);
                shiftCheckStatusNeeded = false;
            }

            catch (POSException e)
            {
                if (shiftCheckStatusNeeded)
                {
                    return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentClosedStatusUnknown, e.Message));
                }

                throw;

            }

            return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.OK, string.Empty));
        }

        /// <summary>
        /// Same sequence and error handling as ShiftCloseAsync, with openShift in place of the
        /// report.
        /// </summary>
        public override ValueTask<PosDeviceFiscalPrinterPrintStatus> ShiftOpenAsync()
        {
            bool shiftCheckStatusNeeded = false;

            try
            {
                OperatorLogin();

                ThrowPosException(Device.openShift(), Device, true);

                shiftCheckStatusNeeded = true;
                ThrowPosException(Device.checkDocumentClosed(), Device, true);
                shiftCheckStatusNeeded = false;
            }
            catch (POSException e)
            {
                if (shiftCheckStatusNeeded)
                {
                    return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.DocumentClosedStatusUnknown, e.Message));
                }

                throw;
            }

            return new ValueTask<PosDeviceFiscalPrinterPrintStatus>(new PosDeviceFiscalPrinterPrintStatus(FiscalPrinterReceiptPrintStatus.OK, string.Empty));
        }

        /// <summary>
        /// Calls open on the handle the constructor already opened. resetErrorCode takes its
        /// default of true, so the driver error is cleared before throwing.
        /// </summary>
        protected override void OnDeviceOpen()
        {
            ThrowPosException(Device.open(), Device);
        }

        protected override void OnDeviceClose()
        {
            ThrowPosException(Device.close(), Device);
        }

        /// <summary>
        /// Claim and release need no driver call, so Claim here amounts to the base OnDeviceClaimed
        /// hook.
        /// </summary>
        protected override void OnDeviceClaim(int timeout)
        {
        }

        protected override void OnDeviceRelease()
        {
        }

        /// <summary>
        /// Returns 0 when the driver call succeeded; every other result throws, so 0 is the only
        /// value this method ever returns. The exception carries the code from fptr.errorCode(),
        /// which the caller's errorCode value does not replace.
        /// </summary>
        protected int ThrowPosException(int errorCode, Fptr fptr, bool resetErrorCode= true)
        {
            if (fptr == null)
            {
                throw new ArgumentNullException(nameof(fptr));
            }

            if (errorCode == 0)
            {
                return errorCode;
            }

            // Code and description are read first because resetError follows and clears the
            // driver's error state.
            int nativeCode = fptr.errorCode();
            string nativeMessage = fptr.errorDescription();

            if (resetErrorCode)
            {
                fptr.resetError();
            }

            throw new POSException(nativeMessage, nativeCode);
        }
    }
}
