namespace SharedLib
{
    /// <summary>
    /// The built-in payment methods; their ids are negative, user-defined methods have positive ids.
    /// </summary>
    public enum PaymentMethodType
    {
        Custom = 0,
        CustomPayment = Custom,
        PaymentMethodsCombo = Custom,
        FORMA_PAGAMENTO_TIPO_CASH = Custom,
        Cash = -1,
        CASH = Cash,
        Card = -2,
        Deposit = -3,
        DEPOSIT = Deposit,
        Points = -4,
        LOYALTY_POINTS = Points,
        Voucher = -5,
        InternetAccount = -6,
        CashMixed = -7,
        Return = -8,
    }

    /// <summary>
    /// Kind of deposit transaction: money paid in (a deposit payment) or out, an invoice charged to the deposit or a
    /// refund credited to it.
    /// </summary>
    public enum DepositTransactionType
    {
        Deposit = 0,
        Payment = Deposit,
        Opening = Deposit,
        Withdraw = 1,
        Recharge = Withdraw,
        Charge = 2,
        Credit = 3,
    }
}
