namespace Manager.Services
{
    /// <summary>
    /// Creates and holds the menus of the menu areas.
    /// </summary>
    public interface IManagerMenuService
    {
    }
}
