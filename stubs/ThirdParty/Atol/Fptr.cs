// Stand-in for Atol.Drivers10.Fptr.Fptr, the .NET class of the ATOL KKT driver 10 (fptr10.dll), with the KKT it drives
// kept in memory: one register for the whole program, connected when Fptr.settings beside the program declares it
// ("ModelName=..." and "SerialNumber=..." lines). The register keeps its shift, its counters, the open receipt and every
// receipt closed on it (Receipts, with FptrReceipt, FptrPosition and FptrPayment: the stand-in's own view of its fiscal
// storage). Each Fptr keeps the parameters set on it until its next call and the answers of that call; a call returns 0,
// or -1 with errorCode()/errorDescription() telling why. The native driver is never loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Atol.Drivers10.Fptr
{
    public class Fptr
    {
        private const string SETTINGS_FILE = "Fptr.settings";

        private const int PARAM_OPERATOR_NAME = 1021;
        private const int PARAM_MEASUREMENT_UNIT = 1197;
        private const int PARAM_RECEIPT_TYPE = 65545;
        private const int PARAM_REPORT_TYPE = 65546;
        private const int PARAM_SERIAL_NUMBER = 65559;
        private const int PARAM_PAYMENT_TYPE = 65564;
        private const int PARAM_PAYMENT_SUM = 65565;
        private const int PARAM_REMAINDER = 65566;
        private const int PARAM_CHANGE = 65567;
        private const int PARAM_TAX_TYPE = 65569;
        private const int PARAM_DATA_TYPE = 65587;
        private const int PARAM_DATE_TIME = 65590;
        private const int PARAM_SHIFT_STATE = 65592;
        private const int PARAM_RECEIPT_NUMBER = 65597;
        private const int PARAM_DOCUMENT_NUMBER = 65598;
        private const int PARAM_SHIFT_NUMBER = 65599;
        private const int PARAM_RECEIPT_SUM = 65600;
        private const int PARAM_MODEL_NAME = 65603;
        private const int PARAM_SUM = 65613;
        private const int PARAM_FN_DATA_TYPE = 65622;
        private const int PARAM_COMMODITY_NAME = 65631;
        private const int PARAM_PRICE = 65632;
        private const int PARAM_QUANTITY = 65633;
        private const int PARAM_POSITION_SUM = 65634;
        private const int PARAM_DOCUMENT_CLOSED = 65644;

        private const uint DT_STATUS = 0;
        private const uint DT_DATE_TIME = 13;
        private const uint DT_SHIFT_STATE = 14;
        private const uint RT_CLOSE_SHIFT = 0;
        private const uint FNDT_LAST_DOCUMENT = 5;

        private const int ERROR_CONNECTION_DISABLED = 1;
        private const int ERROR_NO_CONNECTION = 2;
        private const int ERROR_DENIED = 11;

        #region The register

        private static readonly object register = new object();
        private static readonly List<FptrReceipt> receipts = new List<FptrReceipt>();
        private static FptrReceipt current;
        private static string cashier;
        private static DateTime? shiftOpened;
        private static uint shiftNumber;
        private static uint receiptNumber;
        private static uint documentNumber;

        /// <summary>
        /// Receipts closed on the register, oldest first.
        /// </summary>
        public static IReadOnlyList<FptrReceipt> Receipts
        {
            get { lock (register) { return receipts.ToList(); } }
        }

        private static uint ShiftState => shiftOpened == null ? 0u : DateTime.Now > shiftOpened.Value.AddHours(24) ? 2u : 1u;

        private static void OpenShift()
        {
            shiftOpened = DateTime.Now;
            shiftNumber++;
            receiptNumber = 0;
            documentNumber++;
        }

        #endregion

        private readonly Dictionary<int, object> input = new Dictionary<int, object>();
        private readonly Dictionary<int, object> output = new Dictionary<int, object>();
        private Dictionary<string, string> settings;
        private int error;
        private string errorText;

        public Fptr(string libraryPath)
        {
            SetError(0, null);
        }

        #region Connection and errors

        public int open()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SETTINGS_FILE);
            if (!File.Exists(path))
            {
                return SetError(ERROR_NO_CONNECTION, "Нет связи");
            }
            settings = File.ReadAllLines(path).Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
            return SetError(0, null);
        }

        public bool isOpened()
        {
            return settings != null;
        }

        public int close()
        {
            settings = null;
            return SetError(0, null);
        }

        public int errorCode()
        {
            return error;
        }

        public string errorDescription()
        {
            return errorText;
        }

        public int resetError()
        {
            return SetError(0, null);
        }

        #endregion

        #region Parameters

        public void setParam(int paramId, uint value)
        {
            input[paramId] = value;
        }

        public void setParam(int paramId, int value)
        {
            input[paramId] = value;
        }

        public void setParam(int paramId, double value)
        {
            input[paramId] = value;
        }

        public void setParam(int paramId, string value)
        {
            input[paramId] = value;
        }

        public uint getParamInt(int paramId)
        {
            return output.TryGetValue(paramId, out object value) ? Convert.ToUInt32(value) : 0;
        }

        public double getParamDouble(int paramId)
        {
            return output.TryGetValue(paramId, out object value) ? Convert.ToDouble(value) : 0;
        }

        public bool getParamBool(int paramId)
        {
            return output.TryGetValue(paramId, out object value) && (bool)value;
        }

        public DateTime getParamDateTime(int paramId)
        {
            return output.TryGetValue(paramId, out object value) ? (DateTime)value : default(DateTime);
        }

        public string getParamString(int paramId)
        {
            return output.TryGetValue(paramId, out object value) ? Convert.ToString(value) : string.Empty;
        }

        #endregion

        #region Queries

        public int queryData()
        {
            return Run(() =>
            {
                switch (Number(PARAM_DATA_TYPE))
                {
                    case DT_STATUS:
                        output[PARAM_SHIFT_STATE] = ShiftState;
                        output[PARAM_SHIFT_NUMBER] = shiftNumber;
                        output[PARAM_RECEIPT_NUMBER] = receiptNumber;
                        output[PARAM_DOCUMENT_NUMBER] = documentNumber;
                        output[PARAM_RECEIPT_TYPE] = current?.Type ?? 0u;
                        output[PARAM_RECEIPT_SUM] = current?.Total ?? 0;
                        output[PARAM_DATE_TIME] = DateTime.Now;
                        output[PARAM_MODEL_NAME] = Setting("ModelName");
                        output[PARAM_SERIAL_NUMBER] = Setting("SerialNumber");
                        return null;
                    case DT_SHIFT_STATE:
                        output[PARAM_SHIFT_STATE] = ShiftState;
                        output[PARAM_SHIFT_NUMBER] = shiftNumber;
                        output[PARAM_DATE_TIME] = shiftOpened?.AddHours(24) ?? default(DateTime);
                        return null;
                    case DT_DATE_TIME:
                        output[PARAM_DATE_TIME] = DateTime.Now;
                        return null;
                    default:
                        return "Параметр находится вне допустимого диапазона";
                }
            });
        }

        public int fnQueryData()
        {
            return Run(() =>
            {
                if (Number(PARAM_FN_DATA_TYPE) != FNDT_LAST_DOCUMENT)
                {
                    return "Параметр находится вне допустимого диапазона";
                }
                output[PARAM_DOCUMENT_NUMBER] = documentNumber;
                return null;
            });
        }

        public int checkDocumentClosed()
        {
            return Run(() =>
            {
                output[PARAM_DOCUMENT_CLOSED] = current == null;
                return null;
            });
        }

        #endregion

        #region Shift and receipt

        public int operatorLogin()
        {
            return Run(() =>
            {
                cashier = Text(PARAM_OPERATOR_NAME);
                return null;
            });
        }

        public int openShift()
        {
            return Run(() =>
            {
                if (shiftOpened != null)
                {
                    return "Смена уже открыта";
                }
                OpenShift();
                return null;
            });
        }

        public int report()
        {
            return Run(() =>
            {
                if (Number(PARAM_REPORT_TYPE) != RT_CLOSE_SHIFT)
                {
                    return "Отчёт не поддерживается";
                }
                if (current != null)
                {
                    return "Открыт чек";
                }
                if (shiftOpened == null)
                {
                    return "Смена закрыта";
                }
                shiftOpened = null;
                documentNumber++;
                return null;
            });
        }

        public int openReceipt()
        {
            return Run(() =>
            {
                if (current != null)
                {
                    return "Чек уже открыт";
                }
                if (ShiftState == 2)
                {
                    return "Смена превысила 24 часа";
                }
                if (shiftOpened == null)
                {
                    OpenShift();
                }
                current = new FptrReceipt(Number(PARAM_RECEIPT_TYPE), cashier);
                return null;
            });
        }

        public int registration()
        {
            return Run(() =>
            {
                if (current == null)
                {
                    return "Чек не открыт";
                }
                double price = Amount(PARAM_PRICE);
                double quantity = Amount(PARAM_QUANTITY);
                double sum = input.ContainsKey(PARAM_POSITION_SUM) ? Amount(PARAM_POSITION_SUM) : price * quantity;
                current.Positions.Add(new FptrPosition(Text(PARAM_COMMODITY_NAME), price, quantity, sum, Number(PARAM_TAX_TYPE), Text(PARAM_MEASUREMENT_UNIT)));
                current.Total = current.Positions.Sum(position => position.Sum);
                return null;
            });
        }

        public int receiptTotal()
        {
            return Run(() =>
            {
                if (current == null)
                {
                    return "Чек не открыт";
                }
                if (input.ContainsKey(PARAM_SUM))
                {
                    current.Total = Amount(PARAM_SUM);
                }
                return null;
            });
        }

        public int payment()
        {
            return Run(() =>
            {
                if (current == null)
                {
                    return "Чек не открыт";
                }
                current.Payments.Add(new FptrPayment(Number(PARAM_PAYMENT_TYPE), Amount(PARAM_PAYMENT_SUM)));
                double paid = current.Payments.Sum(payment => payment.Sum);
                output[PARAM_REMAINDER] = Math.Max(0, Math.Round(current.Total - paid, 2));
                output[PARAM_CHANGE] = Math.Max(0, Math.Round(paid - current.Total, 2));
                return null;
            });
        }

        public int closeReceipt()
        {
            return Run(() =>
            {
                if (current == null)
                {
                    return "Чек не открыт";
                }
                if (Math.Round(current.Payments.Sum(payment => payment.Sum) - current.Total, 2) < 0)
                {
                    return "Сумма оплаты меньше итога чека";
                }
                receipts.Add(current);
                current = null;
                receiptNumber++;
                documentNumber++;
                return null;
            });
        }

        public int cancelReceipt()
        {
            return Run(() =>
            {
                if (current == null)
                {
                    return "Чек не открыт";
                }
                current = null;
                return null;
            });
        }

        public int continuePrint()
        {
            return Run(() => null);
        }

        #endregion

        /// <summary>
        /// Runs an operation on the register: it answers null, or why the register refuses it.
        /// </summary>
        private int Run(Func<string> operation)
        {
            output.Clear();
            try
            {
                if (!isOpened())
                {
                    return SetError(ERROR_CONNECTION_DISABLED, "Соединение не установлено");
                }
                string refusal;
                lock (register)
                {
                    refusal = operation();
                }
                return refusal == null ? SetError(0, null) : SetError(ERROR_DENIED, refusal);
            }
            finally
            {
                input.Clear();
            }
        }

        private int SetError(int code, string description)
        {
            error = code;
            errorText = description ?? "Ошибок нет";
            return code == 0 ? 0 : -1;
        }

        private uint Number(int paramId)
        {
            return input.TryGetValue(paramId, out object value) ? Convert.ToUInt32(value) : 0;
        }

        private double Amount(int paramId)
        {
            return input.TryGetValue(paramId, out object value) ? Convert.ToDouble(value) : 0;
        }

        private string Text(int paramId)
        {
            return input.TryGetValue(paramId, out object value) ? value as string : null;
        }

        private string Setting(string name)
        {
            return settings.TryGetValue(name, out string value) ? value : string.Empty;
        }
    }

    public class FptrReceipt
    {
        internal FptrReceipt(uint type, string cashier)
        {
            Type = type;
            Cashier = cashier;
        }

        public uint Type { get; }

        public string Cashier { get; }

        public List<FptrPosition> Positions { get; } = new List<FptrPosition>();

        public double Total { get; internal set; }

        public List<FptrPayment> Payments { get; } = new List<FptrPayment>();
    }

    public class FptrPosition
    {
        internal FptrPosition(string name, double price, double quantity, double sum, uint taxType, string measurementUnit)
        {
            Name = name;
            Price = price;
            Quantity = quantity;
            Sum = sum;
            TaxType = taxType;
            MeasurementUnit = measurementUnit;
        }

        public string Name { get; }

        public double Price { get; }

        public double Quantity { get; }

        public double Sum { get; }

        public uint TaxType { get; }

        public string MeasurementUnit { get; }
    }

    public class FptrPayment
    {
        internal FptrPayment(uint type, double sum)
        {
            Type = type;
            Sum = sum;
        }

        public uint Type { get; }

        public double Sum { get; }
    }
}
