/*
 * Drives the grid of monitored host computers. It filters the host list and holds the capture
 * settings and their offered choices, the full-screen state and two commands. It also sizes the
 * tiles from the view width and the number of items across it. Changing NumberOfItems schedules a
 * deferred recomputation of ItemWidth and ItemHeight, whose setters also announce the combined
 * ItemSize, and switching IsFullScreen makes command state be re-evaluated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using CoreLib.Diagnostics;
using Welvinex.DAL.Entities;
using Welvinex.Server.Shared;
using MahApps.Metro.Controls;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    [Export]
    public class HostsMonitoringViewModel : ItemsListViewModelBaseOfType<HostComputerMonitorViewModel, SharedLib.Views.IView>
    {
        #region Fields

        private Dictionary<int, string> intervals;
        private Dictionary<int, string> qualities;
        private int interval = 1000;
        private int quality = 50;
        /// <summary>
        /// Default count used for sizing until NumberOfItems is set; MinimumItems starts at 1 and
        /// MaximumItems at 0 until assigned.
        /// </summary>
        private int numberOfItems = 8;
        private int itemWidth;
        private int itemHeight;
        private double viewHeight;
        private double viewWidth;
        private int minimumItems = 1;
        private int maximumItems;
        private bool isNumbersHidden;
        private bool isInactiveShown;
        private bool sortByActive;
        private bool isFullScreen;
        /// <summary>
        /// Created on the first ResetItemSize call and reused afterwards, so every resize request
        /// goes through the same deferred action.
        /// </summary>
        private DeferredAction refreshAction;
        private HostComputerMonitorViewModel fullScreenModel;
        private IExecutionChangedAwareCommand monitorActionCommand;
        private IExecutionChangedAwareCommand refreshCurrentCommand;
        #endregion

        #region Constructors
        [ImportingConstructor]
        public HostsMonitoringViewModel()
        {

        }

        #endregion

        #region Properties

        public IExecutionChangedAwareCommand MonitorActionCommand { get => monitorActionCommand; set => SetProperty(ref monitorActionCommand, value); }

        public IExecutionChangedAwareCommand RefreshCurrentCommand { get => refreshCurrentCommand; set => SetProperty(ref refreshCurrentCommand, value); }

        public ObservableCollection<IMenuItemViewModel> Actions { get; set; }

        public Dictionary<int, string> Qualities { get => qualities; set => SetProperty(ref qualities, value); }

        public Dictionary<int, string> Intervals { get => intervals; set => SetProperty(ref intervals, value); }

        public HostComputerMonitorViewModel FullScreenModel { get => fullScreenModel; set => SetProperty(ref fullScreenModel, value); }

        public int NumberOfItems
        {
            get => numberOfItems;
            set
            {
                SetProperty(ref numberOfItems, value);
                // Called on every assignment, even of the same value, so the tile size is
                // recomputed after the 250 ms deferral.
                ResetItemSize();
            }
        }

        public int MinimumItems { get => minimumItems; set => SetProperty(ref minimumItems, value); }

        public int MaximumItems { get => maximumItems; set => SetProperty(ref maximumItems, value); }

        public int ItemWidth { get => itemWidth; set
            {
                SetProperty(ref itemWidth, value);
                // ItemSize is computed from both dimensions, so each setter announces it as well;
                // setting ItemWidth and then ItemHeight produces two ItemSize notifications.
                RaisePropertyChanged(nameof(ItemSize));
            }
        }

        public int ItemHeight { get => itemHeight; set
            {
                SetProperty(ref itemHeight, value);
                RaisePropertyChanged(nameof(ItemSize));
            }
        }

        public double ViewHeight { get => viewHeight; set => SetProperty(ref viewHeight, value); }

        public double ViewWidth { get => viewWidth; set => SetProperty(ref viewWidth, value); }

        public bool IsNumbersHidden { get => isNumbersHidden; set => SetProperty(ref isNumbersHidden, value); }

        public bool IsFullScreen { get => isFullScreen; set => SetProperty(ref isFullScreen, value); }

        public int Quality { get => quality; set => SetProperty(ref quality, value); }

        public int Interval { get => interval; set => SetProperty(ref interval, value); }

        public bool IsInactiveShown { get => isInactiveShown; set => SetProperty(ref isInactiveShown, value); }

        public bool IsSortingByActive { get => sortByActive; set => SetProperty(ref sortByActive, value); }

        public Size ItemSize => new Size(ItemWidth, ItemHeight);

        #endregion

        #region Methods

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            // Toggling full screen calls ResetCommands, so command state is re-evaluated.
            if (args.PropertyName == nameof(IsFullScreen))
            {
                ResetCommands();
            }
        }

        protected override bool OnFilter(object obj)
        {
            // Anything that is not a monitor item, and any item flagged as deleted, is left out of
            // the view.
            HostComputerMonitorViewModel item = obj as HostComputerMonitorViewModel;

            if (item == null)
            {
                return false;
            }

            if (item.IsDeleted)
            {
                return false;
            }

            if (!IsInactiveShown)
            {
                return true;
            }

            return item.IsMonitoring;
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // Either command may not be assigned yet, hence the null-conditional calls.
            MonitorActionCommand?.RaiseCanExecuteChanged();
            RefreshCurrentCommand?.RaiseCanExecuteChanged();
        }

        public void ResetItemSize()
        {
            // The lambda reads NumberOfItems and ViewWidth when it runs, not when it is created,
            // so values set during the deferral are the ones used.
            refreshAction = refreshAction ?? DeferredAction.Create(() =>
            {
                // Width is the view width split by the item count, never below 200: 1920 / 4 gives
                // 480, while 1600 / 10 gives 160, which becomes 200. A count of zero or less uses
                // the whole view width, again at least 200.
                int itemSize = NumberOfItems > 0 ? Math.Max((int)ViewWidth / NumberOfItems, 200) : (int)Math.Max(ViewWidth, 200);

                ItemWidth = itemSize;
                // Height is a 16:9 share plus 55, with integer division truncating first: 480
                // gives 30 * 9 + 55 = 325, and 200 gives 12 * 9 + 55 = 163.
                ItemHeight = (itemSize / 16) * 9 + 55;
            });

            refreshAction.Defer(TimeSpan.FromMilliseconds(250));
        }
        #endregion
    }
}
