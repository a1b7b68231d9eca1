using Welvinex.Shared;
using IntegrationLib;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ServerService;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Manager.Services;
using System.Runtime.InteropServices.WindowsRuntime;
using SkinInterfaces;
using Manager.Views;
using Manager.ViewModels;

namespace Manager.Modules
{
    public partial class ConfigurationModule : ModuleBase
    {
    }
}
