using System;
using SharedLib;

namespace Manager.ViewModels
{
    /// <summary>
    /// Gives the one item selected now.
    /// </summary>
    public interface ISingleGetSelectionProvider<T>
    {
        T SelectedItem { get; }
    }

    /// <summary>
    /// Raises an event when the selected item changes.
    /// </summary>
    public interface ISelectedChangedEvent<T>
    {
        event EventHandler<SelectedChangeEventArgs<T>> SelectedChanged;
    }

    /// <summary>
    /// Gives the user selected in the users module.
    /// </summary>
    public interface IUserModuleSelectionProvider : ISingleGetSelectionProvider<IUserMemberViewModel>, ISelectedChangedEvent<IUserMemberViewModel>
    {
    }
}
