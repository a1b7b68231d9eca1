/*
 * Models printable receipts for deposits and invoices. The abstract base holds the header data
 * shared by both kinds of receipt, plus their payments, and its ToText method builds the
 * plain-text layout. Each subclass supplies only its body lines through ToString. Line and payment
 * models are plain property bags; ReceiptProductName formats an invoice line's label according to
 * whether the line is bundled and how large its quantity is.
 */
namespace Manager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SharedLib;
    using IO = System.IO;

    public abstract class ReceiptViewModelBase
    {
        public bool IsCustomTemplate { get; set; }
        /// <summary>
        /// Resolved against the process's current directory at the moment it is read, so changing
        /// the working directory changes the path.
        /// </summary>
        public string LogoPath => IO.Path.Combine(Environment.CurrentDirectory, "logo.jpg");
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public string CustomerUsername { get; set; }
        public bool IsGuestCustomer { get; set; }
        public int? OperatorId { get; set; }
        public string OperatorUsername { get; set; }
        public DateTime CreatedTime { get; set; }
        public int? RegisterId { get; set; }
        public string RegisterName { get; set; }
        public decimal Change { get; set; }
        public int PointsAward { get; set; }
        /// <summary>
        /// These three flags are false, rather than throwing, when Payments is null.
        /// </summary>
        public bool HasCashPayments => Payments?.Any(payment => payment.PaymentMethod == PaymentMethodType.CASH) ?? false;
        public bool HasDepositPayments => Payments?.Any(payment => payment.PaymentMethod == PaymentMethodType.DEPOSIT) ?? false;
        public bool HasPointsPayments => Payments?.Any(payment => payment.PaymentMethod == PaymentMethodType.LOYALTY_POINTS) ?? false;
        public IEnumerable<InvoiceReceiptPaymentViewModel> Payments { get; set; }

        /// <summary>
        /// Gets the receipt as text, for printers that print lines: the header, the body lines and the payments.
        /// </summary>
        protected string ToText(IEnumerable<string> body)
        {
            // The header is three lines: the id with the creation time in the culture's general
            // short format, then the register and operator names, then the customer username. For
            // Id 42 the first line starts with "#42 ".
            var lines = new List<string> { $"#{Id} {CreatedTime:g}", $"{RegisterName} {OperatorUsername}", CustomerUsername };
            lines.AddRange(body);
            // A null Payments adds no payment lines; each payment prints as its method name and
            // its amount with two decimals.
            lines.AddRange((Payments ?? Enumerable.Empty<InvoiceReceiptPaymentViewModel>()).Select(payment => $"{payment.MethodName} {payment.Amount:N2}"));
            // Joins with the platform newline and appends one more, so the text always ends with a
            // line break.
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }
    }

    public class DepositReceiptViewModel : ReceiptViewModelBase
    {
        public decimal TransactionAmount { get; set; }
        public decimal CurrentBalance { get; set; }
        public decimal PreviousBalance { get; set; }

        /// <summary>
        /// The body is a single line: previous balance, transaction amount, current balance, each
        /// with two decimals.
        /// </summary>
        public override string ToString() => ToText(new[] { $"{PreviousBalance:N2} {TransactionAmount:N2} {CurrentBalance:N2}" });
    }

    public class InvoiceReceiptViewModel : ReceiptViewModelBase
    {
        public decimal? CustomerDeposits { get; set; }
        public decimal Total { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal SubTotal { get; set; }
        public IEnumerable<InvoiceReceiptLineViewModel> InvoiceLines { get; set; }

        /// <summary>
        /// Each invoice line prints its receipt label and total, followed by a subtotal-and-tax
        /// line and a final total line. A null InvoiceLines yields only those last two lines.
        /// </summary>
        public override string ToString() => ToText((InvoiceLines ?? Enumerable.Empty<InvoiceReceiptLineViewModel>())
            .Select(line => $"{line.ReceiptProductName} {line.Total:N2}")
            .Concat(new[] { $"{SubTotal:N2} {TaxTotal:N2}", $"{Total:N2}" }));
    }

    public class InvoiceReceiptLineViewModel
    {
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Total { get; set; }
        public decimal TaxRate { get; set; }
        public int? PointsTotal { get; set; }
        public int PointsAward { get; set; }
        public bool IsBundledLine { get; set; }
        public string ReceiptProductName
        {
            get
            {
                // A bundled line reads like "2 x Cola". An unbundled line with quantity above 1
                // gets a second, indented line holding the quantity and the unit price in the
                // current culture's currency format: quantity 3 gives "Cola", a newline, "  3
                // x     " and the price. Any other line is just the name. The embedded \n stays
                // inside one entry when ToText joins the lines.
                return (IsBundledLine) ? Quantity.ToString("N0") + " x " + ProductName :
                    (!IsBundledLine && Quantity > 1) ? (ProductName + "\n  " + Quantity.ToString("N0") + "     x     " + UnitPrice.ToString("C")) : ProductName;
            }
        }
    }

    public class InvoiceReceiptPaymentViewModel
    {
        public string MethodName { get; set; }
        public decimal Amount { get; set; }
        public int PaymentMethodId { get; set; }
        public PaymentMethodType PaymentMethod { get; set; }
        /// <summary>
        /// Same test that HasPointsPayments applies on the receipt.
        /// </summary>
        public bool IsPointsPayment => PaymentMethod == PaymentMethodType.LOYALTY_POINTS;
    }
}
