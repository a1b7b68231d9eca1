/*
 * Prints sales invoice receipts and deposit or withdrawal receipts on point-of-sale printers. The
 * public entry points load the record through the current service and map it to a receipt view
 * model. They then either send the model's ToString text to the device's receipt printer or, for
 * queue-based printers, render the model through a XAML DataTemplate. That rendering path lays the
 * templated control out at the printer's imageable width and rasterizes it to one tall bitmap. It
 * then slices the bitmap into pages at rows of near-uniform colour, writes the pages as an XPS
 * package in memory and submits the same bytes once per configured copy. The imported services are
 * shared by all methods and must be composed before any call.
 */
using DataInterfaces;
using Welvinex.DAL.Entities;
using Manager.Modules;
using Manager.ViewModels;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Linq.Expressions;
using System.Printing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Manager.Services
{
    /// <summary>
    /// Exported to MEF, so the container fills the [Import] properties below; an instance created
    /// with new has all of those dependencies null.
    /// </summary>
    [Export]
    public class PrintService
    {
        /// <summary>
        /// Manifest resource names of the built-in templates, read from the entry assembly when no
        /// override file exists beside the application.
        /// </summary>
        const string EMBEDED_TEMPLATE_RECEIPT = "Manager.Resources.Templates.Receipt.xaml";
        const string EMBEDED_DEPOSIT_TEMPLATE_RECEIPT = "Manager.Resources.Templates.DepositReceipt.xaml";
        const string EMBEDED_WITHDRAW_TEMPLATE_RECEIPT = "Manager.Resources.Templates.WithdrawReceipt.xaml";

        /// <summary>
        /// Override templates are looked up in a Templates folder beside the executing assembly; a
        /// file there takes precedence over the embedded resource for the same receipt kind.
        /// </summary>
        static readonly string APP_FULL_PATH = Assembly.GetExecutingAssembly().Location;
        static readonly string APP_DIRECTORY = Path.GetDirectoryName(APP_FULL_PATH);
        static readonly string RECEIPT_TEMPLATE_FILE_PATH = Path.Combine(APP_DIRECTORY, "Templates", "Receipt.xaml");
        static readonly string DEPOSIT_RECEIPT_TEMPLATE_FILE_PATH = Path.Combine(APP_DIRECTORY, "Templates", "DepositReceipt.xaml");
        static readonly string WITHDRAW_RECEIPT_TEMPLATE_FILE_PATH = Path.Combine(APP_DIRECTORY, "Templates", "WithdrawReceipt.xaml");

        /// <summary>
        /// Used only to supply a register name when an invoice arrives without its Register loaded.
        /// </summary>
        [Import]
        Modules.ShiftManagerModule ShiftManager { get; set; }

        [Import]
        IViewModelLocator<IUserMemberViewModel> UserLocator { get; set; }

        [Import]
        IViewModelLocator<IUserOperatorViewModel> UserOperatorLocator { get; set; }

        [Import]
        LocalizationService LocalizationService { get; set; }

        [Import]
        ServicesManagerService ServiceManager { get; set; }

        [Import]
        POSDeviceManagerService DeviceService { get; set; }

        /// <summary>
        /// Resolves display names for non-negative payment method ids on invoice receipts.
        /// </summary>
        [Import]
        IViewModelLocator<PaymentMethodViewModel> PaymentMethodLocator { get; set; }

        /// <summary>
        /// Synchronous path for an invoice already in memory: it always renders through the XAML
        /// template to the named queue and does not consult the device configuration.
        /// CreateViewModel enumerates InvoiceLines and InvoicePayments, so both must be loaded.
        /// </summary>
        public void PrintInvoiceReceipt(Invoice invoice, string printQueueName)
        {
            if (string.IsNullOrWhiteSpace(printQueueName))
                throw new ArgumentNullException(nameof(printQueueName));

            var model = CreateViewModel(invoice);
            PrintReceipt(model, printQueueName);
        }

        /// <summary>
        /// Each missing prerequisite (printer configuration, a current generic printer, a current
        /// service) ends the call silently instead of throwing, and an id that matches no invoice
        /// prints nothing.
        /// </summary>
        public async Task PrintInvoiceReceiptAsync(int invoiceId)
        {
            if (!DeviceService.HasPrinterConfiguration)
                return;

            var printer = DeviceService.GetCurrent<POSDeviceService.IPOSDeviceGenericPrinter>();

            if (printer is null)
                return;

            // CreateViewModel reads the lines, the payments and the register name, so these
            // navigation properties are requested together with the invoice.
            var filter = new FilterSet { new Filter("Id", invoiceId) };
            filter.Includes.Add("InvoiceLines");
            filter.Includes.Add("InvoicePayments");
            filter.Includes.Add("Register");

            var currentService = ServiceManager.Current;

            if (currentService is null)
                return;

            var foundInvoice = (await currentService.InvoiceGetAsync(filter, true)).SingleOrDefault();

            if (foundInvoice is not null)
            {
                // The creator is fetched separately so the receipt can show the operator's
                // username; with no CreatedById that username stays null.
                if (foundInvoice.CreatedById.HasValue)
                {
                    foundInvoice.CreatedBy = await currentService.UserOperatorGetAsync(foundInvoice.CreatedById.Value);
                }

                var viewModel = CreateViewModel(foundInvoice);
                // Printers exposing IPOSDevicePrinter get the templated, rasterized layout through
                // the Windows queue named after the device. Any other generic printer receives
                // only the model's ToString text through the device service's receipt printer, and
                // nothing prints if that printer is null.
                if (printer is POSDeviceService.IPOSDevicePrinter)
                    PrintReceipt(viewModel, printer.Name);
                else
                    DeviceService.ReceiptPrinter?.Print(viewModel.ToString());
            }
        }

        /// <summary>
        /// isWithdraw only selects the withdraw templates on the queue-based path; the text path
        /// and the view model are the same for both kinds.
        /// </summary>
        public async Task PrintDepositTransactionReceiptAsync(int depositTransactionId, bool isWithdraw = false)
        {
            if (!DeviceService.HasPrinterConfiguration)
                return;

            var printer = DeviceService.GetCurrent<POSDeviceService.IPOSDeviceGenericPrinter>();

            if (printer is null)
                return;

            var currentService = ServiceManager.Current;

            if (currentService is null)
                return;

            var info = await currentService.DepositTransactionInfoGetAsync(depositTransactionId);

            // The model starts from the transaction info alone, with PointsAward fixed at 0 for
            // these receipts.
            var model = new DepositReceiptViewModel
            {
                Id = depositTransactionId,
                TransactionAmount = info.Amount,
                CurrentBalance = info.CurrentBalance,
                PreviousBalance = info.PreviousBalance,
                CreatedTime = info.CurrentTransactionDate,
                OperatorId = info.CreatedById,
                OperatorUsername = info.CreatedByUsername,
                RegisterId = info.RegisterId,
                RegisterName = info.RegisterName,
                PointsAward = 0,
                CustomerUsername = info.Username,
                CustomerId = info.UserId
            };

            // When the locator already holds the customer's view model, its username replaces the
            // one from the info and its guest flag is copied; otherwise IsGuestCustomer keeps its
            // default.
            var customerVm = UserLocator.TryGetViewModel(info.UserId);

            if (customerVm is not null)
            {
                model.CustomerUsername = customerVm.UserName;
                model.IsGuestCustomer = customerVm.IsGuest;
            }

            var paymentMethodTotal = info.Amount;

            // A payment line is added only for deposits that carry a payment method. Withdrawals
            // and deposits without a method print with no Payments list, and the single line
            // carries the whole transaction amount.
            if (info.PaymentMethodId is int paymentMethodId && info.CurrentTransactionType == DepositTransactionType.Deposit)
            {
                var paymentMethodType = (PaymentMethodType)paymentMethodId;
                string paymentMethodName = null;

                // If the PaymentMethodId is not a live payment method, it must be a generic one defined by the PaymentMethodType enum
                // Negative values of PaymentMethodId are assumed to originate from PaymentMethodType enums
                if (paymentMethodId < 0)
                {
                    paymentMethodName = LocalizationService.Loc(paymentMethodType);
                }
                // Otherwise, use the payment method name provided with the transaction info
                else
                {
                    paymentMethodName = info.PaymentMethodName;
                }

                // Either source can yield null, and the localized UNKNOWN text fills the gap. For
                // example, a positive id with no PaymentMethodName prints as UNKNOWN.
                paymentMethodName = paymentMethodName ?? LocalizationService.Loc("UNKNOWN");

                // Build and attach the receipt line view model
                model.Payments = new List<InvoiceReceiptPaymentViewModel>
                {
                    new InvoiceReceiptPaymentViewModel
                    {
                        Amount = paymentMethodTotal,
                        PaymentMethodId = paymentMethodId,
                        PaymentMethod = paymentMethodType,
                        MethodName = paymentMethodName
                    }
                };
            }

            if (printer is POSDeviceService.IPOSDevicePrinter)
                PrintReceipt(model, printer.Name, isWithdraw);
            else
                DeviceService.ReceiptPrinter?.Print(model.ToString());
        }

        /// <summary>
        /// Invoice receipt rendering: resolves the template, binds the model, paginates the result
        /// to XPS and submits ReceiptCount jobs.
        /// </summary>
        void PrintReceipt(InvoiceReceiptViewModel model, string printQueueName)
        {
            var resource = Assembly.GetEntryAssembly();
            // IsCustomTemplate tells the bound template whether the override file or the embedded
            // resource supplies it.
            var useCustomReceiptTemplate = File.Exists(RECEIPT_TEMPLATE_FILE_PATH);
            model.IsCustomTemplate = useCustomReceiptTemplate;

            DataTemplate dataTemplate;
            using (var templateStream = useCustomReceiptTemplate ?
                new FileStream(RECEIPT_TEMPLATE_FILE_PATH, FileMode.Open, FileAccess.Read) :
                resource.GetManifestResourceStream(EMBEDED_TEMPLATE_RECEIPT))
            {

                // GetManifestResourceStream returns null when the resource name is absent, and
                // that surfaces here as an ArgumentNullException naming the stream.
                if (templateStream is null)
                    throw new ArgumentNullException(nameof(templateStream));

                // These prefix mappings let template files omit their own xmlns declarations. The
                // default prefix maps to WPF presentation, x to XAML, lex to the localization
                // extension and wd to a CLR namespace in DataInterfaces.
                var context = new ParserContext();
                context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                context.XmlnsDictionary.Add("lex", "http://wpflocalizeextension.codeplex.com");
                context.XmlnsDictionary.Add("wd", "clr-namespace:System.Windows.Data;assembly=DataInterfaces");

                // The as cast yields null when the template's root is not a DataTemplate, and the
                // control then has no explicit ContentTemplate.
                dataTemplate = XamlReader.Load(templateStream, context) as DataTemplate;
            }

            // NaN width and height mean auto size. CreateDocument temporarily pins the width to
            // the page while rendering and puts NaN back afterwards.
            var element = new ContentControl
            {
                Content = model,
                ContentTemplate = dataTemplate,
                DataContext = model,
                Width = double.NaN,
                Height = double.NaN
            };

            // The out PrintQueue is the queue whose capabilities sized the pages, and the jobs
            // below are added to that same queue.
            var document = CreateDocument(printQueueName, element, out PrintQueue printQueue);
            var printerConfig = DeviceService?.Configuration?.Printer;

            // A PrintingCanceledException from any step inside ends printing without an error, and
            // jobs already added stay queued.
            try
            {
                using (var xpsStream = new MemoryStream())
                {
                    ConvertToXps(document, xpsStream);

                    // Uses ReceiptCount copies, or 1 when no printer configuration exists. For
                    // example, a count of 2 adds two jobs with identical bytes, and a count of 0
                    // or less adds none.
                    for (var i = 1; i <= (printerConfig?.ReceiptCount ?? 1); i++)
                    {
                        using (var job = printQueue.AddJob())
                        using (var jobStream = job.JobStream)
                        {
                            // Each job receives the complete in-memory XPS package written
                            // straight into its job stream.
                            jobStream.Write(xpsStream.ToArray(), 0, (int)xpsStream.Length);
                        }
                    }
                }
            }
            catch (PrintingCanceledException)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Follows the same flow as the invoice overload, but isWithdraw picks both the override
        /// file and the embedded resource, and the copy count comes from DepositReceiptCount. For
        /// example, isWithdraw true with no WithdrawReceipt.xaml present loads the embedded
        /// withdraw template even if a DepositReceipt.xaml override exists.
        /// </summary>
        void PrintReceipt(DepositReceiptViewModel model, string printQueueName, bool isWithdraw)
        {
            var resource = Assembly.GetEntryAssembly();
            var depositReceiptTemplateFilePath = DEPOSIT_RECEIPT_TEMPLATE_FILE_PATH;
            if (isWithdraw)
            {
                depositReceiptTemplateFilePath = WITHDRAW_RECEIPT_TEMPLATE_FILE_PATH;
            }

            var useCustomReceiptTemplate = File.Exists(depositReceiptTemplateFilePath);
            model.IsCustomTemplate = useCustomReceiptTemplate;

            var embededTemplateReceipt = EMBEDED_DEPOSIT_TEMPLATE_RECEIPT;
            if (isWithdraw)
            {
                embededTemplateReceipt = EMBEDED_WITHDRAW_TEMPLATE_RECEIPT;
            }

            DataTemplate dataTemplate;
            using (var templateStream = useCustomReceiptTemplate ?
                new FileStream(depositReceiptTemplateFilePath, FileMode.Open, FileAccess.Read) :
                resource.GetManifestResourceStream(embededTemplateReceipt))
            {

                if (templateStream is null)
                    throw new ArgumentNullException(nameof(templateStream));

                var context = new ParserContext();
                context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                context.XmlnsDictionary.Add("lex", "http://wpflocalizeextension.codeplex.com");
                context.XmlnsDictionary.Add("wd", "clr-namespace:System.Windows.Data;assembly=DataInterfaces");

                dataTemplate = XamlReader.Load(templateStream, context) as DataTemplate;
            }

            var element = new ContentControl
            {
                Content = model,
                ContentTemplate = dataTemplate,
                DataContext = model,
                Width = double.NaN,
                Height = double.NaN
            };

            var document = CreateDocument(printQueueName, element, out PrintQueue printQueue);
            var printerConfig = DeviceService?.Configuration?.Printer;

            try
            {
                using (var xpsStream = new MemoryStream())
                {
                    ConvertToXps(document, xpsStream);

                    for (var i = 1; i <= (printerConfig?.DepositReceiptCount ?? 1); i++)
                    {
                        using (var job = printQueue.AddJob())
                        using (var jobStream = job.JobStream)
                        {
                            jobStream.Write(xpsStream.ToArray(), 0, (int)xpsStream.Length);
                        }
                    }
                }
            }
            catch (PrintingCanceledException)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Flattens the entity into receipt rows: every invoice line becomes a receipt line, and
        /// only payments with a loaded Payment become receipt payments.
        /// </summary>
        InvoiceReceiptViewModel CreateViewModel(Invoice invoice)
        {
            var model = new InvoiceReceiptViewModel
            {
                Id = invoice.Id,
                Total = invoice.Total,
                TaxTotal = invoice.TaxTotal,
                SubTotal = invoice.SubTotal,
                CreatedTime = invoice.CreatedTime,
                OperatorId = invoice.CreatedById,
                OperatorUsername = invoice.CreatedBy?.Username,
                RegisterName = invoice.Register?.Name,
                RegisterId = invoice.RegisterId,
                PointsAward = invoice.InvoiceLines.DefaultIfEmpty().Sum(il => il.PointsAward)
            };

            // Customer fields are filled only when the locator already has a view model for
            // invoice.UserId.
            var customerVm = UserLocator.TryGetViewModel(invoice.UserId);

            if (customerVm is not null)
            {
                model.CustomerUsername = customerVm.UserName;
                model.CustomerDeposits = customerVm.Deposits;
                model.CustomerUsername = customerVm.UserName;
                model.IsGuestCustomer = customerVm.IsGuest;
            }

            // Falls back to the current shift's register when the invoice's Register navigation is
            // not loaded; with no ShiftManager the name stays null.
            if (invoice.Register is null)
            {
                model.RegisterName = ShiftManager?.Register.Name;
            }

            model.InvoiceLines = invoice.InvoiceLines.Select(il =>
            {
                var viewModel = new InvoiceReceiptLineViewModel
                {
                    ProductName = il.ProductName,
                    Quantity = il.Quantity,
                    Total = il.Total,
                    UnitPrice = il.UnitPrice,
                    TaxRate = il.TaxRate,
                    PointsTotal = il.PointsTotal,
                    PointsAward = il.PointsAward
                };

                // Only the extended line type carries bundle data. A line with a BundleLineId is
                // flagged as bundled, and plain InvoiceLine rows stay unflagged.
                if (il is InvoiceLineExtended ilx)
                {
                    viewModel.IsBundledLine = ilx.BundleLineId.HasValue;
                }

                return viewModel;
            }).ToList();

            model.Payments = invoice.InvoicePayments.Where(invoicePayment => invoicePayment.Payment is not null).Select(invoicePayment =>
            {
                var paymentModel = new InvoiceReceiptPaymentViewModel
                {
                    Amount = invoicePayment.Amount,
                    PaymentMethodId = invoicePayment?.Payment.PaymentMethodId ?? 0,
                    PaymentMethod = 0
                };

                // Negative ids denote generic methods from PaymentMethodType, named by localizing
                // the enum value, which is also stored in PaymentMethod. Non-negative ids are
                // configured methods: PaymentMethod stays 0 and the name comes from the locator,
                // or the localized UNKNOWN text when the locator has no view model.
                if (paymentModel.PaymentMethodId < 0)
                {
                    paymentModel.MethodName = LocalizationService.Loc((PaymentMethodType)paymentModel.PaymentMethodId);
                    paymentModel.PaymentMethod = (PaymentMethodType)paymentModel.PaymentMethodId;
                }
                else
                {
                    var viewModel = PaymentMethodLocator.TryGetViewModel(paymentModel.PaymentMethodId);

                    if (viewModel is not null)
                    {
                        paymentModel.MethodName = viewModel.DisplayName;
                    }
                    else
                    {
                        paymentModel.MethodName = LocalizationService.Loc("UNKNOWN");
                    }
                }

                return paymentModel;
            }).ToList();

            return model;
        }

        /// <summary>
        /// Wraps the one FixedDocument in a single-reference FixedDocumentSequence and writes that
        /// sequence's paginator into an XPS package created over outputStream.
        /// </summary>
        void ConvertToXps(FixedDocument fixedDoc, Stream outputStream)
        {
            using (Package xpsPackage = Package.Open(outputStream, FileMode.Create))
            using (XpsDocument xpsDocument = new XpsDocument(xpsPackage, CompressionOption.Normal))
            {
                XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                FixedDocumentSequence fixedDocSeq = new FixedDocumentSequence();
                DocumentReference docReference = new DocumentReference();
                docReference.BeginInit();
                docReference.SetDocument(fixedDoc);
                docReference.EndInit();
                fixedDocSeq.References.Add(docReference);
                xpsWriter.Write(fixedDocSeq.DocumentPaginator);

                // Closing the document and package here flushes all package parts into
                // outputStream before the caller reads it back with ToArray.
                xpsDocument.Close();
                xpsPackage.Close();
            }
        }

        /// <summary>
        /// Resolves the queue by name on the local print server and hands it back through
        /// printQueue, so jobs go to the queue whose capabilities sized the pages.
        /// </summary>
        public FixedDocument CreateDocument(string queueName, FrameworkElement element, out PrintQueue printQueue)
        {
            if (string.IsNullOrWhiteSpace(queueName))
                throw new ArgumentNullException(nameof(queueName));
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            using (var localPrintServer = new LocalPrintServer())
            {
                printQueue = localPrintServer.GetPrintQueue(queueName);
                return CreateDocument(printQueue, element);
            }
        }

        /// <summary>
        /// Rasterizes element and splits the bitmap into pages. The scale factor num is dpiY / 96
        /// and is applied to both axes; at the default 300 dpi it is 3.125, so an imageable width
        /// of 280 units becomes an 875-pixel-wide bitmap.
        /// </summary>
        public FixedDocument CreateDocument(PrintQueue printQueue, FrameworkElement element, double dpiX = 300.0, double dpiY = 300.0)
        {
            if (printQueue is null)
                throw new ArgumentNullException(nameof(printQueue));

            var frameworkElement = element;
            Bitmap image = null;
            var capabilities = printQueue.GetPrintCapabilities(printQueue.DefaultPrintTicket);
            printQueue.DefaultPrintTicket.PageBorderless = PageBorderless.None;
            var num = dpiY / 96.0;
            var fixedDocument = new FixedDocument();
            try
            {
                // Width is pinned to the imageable width, then an unbounded measure yields the
                // content's natural height. The second measure and the arrange fix the element at
                // that width and height before it is rendered.
                frameworkElement.Width = capabilities.PageImageableArea.ExtentWidth;
                frameworkElement.UpdateLayout();
                frameworkElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                frameworkElement.UpdateLayout();
                var size = new Size(capabilities.PageImageableArea.ExtentWidth, frameworkElement.DesiredSize.Height);
                frameworkElement.Measure(size);
                frameworkElement.Arrange(new Rect(size));
                var renderTargetBitmap = new RenderTargetBitmap((int)(capabilities.PageImageableArea.ExtentWidth * num), (int)(frameworkElement.ActualHeight * num), dpiX, dpiY, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(frameworkElement);
                var pngBitmapEncoder = new PngBitmapEncoder();
                pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                using (var memoryStream = new MemoryStream())
                {
                    pngBitmapEncoder.Save(memoryStream);
                    image = new Bitmap(memoryStream);
                    pngBitmapEncoder = null;
                }
                using (image)
                {
                    fixedDocument.DocumentPaginator.PageSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                    var top = 0;
                    var bottom = 0;
                    // num1 is one page's height in bitmap rows. For example, an imageable height
                    // of 1000 at 300 dpi gives 3125 rows, so a 7000-row image is cut near rows
                    // 3125 and 6250, each cut possibly moved up, and the remaining rows form the
                    // last page.
                    var num1 = (int)(capabilities.PageImageableArea.ExtentHeight * num);
                    // Cuts are made only while more than a page remains below top; this keeps
                    // every cut below image.Height, so the final slice added after the loop holds
                    // at least one row.
                    while (top < image.Height - num1)
                    {
                        top += num1;
                        // The cut moves up to the nearest uniform row between the previous cut and
                        // the page boundary, so content is not split mid-line; if no such row
                        // exists the cut stays at the boundary.
                        top = FindRowBreakpoint(image, bottom, top);
                        var pageContent = GeneratePageContent(image, bottom, top, fixedDocument.DocumentPaginator.PageSize.Width, fixedDocument.DocumentPaginator.PageSize.Height, capabilities, 0, 0);
                        fixedDocument.Pages.Add(pageContent);
                        bottom = top;
                    }
                    var pageContent1 = GeneratePageContent(image, bottom, image.Height, fixedDocument.DocumentPaginator.PageSize.Width, fixedDocument.DocumentPaginator.PageSize.Height, capabilities, 0, 0);
                    fixedDocument.Pages.Add(pageContent1);
                    return fixedDocument;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Whether pagination succeeded or threw, this restores the element to auto width
                // and lays it out against the imageable area. It also clears any application-wide
                // override cursor.
                frameworkElement.Width = double.NaN;
                frameworkElement.UpdateLayout();
                frameworkElement.LayoutTransform = new ScaleTransform(1.0, 1.0);
                var size1 = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                frameworkElement.Measure(size1);
                frameworkElement.Arrange(new Rect(new Point(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight), size1));
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Scans rows from bottomLine up to just above topLine and returns the first whose pixel
        /// values have a standard deviation below SDLimit, or bottomLine when none qualifies. Each
        /// pixel is read as four bytes, with bytes 1 to 3 combined into one 24-bit value, and the
        /// deviation is taken against a running mean updated pixel by pixel.
        /// </summary>
        unsafe int FindRowBreakpoint(Bitmap bmp, int topLine, int bottomLine)
        {
            var SDLimit = 1627500.0;
            // The bits are locked read-only for pointer access, and UnlockBits runs before either
            // return, so later cropping in GeneratePageContent works on an unlocked bitmap.
            var bitmapdata = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            var stride = bitmapdata.Stride;
            var scan0 = bitmapdata.Scan0;
            byte* ptr = (byte*)(void*)scan0;

            for (int i = bottomLine; i > topLine; i--)
            {
                var num1 = 0;
                double val1 = 0.0;
                double num2 = 0.0;
                // Rows are addressed with Stride rather than width times four, because locked rows
                // may be padded.
                ptr = (byte*)(void*)scan0 + stride * i;
                for (var j = 0; j < bmp.Width; j++)
                {
                    ++num1;
                    var num3 = ptr[1] << 16 | ptr[2] << 8 | ptr[3];
                    val1 += num3;
                    var num4 = val1 / num1;
                    num2 += (num3 - num4) * (num3 - num4);
                    ptr += 4;
                }
                if (Math.Sqrt(num2 / num1) < SDLimit)
                {
                    bmp.UnlockBits(bitmapdata);
                    return i;
                }
            }
            bmp.UnlockBits(bitmapdata);
            return bottomLine;
        }

        /// <summary>
        /// Frees the GDI bitmap handles that GeneratePageContent creates with GetHbitmap, which the
        /// garbage collector does not release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Turns rows top up to but not including bottom of bmp into one fixed page. The crop spans
        /// the full bitmap width; it is copied to a GDI bitmap handle and converted to a WPF
        /// BitmapSource sized to the crop's pixel dimensions.
        /// </summary>
        PageContent GeneratePageContent(Bitmap bmp, int top, int bottom, double pageWidth, double PageHeight, PrintCapabilities capabilities, int horzBorder = 0, int vertBorder = 0)
        {

            var fixedPage = new FixedPage()
            {
                Width = pageWidth,
                Height = PageHeight
            };

            var height = bottom - top;
            Image image;
            BitmapSource imageSource;
            using (var cropped = bmp.Clone(new Rectangle(0, top, bmp.Width, height), bmp.PixelFormat))
            {
                image = new Image();
                var hBitmap = cropped.GetHbitmap();
                try
                {
                    imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(cropped.Width, cropped.Height));
                }
                finally
                {
                    // The handle is deleted even when the conversion throws.
                    DeleteObject(hBitmap);
                }
            }
            image.Source = imageSource;
            image.VerticalAlignment = VerticalAlignment.Top;
            fixedPage.Children.Add(image);
            var pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(fixedPage);
            fixedPage.Margin = new Thickness(horzBorder, vertBorder, horzBorder, vertBorder);
            // The image is placed at the imageable origin and sized to the imageable area less the
            // borders; every shown caller passes zero borders, so each slice fills the full
            // imageable area.
            FixedPage.SetLeft(image, capabilities.PageImageableArea.OriginWidth);
            FixedPage.SetTop(image, capabilities.PageImageableArea.OriginHeight);
            image.Width = capabilities.PageImageableArea.ExtentWidth - horzBorder * 2;
            image.Height = capabilities.PageImageableArea.ExtentHeight - vertBorder * 2;
            return pageContent;
        }
    }
}
