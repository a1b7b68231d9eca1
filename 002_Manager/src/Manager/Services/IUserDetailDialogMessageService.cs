namespace Manager.Services
{
    /// <summary>
    /// Shows messages over the user detail dialog.
    /// </summary>
    public interface IUserDetailDialogMessageService : IManagerMessageService
    {
    }
}
