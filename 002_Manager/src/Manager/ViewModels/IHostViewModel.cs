namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a host.
    /// </summary>
    public interface IHostViewModel
    {
        int Id { get; set; }

        string Name { get; set; }

        int Number { get; set; }

        int? HostGroupId { get; set; }

        bool IsOutOfOrder { get; set; }

        int MaximumUsers { get; set; }
    }
}
