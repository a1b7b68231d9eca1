using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using SharedLib.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents the view model proxy class for client's task edit view.
    /// </summary>
    public class ClientTaskEditViewModelProxy : ValidateViewModelBase<IView>, ISourceConverter<ClientTask>, IUseOrder
    {

        /// <summary>
        /// Leaves Proxy null; it must be assigned before ToSource is called.
        /// </summary>
        public ClientTaskEditViewModelProxy() : base(null)
        {
        }
        /// <summary>
        /// Creates a new instance of <see cref="ClientTaskEditViewModelProxy"/> class.
        /// </summary>
        /// <param name="entity"><see cref="ClientTask"/> that is used to set values for current instance.</param>
        public ClientTaskEditViewModelProxy(ClientTask entity) : base(null)
        {
            // Proxy is not filled from the entity, so the caller has to assign it afterwards. A
            // null entity fails inside FromSource.
            FromSource(entity);
        }
        public int id;
        /// <summary>
        /// Gets identifier of this instance.
        /// </summary>
        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }
        public int taskBaseId;

        private bool isEnabled;

        public int useOrder;

        private ClientTaskActivationType activation;

        /// <summary>
        /// Gets or sets <see cref="TaskBaseEditViewModelProxy"/>.
        /// </summary>
        public TaskBaseEditViewModelProxy Proxy { get; set; }
        /// <summary>
        /// Gets or sets a value that indicates if task is enabled for run.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }
        /// <summary>
        /// Gets or sets order of executing tasks.
        /// </summary>
        public int UseOrder
        {
            get => useOrder;
            set => SetProperty(ref useOrder, value);
        }
        /// <summary>
        /// Gets the category of the client task; client tasks have none, so it is 0.
        /// </summary>
        public int TaskCategoryId { get; }

        /// <summary>
        /// Gets or sets activation of task.
        /// </summary>
        public ClientTaskActivationType Activation
        {
            get => activation;
            set => SetProperty(ref activation, value);
        }

        /// <summary>
        /// TaskBaseId is taken from Proxy.Id, not from the taskBaseId field, so a null Proxy throws
        /// here.
        /// </summary>
        public ClientTask ToSource() => new ClientTask()
        {
            Id = Id,
            Activation = Activation,
            UseOrder = UseOrder,
            IsEnabled = IsEnabled,
            TaskBaseId = Proxy.Id
        };
        /// <summary>
        /// Copies only the scalar fields; TaskBaseId and Proxy are left unchanged. There is no null
        /// check, so a null source throws on the first access.
        /// </summary>
        public void FromSource(ClientTask source)
        {
            Id = source.Id;
            UseOrder = source.UseOrder;
            IsEnabled = source.IsEnabled;
            Activation = source.Activation;
        }
    }
}
