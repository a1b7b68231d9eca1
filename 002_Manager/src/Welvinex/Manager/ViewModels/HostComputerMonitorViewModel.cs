/*
 * Per-computer state for the monitoring grid: the latest screen image as bytes, monitoring and
 * image-fetch flags, screen size, a number-hiding flag and a process list. Each value raises
 * change notifications through SetProperty. The save and full-screen commands are assigned from
 * outside, and the image setter re-queries the save command when an image first appears or is
 * cleared.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared, so every import gets its own instance, one per monitored computer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(HostComputerMonitorViewModel))]
    public class HostComputerMonitorViewModel : HostComputerViewModelBase
    {
        #region Fields

        private byte[] currentImage;
        private bool isMonitoring;
        private double screenWidth;
        private double screenHeight;
        private bool isGettingImage;
        private bool isNumberHidden;
        private IEnumerable<ProcessViewModel> processes;
        #endregion

        #region Constructors

        public HostComputerMonitorViewModel()
        {

        }
        #endregion

        #region Properties

        [Import]
        public HostsMonitoringViewModel Parent { get; private set; }

        public SkinInterfaces.IExecutionChangedAwareCommand SaveImageCommand { get; set; }

        public SkinInterfaces.IExecutionChangedAwareCommand FullScreenCommand { get; set; }

        public byte[] CurrentImage
        {
            get => currentImage;
            set
            {
                // The old value is kept so the save command is re-queried only when the image
                // switches between null and non-null: null to bytes or bytes to null raises
                // CanExecuteChanged, while bytes replacing bytes does not.
                var old = currentImage;

                SetProperty(ref currentImage, value);

                if (old == null && value != null)
                {
                    SaveImageCommand?.RaiseCanExecuteChanged();
                }

                if (old != null && value == null)
                {
                    SaveImageCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsMonitoring { get => isMonitoring; set => SetProperty(ref isMonitoring, value); }

        public bool IsGettingImage { get => isGettingImage; set => SetProperty(ref isGettingImage, value); }

        public double ScreenWidth { get => screenWidth; set => SetProperty(ref screenWidth, value); }

        public double ScreenHeight { get => screenHeight; set => SetProperty(ref screenHeight, value); }

        public bool IsNumberHidden { get => isNumberHidden; set => SetProperty(ref isNumberHidden, value); }

        public IEnumerable<ProcessViewModel> Processes { get => processes; set => SetProperty(ref processes, value); }

        #endregion
    }
}
