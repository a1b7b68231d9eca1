/*
 * User entry for reservation lists, holding an Id, a name and a group name; every setter goes
 * through SetProperty, and the NonShared export gives each composition request a new instance.
 */
using System.ComponentModel.Composition;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserItemViewModel : ValidateViewModelBase<NullView>
    {
        private int _id;
        private string _name;
        private string _userGroupName;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string UserGroupName { get => _userGroupName; set => SetProperty(ref _userGroupName, value); }
    }
}
