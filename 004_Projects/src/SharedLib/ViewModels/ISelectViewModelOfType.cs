namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model holding items of <typeparamref name="TItemType"/> to select from.
    /// </summary>
    public interface ISelectViewModelOfType<TItemType> : ISelectViewModelBase
    {
    }
}
