/*
 * Wraps a Windows print queue as a POS printer device. Print submits a spool job through
 * PrintQueue.AddJob and writes bytes to its JobStream, or renders a FixedDocument through an XPS
 * writer. RawCommand hands bytes or a string to RawPrinterHelper, addressing the printer by queue
 * name. The queue is given at construction and disposed when the device closes, so it must not be
 * used after OnDeviceClose.
 */
using System;
using System.IO;
using System.Printing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Xps;

namespace POSDeviceService
{
    /// <summary>
    /// Класс принтера.
    /// </summary>
    public class POSDevicePrinter : POSDeviceBase, IPOSDevicePrinter
    {
        #region Конструктор

        /// <summary>Инициализирует новый экземпляр класса <see cref="POSDevicePrinter"/>.</summary>
        /// <param name="deviceInfo">Информация об устройстве принтере.</param>
        /// <param name="discoveryService">Служба обнаружения устройств.</param>
        public POSDevicePrinter(PrintQueue deviceInfo, IPOSDeviceDiscoveryService discoveryService) : base(deviceInfo.Name, discoveryService)
        {
            // deviceInfo.Name is read in the base call before this line runs, so a null queue
            // throws NullReferenceException there.
            Queue = deviceInfo;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Очередь печати системного устройства.
        /// </summary>
        public PrintQueue Queue { get; protected set; }

        #endregion

        #region Методы

        /// <summary>
        /// Печать заранее преобразованных данных.
        /// </summary>
        /// <param name="data">Преобразованные данные для отправки (<see cref="UnicodeEncoding.GetBytes(string)"/>).</param>
        public void Print(byte[] data)
        {
            // The bytes go into the job unchanged, so they must already be in a form the printer's
            // driver accepts.
            using (PrintSystemJobInfo printJob = Queue.AddJob())
            {
                using (Stream stream = printJob.JobStream)
                {
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Печать данных.
        /// </summary>
        /// <param name="data">Данные на печать (сырые данные).</param>
        public void Print(string data)
        {
            // Encoding.Default on .NET Framework is the system ANSI code page. Characters missing
            // from it are replaced, and a null string throws ArgumentNullException.
            Byte[] dataBytes = Encoding.Default.GetBytes(data);

            using (PrintSystemJobInfo printJob = Queue.AddJob())
            {
                using (Stream stream = printJob.JobStream)
                {
                    stream.Write(dataBytes, 0, dataBytes.Length);
                    stream.Flush();
                    stream.Close();
                }
            }
        }

        public void Print(FixedDocument document)
        {
            // The XPS writer lays out and spools the whole document in one synchronous Write call.
            XpsDocumentWriter xpsDocWriter = PrintQueue.CreateXpsDocumentWriter(Queue);
            xpsDocWriter.Write(document);
        }

        /// <summary>
        /// Непосредственная отправка командной строки на устройство печати.
        /// </summary>
        /// <param name="command">Командная строка.</param>
        public bool RawCommand(byte[] command)
        {
            if(command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // Pinning stops the garbage collector from moving the array while native code reads it
            // through the raw address.
            var pinnedArray = GCHandle.Alloc(command, GCHandleType.Pinned);
            IntPtr pinnedArrayAddr = pinnedArray.AddrOfPinnedObject();

            bool result = RawPrinterHelper.SendBytesToPrinter(Queue.Name, pinnedArrayAddr, command.Length);

            // Releases the pin once the native call has returned.
            pinnedArray.Free();

            return result;
        }

        public bool RawCommand(string command)
        {
            // Whitespace-only commands are rejected as well. For example, "  " throws
            // ArgumentNullException.
            if(string.IsNullOrWhiteSpace(command))
            {
                throw new ArgumentNullException(nameof(command));
            }

            return RawPrinterHelper.SendStringToPrinter(Queue.Name, command);
        }

        public Task<bool> RawCommandAsync(string command)
        {
            // Runs the blocking send on a thread-pool thread. Exceptions surface when the task is
            // awaited.
            return Task.Run(() => RawCommand(command));
        }

        #endregion

        public override bool DeviceEnabled
        {
            // Always reports enabled, whatever was set.
            get => true;
            // The value is still forwarded so that the base class enable handling runs.
            set => base.DeviceEnabled = value;
        }

        #region POSDeviceBase

        protected override void OnDeviceClaim(int timeout) { }

        protected override void OnDeviceOpen() { }

        /// <summary>
        /// Disposing the queue is the only work done on close. The null check covers a device whose
        /// queue was never set.
        /// </summary>
        protected override void OnDeviceClose() { Queue?.Dispose(); }

        protected override void OnDeviceClosed() { }

        protected override void OnDeviceRelease() { }

        #endregion POSDeviceBase
    }
}
