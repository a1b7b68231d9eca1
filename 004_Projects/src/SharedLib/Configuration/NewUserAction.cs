namespace SharedLib.Configuration
{
    /// <summary>
    /// What the Manager opens after a user has been created.
    /// </summary>
    public enum NewUserAction
    {
        None,
        Deposit,
        CreditSale,
        Details,
        DepositMoney = Deposit,
        EditUser = Details,
    }
}
