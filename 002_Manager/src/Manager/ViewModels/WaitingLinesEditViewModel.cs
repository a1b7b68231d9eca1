using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// The waiting line settings of the host groups and the priorities of the user groups in the lines.
    /// </summary>
    [Export]
    public class WaitingLinesEditViewModel : ItemsListViewModelBaseOfType<WaitingLineEditViewModel, NullView>
    {
        [ImportingConstructor]
        public WaitingLinesEditViewModel()
        {
            IsTrackingModifications = true;
        }

        [Import]
        public WaitingLinePrioritiesViewModel Priorities { get; private set; }

        public override bool HasModifications => base.HasModifications || Priorities.HasModifications;
    }

    /// <summary>
    /// The waiting line of one host group.
    /// </summary>
    public class WaitingLineEditViewModel : PropertyChangedBase, ISourceConverter<HostGroupWaitingLine>
    {
        private bool isEnabled;

        /// <summary>
        /// Gets or sets the id of the host group.
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public void FromSource(HostGroupWaitingLine source)
        {
            IsEnabled = source.IsEnabled;
        }

        public HostGroupWaitingLine ToSource()
        {
            return new HostGroupWaitingLine { Id = Id, IsEnabled = IsEnabled };
        }
    }

    /// <summary>
    /// The place of a user group in the waiting lines.
    /// </summary>
    public class WaitingLinePriorityViewModel : PropertyChangedBase, IDisplayOrder
    {
        private int displayOrder;

        public int UserGroupId { get; set; }

        public string Name { get; set; }

        public int DisplayOrder
        {
            get => displayOrder;
            set => SetProperty(ref displayOrder, value);
        }
    }
}
