using SharedLib.ViewModels;
using SharedLib.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// Edit proxy of an entity that several executables share.
    /// </summary>
    public interface IProxyItem
    {
        /// <summary>
        /// Gets or sets the id of the entity.
        /// </summary>
        int Id { get; set; }
    }

    /// <summary>
    /// Tree item that stands for a shared proxy under an executable.
    /// </summary>
    public interface IItemAdapter
    {
        /// <summary>
        /// Gets the proxy.
        /// </summary>
        ValidateViewModelBase<IView> Item { get; }
    }

    /// <summary>
    /// Adapter that keeps the id of its proxy's entity.
    /// </summary>
    public interface IProxyAdapterItemId
    {
        /// <summary>
        /// Gets or sets the id of the proxy's entity.
        /// </summary>
        int ItemId { get; set; }
    }

    /// <summary>
    /// Tree item that the remove command may take out of its parent.
    /// </summary>
    public interface IRemoveableItem
    {
    }
}
