using System;
using System.Collections.ObjectModel;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using Manager.ViewModels;

namespace Manager.Services
{
    using App = Welvinex.DAL.Entities.App;

    /// <summary>
    /// Lists of the entities that the configuration's editors pick from.
    /// </summary>
    public interface IEntityDependencyLocator
    {
        ObservableCollection<SelectDisplayViewModel<int, string, UserGroup>> UserGroups { get; set; }

        ObservableCollection<SelectDisplayViewModel<int>> SecurityProfiles { get; set; }

        ObservableCollection<SelectDisplayViewModel<int>> BillingProfiles { get; set; }

        ObservableCollection<SelectDisplayViewModel<int>> AppGroups { get; set; }

        ObservableCollection<SelectDisplayViewModel<int>> HostGroups { get; set; }

        ObservableCollection<SelectDisplayViewModel<int>> ProductGroups { get; set; }

        ObservableCollection<SelectDisplayViewModel<string>> Skins { get; set; }

        ObservableCollection<IconViewModel> Icons { get; set; }

        ObservableCollection<SelectDisplayViewModel<int, string, App>> Apps { get; set; }

        ObservableCollection<SelectDisplayViewModel<int, string, AppCategory>> AppCategories { get; set; }

        ObservableCollection<SelectDisplayViewModel<int, string, Tax>> Taxes { get; set; }

        ObservableCollection<SelectDisplayViewModel<int, string, ProductBase>> Products { get; set; }

        ObservableCollection<SelectDisplayViewModel<int, string, Host>> Hosts { get; set; }

        ObservableCollection<SelectDisplayViewModel<int>> HdmiDevices { get; set; }

        DayOfWeek FirstDayOfWeek { get; set; }
    }
}
