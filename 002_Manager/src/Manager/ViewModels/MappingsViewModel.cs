/*
 * Holds drive mappings as MappingEditViewModelProxy items, with no view of its own, and opens a
 * MappingEditViewModel dialog from the import container to add or edit them. Before each dialog it
 * works out which letters A: to Z: are still free and which mount types can be offered. It also
 * hands over the current items so the dialog can reject a duplicate mount point.
 */
namespace Manager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using CyClone;
    using Welvinex.DAL.Entities;
    using SharedLib.Plugins;
    using SharedLib.ViewModels;
    using SharedLib.Views;

    /// <summary>MappingsViewModel.</summary>
    [Export]
    public class MappingsViewModel : ItemsListViewModelBaseOfType<MappingEditViewModelProxy, IView>
    {
        /// <summary>Initializes a new instance of the <see cref="MappingsViewModel"/> class.</summary>
        public MappingsViewModel()
            : base((IView)null)
        {
            this.IsTrackingModifications = true;
        }

        /// <summary>Determines whether this instance [can add command] the specified parameter.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns><c>true</c> if this instance can execute command add; otherwise, <c>false</c>.</returns>
        protected override bool OnCanAddCommand(object parameter)
        {
            // Adding is always allowed; if no drive letter is free, only the virtual folder type
            // is offered.
            return true;
        }

        /// <summary>Called when [add command].</summary>
        /// <param name="parameter">The parameter.</param>
        protected override void OnAddCommand(object parameter)
        {
            var letters = this.GetAvaliableLetters();
            var types = this.GetAvaliableDriveTypes();
            // Network drive is the default whenever a letter is free, because it is only in the
            // dictionary in that case; otherwise the default is virtual folder.
            var type = types.ContainsKey(MountPointType.NetworkDrive) ? MountPointType.NetworkDrive : MountPointType.VirtualFolder;

            var viewModel = ImportComposer.Container.GetExportedValue<MappingEditViewModel>();
            viewModel.ValidationList = this.Items;
            viewModel.DriveLetters = letters;
            viewModel.DriveTypes = types;
            // Type is set after DriveLetters, because the Type setter picks the last free letter
            // as the mount point for drive types.
            viewModel.Type = type;
            viewModel.Validate();

            if (viewModel.ShowDialog() == true)
            {
                var mapping = viewModel.ToSource();
                this.Add(mapping);
            }
        }

        /// <summary>Called when [edit command].</summary>
        /// <param name="parameter">The parameter.</param>
        protected override void OnEditCommand(object parameter)
        {
            var viewModel = this.SelectedItem;

            // The edited item is excluded, so the letter it already uses is still offered to it.
            var letters = this.GetAvaliableLetters(viewModel);
            var types = this.GetAvaliableDriveTypes(viewModel);

            var editViewModel = ImportComposer.Container.GetExportedValue<MappingEditViewModel>();
            editViewModel.ValidationList = this.Items;
            editViewModel.DriveLetters = letters;
            editViewModel.DriveTypes = types;
            // FromSource runs after the letters and types are set, since it assigns Type, whose
            // setter reads DriveLetters.
            editViewModel.FromSource(viewModel);
            editViewModel.Validate();

            if (editViewModel.ShowDialog() == true)
            {
                var source = editViewModel.ToSource();
                // The dialog's proxy is turned into a Mapping and copied back into the same list
                // item, so the reference held in Items stays the same.
                viewModel.FromSource(source.ToSource());
            }
        }

        /// <summary>Gets the avaliable letters.</summary>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        private IEnumerable<string> GetAvaliableLetters(MappingEditViewModelProxy viewModel = null)
        {
            var usedLetters = this.ItemsOfType<MappingEditViewModelProxy>().Where(x => viewModel == null || x != viewModel).Select(y => y.MountPoint);
            var letters = new List<string>();
            // Code points 0x41 to 0x5A are the uppercase letters, giving "A:" through "Z:".
            for (int index = 0x41; index <= 0x5A; index++)
            {
                letters.Add(char.ConvertFromUtf32(index) + ":");
            }

            // The letter check is case-sensitive; for example, items mounted at "C:" and "D:"
            // leave 24 letters.
            return letters.Where(x => !usedLetters.Contains(x)).ToList();
        }

        private Dictionary<Enum, string> GetAvaliableDriveTypes(MappingEditViewModelProxy proxy = null)
        {
            var types = new Dictionary<Enum, string>();

            // Drive-based types need a free letter to mount on.
            if (this.GetAvaliableLetters(proxy).Count() > 0)
            {
                types.Add(MountPointType.NetworkDrive, "Network Drive");
                types.Add(MountPointType.VirtualDrive, "Virtual Disk");
            }

            // A virtual folder needs no letter, so it is always offered.
            types.Add(MountPointType.VirtualFolder, "Virtual Folder");

            return types;
        }
    }
}
