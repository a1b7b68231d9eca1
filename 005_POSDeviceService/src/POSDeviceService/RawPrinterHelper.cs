/*
 * Sends raw bytes to a Windows printer through the spooler API, using data type RAW so the printer
 * driver does not reformat them. SendFileToPrinter and SendStringToPrinter copy their data into
 * unmanaged memory, pass it to SendBytesToPrinter and free it afterwards. SendBytesToPrinter opens
 * the printer, starts a document and a page, writes the bytes, then ends the page and the document
 * and closes the printer in reverse order. Each method returns only whether the write call
 * succeeded.
 */
using System;
using System.Printing;
using System.ComponentModel.Composition;

namespace POSDeviceService
{
    public class RawPrinterHelper
    {
        /// <summary>
        /// Sequential layout with ANSI strings matches the DOC_INFO_1 structure that
        /// StartDocPrinterA expects at level 1. The field order must stay as it is.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public class DOCINFOA
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string pDocName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string pOutputFile;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string pDataType;
        }
        #region Structs and Enums

        // Structure and API declarions:

        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]

        public static extern bool OpenPrinter([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]

        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// The level argument tells the spooler which document-info layout follows.
        /// SendBytesToPrinter always passes 1, which matches DOCINFOA.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]

        public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] DOCINFOA di);

        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]

        public static extern bool EndDocPrinter(IntPtr hPrinter);

        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]

        public static extern bool StartPagePrinter(IntPtr hPrinter);

        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]

        public static extern bool EndPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// dwWritten receives the count of bytes actually written. SendBytesToPrinter takes success
        /// from the boolean result only.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]

        public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);

        #endregion Structs and Enums

        /// <summary>
        /// Each open or start call that succeeds is paired with its end or close call, nested so
        /// that a failure at any level still unwinds the levels already entered. The result is true
        /// only when WritePrinter returns true. The printer name is normalized to Unicode form C
        /// before it is converted to ANSI.
        /// </summary>
        public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, Int32 dwCount)
        {
            Int32 dwError = 0, dwWritten = 0;
            IntPtr hPrinter = new IntPtr(0);
            DOCINFOA di = new DOCINFOA();
            bool bSuccess = false;      // Assume failure unless you specifically succeed.

            di.pDocName = "Raw Command Document";
            di.pDataType = "RAW";

            // Open the printer.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                // Start a document.
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    // Start a page.
                    if (StartPagePrinter(hPrinter))
                    {
                        // Write your bytes.
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                        // The results of EndPagePrinter and EndDocPrinter do not affect the
                        // returned value.
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }
            if (bSuccess == false)
            {
                dwError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the whole file into memory and sends it in a single write. FileMode.Open throws if
        /// the file does not exist. Convert.ToInt32 throws OverflowException for a file larger than
        /// Int32.MaxValue bytes.
        /// </summary>
        public static bool SendFileToPrinter(string szPrinterName, string szFileName)
        {
            // Open the file.
            System.IO.FileStream fs = new System.IO.FileStream(szFileName, System.IO.FileMode.Open);

            // Create a BinaryReader on the file.
            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);

            // Unmanaged pointer.
            IntPtr pUnmanagedBytes = new IntPtr(0);
            int nLength;

            nLength = Convert.ToInt32(fs.Length);
            // Read contents of the file into the array.
            byte[] printWriteBuffer = br.ReadBytes(nLength);
            // Disposing the reader also closes the underlying file stream, so the file is released
            // before printing begins.
            br.Dispose();
            // Allocate some unmanaged memory for those bytes.
            pUnmanagedBytes = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nLength);
            // Copy the managed byte array into the unmanaged array.
            System.Runtime.InteropServices.Marshal.Copy(printWriteBuffer, 0, pUnmanagedBytes, nLength);
            // Send the unmanaged bytes to the printer.
            bool bSuccess = SendBytesToPrinter(szPrinterName, pUnmanagedBytes, nLength);
            // Free the unmanaged memory that you allocated earlier.
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pUnmanagedBytes);
            return bSuccess;
        }

        /// <summary>
        /// Sends as many bytes as the string has characters. For text where each character converts
        /// to one byte, "ABC" sends 3 bytes, and the terminating null added by
        /// StringToCoTaskMemAnsi is not sent. The memory is freed after the send returns, whether
        /// the write succeeded or not.
        /// </summary>
        public static bool SendStringToPrinter(string szPrinterName, string szString)
        {
            IntPtr pBytes;
            Int32 dwCount;
            // How many characters are in the string?
            dwCount = szString.Length;
            // Assume that the printer is expecting ANSI text, and then convert
            // the string to ANSI text.
            pBytes = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(szString);
            bool bSuccess = SendBytesToPrinter(szPrinterName, pBytes, dwCount);
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pBytes);
            return bSuccess;
        }
    }
}
