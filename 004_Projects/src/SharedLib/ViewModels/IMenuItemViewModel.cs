using SkinInterfaces;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Menu item bound to a command.
    /// </summary>
    public interface IMenuItemViewModel
    {
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        string Header { get; set; }

        /// <summary>
        /// Gets or sets the name of the icon resource.
        /// </summary>
        string IconResource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the icon is a vector icon.
        /// </summary>
        bool IsVectorIcon { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the item is a separator.
        /// </summary>
        bool IsSeperator { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the item is hidden while its command can't execute.
        /// </summary>
        bool CantExecuteHide { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        IExecutionChangedAwareCommand Command { get; set; }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        object CommandParameter { get; set; }
    }
}
