namespace Manager.ViewModels
{
    /// <summary>
    /// View model of an operator, as the operator locator gives it.
    /// </summary>
    public interface IUserOperatorViewModel : IUserViewModel
    {
    }

    /// <summary>
    /// View model of an operator kept by the Manager.
    /// </summary>
    public interface IManagerUserOperatorViewModel : IUserOperatorViewModel
    {
    }
}
