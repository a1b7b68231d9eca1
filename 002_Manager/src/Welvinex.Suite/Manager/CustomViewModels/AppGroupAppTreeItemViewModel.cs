/*
 * A tree node for one app in the app group editor. It is labelled with the app's title and keeps
 * the id that gets collected when the node is checked.
 */
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;

// ReSharper disable once CheckNamespace
namespace Manager.ViewModels
{
    public class AppGroupAppTreeItemViewModel : TreeItemViewModel
    {
        public AppGroupAppTreeItemViewModel(Welvinex.DAL.Entities.App app) : base(app.Title)
        {
            Id = app.Id;
            AppCategoryId = app.AppCategoryId;
        }

        public int Id { get; set; }

        public int AppCategoryId { get; set; }
    }
}
