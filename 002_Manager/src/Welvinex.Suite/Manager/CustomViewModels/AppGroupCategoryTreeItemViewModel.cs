/*
 * A tree node for an app category, labelled with its name. Its id and nullable parent id are fixed
 * at construction.
 */
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;

// ReSharper disable once CheckNamespace
namespace Manager.ViewModels
{
    public class AppGroupCategoryTreeItemViewModel : TreeItemViewModel
    {
        public AppGroupCategoryTreeItemViewModel(AppCategory entity)
            : base(entity.Name)
        {
            Id = entity.Id;
            ParentId = entity.ParentId;
        }

        public int Id { get; }

        public int? ParentId{ get; }
    }
}
