using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using CoreLib.Counters;
using CyClone;
using CyClone.Core;
using Manager.Views;
using SharedLib;
using SharedLib.Deployment;
using SharedLib.ViewModels;
using SharedLib.Views;
using SkinInterfaces;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    using App = Welvinex.DAL.Entities.App;

    /// <summary>
    /// The deployment module's state: the source, the destination and their options, the hosts and the progress.
    /// </summary>
    [Export]
    public class DeploymentViewModel : SelectViewModelBaseOfType<HostDeploymentViewModel, IView>
    {
        private ICommand browseSourceCommand, registryCommand, inclusionsCommand, startCommand, stopCommand;
        private IEnumerable<MenuItemViewModel> binders;
        private string startCommandHeader, stopCommandHeader;
        private Dictionary<FileInfoLevel, string> comparisonLevels;
        private Dictionary<int, string> hashSizes;
        private Dictionary<TransportMode, string> transportModes;
        private IEnumerable<App> apps;
        private App app;
        private List<AppExe> appExes;
        private AppExe appExe;
        private List<Deployment> deployments;
        private Deployment deployment;
        private FileList fileList;
        private string registry, sourcePath, destinationPath, currentFileName;
        private FileInfoLevel comparisonLevel = FileInfoLevel.Standard;
        private bool includeSubDirectories = true, mirrorDestination, importRegistry, autoDeploy, md5Hash, isActive, isDeploying;
        private int hashSize = 65536, totalFileNumber, currentFileNumber;
        private TransportMode transportMode;
        private TimeCounter timeCounter;
        private BandWidthCounter bandwidthCounter;
        private cyStructure sourceStructure;
        private DeploymentState currentActivity;
        private long totalSize, currentTotalSize, currentFileSize, currentFileProgress, currentFileTotalSize, totalProgress;

        public DeploymentViewModel()
        {
            IsItemsPropertyChangeTracking = true;
        }

        #region Commands

        public ICommand BrowseSourceCommand { get => browseSourceCommand; set => SetProperty(ref browseSourceCommand, value); }

        public ICommand RegistryCommand { get => registryCommand; set => SetProperty(ref registryCommand, value); }

        public ICommand InclusionsCommand { get => inclusionsCommand; set => SetProperty(ref inclusionsCommand, value); }

        public ICommand StartCommand { get => startCommand; set => SetProperty(ref startCommand, value); }

        public ICommand StopCommand { get => stopCommand; set => SetProperty(ref stopCommand, value); }

        public IEnumerable<MenuItemViewModel> Binders { get => binders; set => SetProperty(ref binders, value); }

        public string StartCommandHeader { get => startCommandHeader; set => SetProperty(ref startCommandHeader, value); }

        public string StopCommandHeader { get => stopCommandHeader; set => SetProperty(ref stopCommandHeader, value); }

        #endregion

        #region Choices

        public Dictionary<FileInfoLevel, string> ComparisonLevels { get => comparisonLevels; set => SetProperty(ref comparisonLevels, value); }

        public Dictionary<int, string> HashSizes { get => hashSizes; set => SetProperty(ref hashSizes, value); }

        public Dictionary<TransportMode, string> TransportModes { get => transportModes; set => SetProperty(ref transportModes, value); }

        public IEnumerable<App> Apps { get => apps; set => SetProperty(ref apps, value); }

        public App App { get => app; set => SetProperty(ref app, value); }

        public List<AppExe> AppExes { get => appExes; set => SetProperty(ref appExes, value); }

        public AppExe AppExe { get => appExe; set => SetProperty(ref appExe, value); }

        public List<Deployment> Deployments { get => deployments; set => SetProperty(ref deployments, value); }

        public Deployment Deployment { get => deployment; set => SetProperty(ref deployment, value); }

        #endregion

        #region Options

        public FileList FileList { get => fileList ?? (fileList = new FileList()); set => SetProperty(ref fileList, value); }

        public string Registry { get => registry; set => SetProperty(ref registry, value); }

        public string SourcePath { get => sourcePath; set => SetProperty(ref sourcePath, value); }

        public string DestinationPath { get => destinationPath; set => SetProperty(ref destinationPath, value); }

        public FileInfoLevel ComparisonLevel { get => comparisonLevel; set => SetProperty(ref comparisonLevel, value); }

        public bool IncludeSubDirectories { get => includeSubDirectories; set => SetProperty(ref includeSubDirectories, value); }

        public bool MirrorDestination { get => mirrorDestination; set => SetProperty(ref mirrorDestination, value); }

        public bool ImportRegistry { get => importRegistry; set => SetProperty(ref importRegistry, value); }

        public bool AutoDeploy { get => autoDeploy; set => SetProperty(ref autoDeploy, value); }

        public bool MD5Hash { get => md5Hash; set => SetProperty(ref md5Hash, value); }

        public int HashSize { get => hashSize; set => SetProperty(ref hashSize, value); }

        public TransportMode TransportMode { get => transportMode; set => SetProperty(ref transportMode, value); }

        #endregion

        #region Progress

        public bool IsActive { get => isActive; set => SetProperty(ref isActive, value); }

        public bool IsDeploying { get => isDeploying; set => SetProperty(ref isDeploying, value); }

        public TimeCounter TimeCounter { get => timeCounter; set => SetProperty(ref timeCounter, value); }

        public BandWidthCounter BandwidthCounter { get => bandwidthCounter; set => SetProperty(ref bandwidthCounter, value); }

        public cyStructure SourceStructure { get => sourceStructure; set => SetProperty(ref sourceStructure, value); }

        public DeploymentState CurrentActivity { get => currentActivity; set => SetProperty(ref currentActivity, value); }

        public int TotalFileNumber { get => totalFileNumber; set => SetProperty(ref totalFileNumber, value); }

        public long TotalSize { get => totalSize; set => SetProperty(ref totalSize, value); }

        public int CurrentFileNumber { get => currentFileNumber; set => SetProperty(ref currentFileNumber, value); }

        public long CurrentTotalSize { get => currentTotalSize; set => SetProperty(ref currentTotalSize, value); }

        public string CurrentFileName { get => currentFileName; set => SetProperty(ref currentFileName, value); }

        public long CurrentFileSize { get => currentFileSize; set => SetProperty(ref currentFileSize, value); }

        public long CurrentFileProgress { get => currentFileProgress; set => SetProperty(ref currentFileProgress, value); }

        public long CurrentFileTotalSize { get => currentFileTotalSize; set => SetProperty(ref currentFileTotalSize, value); }

        public long TotalProgress { get => totalProgress; set => SetProperty(ref totalProgress, value); }

        #endregion

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            foreach (var command in new[] { browseSourceCommand, registryCommand, inclusionsCommand, startCommand, stopCommand })
                (command as IExecutionChangedAwareCommand)?.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Dialog that edits the registry settings a deployment imports on the hosts.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class DeploymentRegistryViewModel : DialogViewModelBase<IClosableView>
    {
        private string registry;

        [ImportingConstructor]
        public DeploymentRegistryViewModel(BaseDialog view, DeploymentRegistryView content) : base(view)
        {
            view.Content = content;
        }

        public string Registry { get => registry; set => SetProperty(ref registry, value); }
    }

    /// <summary>
    /// Dialog that edits the directories and files a deployment includes and excludes.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class DeploymentFileFilterViewModel : DialogViewModelBase<IClosableView>
    {
        private FileList fileList;

        [ImportingConstructor]
        public DeploymentFileFilterViewModel(BaseDialog view, DeploymentFileFilterView content) : base(view)
        {
            view.Content = content;
        }

        public FileList FileList { get => fileList; set => SetProperty(ref fileList, value ?? new FileList()); }
    }
}
