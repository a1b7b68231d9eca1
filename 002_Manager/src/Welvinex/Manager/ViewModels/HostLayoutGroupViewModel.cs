/*
 * Holds a selectable list of layout groups kept in ascending DisplayOrder, plus a small display
 * wrapper that copies a HostLayoutGroup entity's id, name and display order into notifying
 * properties.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    public class HostLayoutGroupViewModel : SelectViewModelBaseOfType<HostLayoutGroupDisplayViewModel, NullView>, IPartImportsSatisfiedNotification
    {
        #region Constructors

        [ImportingConstructor]
        public HostLayoutGroupViewModel()
        {

        }
        #endregion

        #region IPartImportsSatisfiedNotification Interface

        /// <summary>
        /// Runs once MEF has filled the imports. Adds the DisplayOrder sort and turns on live
        /// sorting, so an item whose DisplayOrder changes moves to its new place without a manual
        /// refresh.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ItemsView.SortDescriptions.Add(new SortDescription(nameof(HostLayoutGroupDisplayViewModel.DisplayOrder), ListSortDirection.Ascending));
            LiveShapingView.IsLiveSorting = true;
        }

        #endregion
    }

    public class HostLayoutGroupDisplayViewModel : PropertyChangedBase, ISourceConverter<HostLayoutGroup>
    {
        private int id;
        private int displayOrder;
        private string name;

        /// <summary>
        /// Filling from the entity in the constructor means a null entity throws
        /// ArgumentNullException and no half-built wrapper is created.
        /// </summary>
        public HostLayoutGroupDisplayViewModel(HostLayoutGroup entity)
        {
            FromSource(entity);
        }

        public string Name { get => name; set => SetProperty(ref name, value); }

        public int Id { get => id; set => SetProperty(ref id, value); }

        public int DisplayOrder { get => displayOrder; set => SetProperty(ref displayOrder, value); }

        #region ISourceConverter Interface

        public void FromSource(HostLayoutGroup source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source));
            }

            Id = source.Id;
            Name = source.Name;
            DisplayOrder = source.DisplayOrder;
        }

        public HostLayoutGroup ToSource()
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
