/*
 * Reads barcode scans from a serial port and raises ScanDataEvent for each one. Opening the device
 * opens the port and starts a timer that reopens it every second if it has closed. Each connection
 * runs two tasks joined by a Pipe: one copies bytes from the port into the pipe, and the other
 * splits the stream at a suffix byte and turns each line into event data. A shared lock guards
 * swapping the port, the cancellation source and the timer. Closing cancels the tasks, disposes
 * the port and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipelines;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace POSDeviceService
{
    public sealed class POSDeviceSerialPortScanner : POSDeviceBase, IPOSDeviceScanner
    {
        /// <summary>
        /// Chunk size for each serial read, and the minimum pipe memory requested for each write.
        /// </summary>
        private const int SERIAL_PORT_MINIMUM_READ = 256;
        /// <summary>
        /// Reconnect check interval in milliseconds, used as both the timer's first delay and its
        /// period.
        /// </summary>
        private readonly int CONNECTION_POLL_PERIOD = 1000;
        private readonly object _lock = new object();

        private Timer _reconnectTimer;
        private Pipe _pipe = new Pipe();
        private System.IO.Ports.SerialPort _serialPort;
        /// <summary>
        /// CloseConnection cancels this to stop the current connection's writer task; each
        /// connection gets a new one.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Byte that ends each scanned line; it is dropped from the line passed on.
        /// </summary>
        private const byte DEFAULT_SCAN_SUFFIX = 13;
        private readonly System.Buffers.ArrayPool<byte> _pool = System.Buffers.ArrayPool<byte>.Shared;

        public POSDeviceSerialPortScanner(string name, IPOSDeviceDiscoveryService discoveryService) : base(name, discoveryService)
        {
        }

        public event EventHandler<ScannerDataEventArgs> ScanDataEvent;

        protected override void OnDeviceOpen()
        {
            OpenConnection();
            // The timer is created only after the first open succeeds; if Open throws, no timer
            // exists.
            _reconnectTimer = new Timer(ReconnectTimerCallback, null, CONNECTION_POLL_PERIOD, CONNECTION_POLL_PERIOD);
        }

        protected override void OnDeviceClaim(int timeout)
        {        }

        protected override void OnDeviceRelease()
        {        }

        protected override void OnDeviceClose()
        {
            CloseConnection();
            StopTimer();
        }
        private void OpenConnection()
        {
            // Closing first cancels any earlier tasks and releases the old port before a new one
            // is created on the same name.
            CloseConnection();
            lock (_lock)
            {
                _serialPort = new System.IO.Ports.SerialPort
                {
                    BaudRate = 115200,
                    PortName = Name
                };
                _serialPort.Open();
                _cts = new CancellationTokenSource();
                _pipe = new Pipe();
                // The writer gets the token and stops on cancellation; the reader gets none and
                // ends once the writer completes the pipe.
                Task.Run(() => PipeWriter(_pipe.Writer, _cts.Token)).ConfigureAwait(false);
                Task.Run(() => PipeReader(_pipe.Reader), _cts.Token).ConfigureAwait(false);
            }
        }

        private void CloseConnection()
        {
            lock (_lock)
            {
                _cts?.Cancel();
                if (_serialPort == null) { return; }
                if (_serialPort.IsOpen) { _serialPort.Close(); }
                _serialPort.Dispose();
                _serialPort = null;
            }
        }

        private void StopTimer()
        {
            lock (_lock)
            {
                _reconnectTimer?.Dispose();
                _reconnectTimer = null;
            }
        }

        private void ReconnectTimerCallback(object state)
        {
            // A null port, as after CloseConnection, gives null rather than false, so only an
            // existing port that reports closed is reopened.
            if (_serialPort?.IsOpen == false)
            {
                Trace.WriteLine("Com port diconnected. Opening new connection.");

                try
                {
                    // Failures are only traced, so the next tick tries again.
                    OpenConnection();
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Could not create com port connection " + e.Message);
                }
            }
        }

        private async Task PipeWriter(PipeWriter pipeWriter, CancellationToken cancellationToken = default)
        {
            try
            {
                while (_serialPort != null)
                {
                    var buffer = _pipe.Writer.GetMemory(SERIAL_PORT_MINIMUM_READ);

                    var tempBuffer = _pool.Rent(SERIAL_PORT_MINIMUM_READ);
                    try
                    {
                        // Waits for up to 256 bytes; cancelling the token ends the wait with
                        // OperationCanceledException, which is caught below.
                        var bytesRead = await _serialPort.BaseStream.ReadAsync(tempBuffer, 0, SERIAL_PORT_MINIMUM_READ, cancellationToken);
                        tempBuffer.CopyTo(buffer.Span);

                        // Only bytesRead bytes are committed, so the reader never sees the rest of
                        // the copied chunk.
                        _pipe.Writer.Advance(bytesRead);
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        _pool.Return(tempBuffer);
                    }

                    var result = await _pipe.Writer.FlushAsync();
                    // IsCompleted here means the reader side has finished and wants no more data.
                    if (result.IsCompleted) { break; }
                }
            }
            catch (OperationCanceledException) { }

            // Completing the writer makes the reader's ReadAsync report IsCompleted, which ends
            // its loop.
            await pipeWriter.CompleteAsync();
        }

        private async Task PipeReader(PipeReader pipeReader, CancellationToken cancellationToken = default)
        {
            try
            {
                ReadResult result;
                do
                {
                    result = await pipeReader.ReadAsync(cancellationToken);
                    var buffer = result.Buffer;
                    // Handles every complete line in the buffer; each call moves buffer past the
                    // line it returns.
                    while (TryReadBarcodeLine(ref buffer, out var line))
                    {
                        ProcessRawBarcodeLine(ref line);
                    }

                    // Marks bytes consumed up to the start of the unterminated tail and examined
                    // to the end, so a partial scan waits for the next read and ReadAsync blocks
                    // until new bytes arrive.
                    pipeReader.AdvanceTo(buffer.Start, buffer.End);
                } while (!result.IsCompleted);
            }
            catch (OperationCanceledException) { }

            await pipeReader.CompleteAsync();
        }

        /// <summary>
        /// Example: bytes A B C, suffix, D E give line A B C and leave D E in buffer; with no
        /// suffix, buffer is unchanged and the method returns false.
        /// </summary>
        private bool TryReadBarcodeLine(ref System.Buffers.ReadOnlySequence<byte> buffer, out System.Buffers.ReadOnlySequence<byte> line)
        {
            SequencePosition? index;
            if ((index = buffer.PositionOf(DEFAULT_SCAN_SUFFIX)) == null)
            {
                line = default;
                return false;
            }
            else
            {
                line = buffer.Slice(0, index.Value);
                buffer = buffer.Slice(buffer.GetPosition(1, index.Value));
            }
            return true;
        }

        private void ProcessRawBarcodeLine(ref System.Buffers.ReadOnlySequence<byte> barcode)
        {
            POSBarCodeSymbology symbology = POSBarCodeSymbology.Unknown;

            System.Buffers.ReadOnlySequence<byte> data = barcode;
            // A 13-byte line is taken as Ean13S with all 13 bytes as data. A line of 16 or more
            // bytes that starts with the GTIN prefix yields the 14 bytes after the prefix, for
            // example bytes 2 to 15 of a 20-byte line, with symbology left Unknown. Any other line
            // keeps the whole line as data.
            if (barcode.Length == 13)
            {
                symbology = POSBarCodeSymbology.Ean13S;
                data = barcode.Slice(0, 13);
            }
            else if (barcode.Length >= 16)
            {
                if (barcode.Slice(0, 2).ToArray().SequenceEqual(ApplicationIdentifiers.GTIN))
                {
                    data = barcode.Slice(2, 14);
                }
            }

            var decodedData = new Byte[data.Length];
            data.CopyTo(decodedData);

            // The raw line and the chosen data are copied to arrays because the pipe buffer is
            // reused after AdvanceTo.
            var scanData = new Byte[(int)barcode.Length];
            barcode.CopyTo(scanData);

            try
            {
                // Handler exceptions are traced and swallowed, so a failing subscriber does not
                // end the reader loop.
                ScanDataEvent?.Invoke(this, new ScannerDataEventArgs(scanData, decodedData, symbology));
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Error in scan event handler,error {e}");
            }
        }
    }
    /// <summary>
    /// Two-byte prefix compared against the start of lines of 16 or more bytes.
    /// </summary>
    static class ApplicationIdentifiers
    {
        public static readonly byte[] GTIN = new Byte[] { 0x30, 0x31 };
    }
}
