namespace Manager.ViewModels
{
    /// <summary>
    /// A host edited in the configuration with the icon it shows.
    /// </summary>
    public interface IHostIconReference
    {
        IconViewModel Icon { get; set; }
    }
}
