/*
 * Holds sound settings for five notification kinds: new order, guest logout, member logout, client
 * disconnect and new assistance request. Each kind has an enabled flag and a wave file path, and
 * the two logout kinds also have a balance value. The Play, Browse and Clear commands all take a
 * parameter that TryGetNotificationType parses into a NotificationType, then switch on it to reach
 * the matching file property. GetNotificationsConfig and SetNotificationConfig copy the whole set
 * to and from a ManagerNotificationsConfig. Every property change ends in ResetCommands, and the
 * OnResetCommands override raises can-execute changes for all three commands, so their enabled
 * state follows the current file paths and IsPlaying.
 */
using Manager.Services;
using SharedLib;
using SharedLib.Configuration;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using SkinInterfaces;

namespace Manager.ViewModels
{
    /// <summary>
    /// Notifications ViewModel
    /// </summary>
    [Export]
    public class NotificationsViewModel : ViewModel
    {
        /// <summary>
        /// Import <see cref="ManagerLogService"/>.
        /// </summary>
        [Import]
        private ManagerLogService ManagerLogService { get; set; }

        #region Notificaions
        #region NewOrderNotification
        private bool newOrderSoundEnabled;
        /// <summary>
        /// Gets or sets new orders sound enabled state.
        /// </summary>
        public bool NewOrderSoundEnabled
        {
            get => newOrderSoundEnabled;
            set => SetProperty(ref newOrderSoundEnabled, value);
        }

        private string newOrderSoundFile;
        /// <summary>
        /// Gets or sets file path to play when new order created in POS.
        /// </summary>
        public string NewOrderSoundFile
        {
            get => newOrderSoundFile;
            // A change here affects ClearCommand: after the property change, OnCanClearCommand
            // allows clearing only while this path is non-blank.
            set => SetProperty(ref newOrderSoundFile, value);
        }
        #endregion

        #region GuestLogOutNotification
        private bool guestLogoutSoundEnabled;
        /// <summary>
        /// Gets or sets enabled state of guest logout sound.
        /// </summary>
        public bool GuestLogoutSoundEnabled
        {
            get => guestLogoutSoundEnabled;
            set => SetProperty(ref guestLogoutSoundEnabled, value);
        }

        private string guestLogoutSoundFile;
        /// <summary>
        /// Gets or sets file path of guest logout sound.
        /// </summary>
        public string GuestLogoutSoundFile
        {
            get => guestLogoutSoundFile;
            set => SetProperty(ref guestLogoutSoundFile, value);
        }

        /// <summary>
        /// Kept as an int. GetNotificationsConfig casts it to SoundNotificationBalanceOptions and
        /// SetNotificationConfig casts it back, so it holds that enum's underlying value.
        /// </summary>
        private int guestLogoutSoundBalance;
        /// <summary>
        /// Gets or sets balance of guest logout sound.
        /// </summary>
        public int GuestLogoutSoundBalance
        {
            get => guestLogoutSoundBalance;
            set => SetProperty(ref guestLogoutSoundBalance, value);
        }
        #endregion
        #region MemberLogOutNotification
        private bool memberLogoutSoundEnabled;
        /// <summary>
        /// Gets or sets enabled state of member logout sound.
        /// </summary>
        public bool MemberLogoutSoundEnabled
        {
            get => memberLogoutSoundEnabled;
            set => SetProperty(ref memberLogoutSoundEnabled, value);
        }

        private string memberLogoutSoundFile;
        /// <summary>
        /// Gets or sets file path of member logout sound.
        /// </summary>
        public string MemberLogoutSoundFile
        {
            get => memberLogoutSoundFile;
            set => SetProperty(ref memberLogoutSoundFile, value);
        }

        private int memberLogoutSoundBalance;
        /// <summary>
        /// Gets or sets balance position for member logout sound.
        /// </summary>
        public int MemberLogoutSoundBalance
        {
            get => memberLogoutSoundBalance;
            set => SetProperty(ref memberLogoutSoundBalance, value);
        }
        #endregion
        #region ClientDisconnectNotification
        private bool clientDisconnectSoundEnabled;
        /// <summary>
        /// Get or sets enabled state of client disconnect sound.
        /// </summary>
        public bool ClientDisconnectSoundEnabled
        {
            get => clientDisconnectSoundEnabled;
            set => SetProperty(ref clientDisconnectSoundEnabled, value);
        }

        private string clientDisconnectSoundFile;
        /// <summary>
        /// Gets or sets file path of client disconnect sound.
        /// </summary>
        public string ClientDisconnectSoundFile
        {
            get => clientDisconnectSoundFile;
            set => SetProperty(ref clientDisconnectSoundFile, value);
        }
        #endregion
        #region NewAssistanceRequestNotification
        private bool newAssistanceRequestSoundEnabled;
        /// <summary>
        /// Gets or sets enabled state of sound to play on new assistance request.
        /// </summary>
        public bool NewAssistanceRequestSoundEnabled
        {
            get => newAssistanceRequestSoundEnabled;
            set => SetProperty(ref newAssistanceRequestSoundEnabled, value);
        }

        private string newAssistanceRequestSoundFile;
        /// <summary>
        /// Gets or sets file path to play on new assistance request.
        /// </summary>
        public string NewAssistanceRequestSoundFile
        {
            get => newAssistanceRequestSoundFile;
            set => SetProperty(ref newAssistanceRequestSoundFile, value);
        }
        #endregion
        #endregion
        #region Commands
        /// <summary>
        /// Created lazily on first access of PlayCommand. Later accesses return the same instance,
        /// so bindings and RaiseCanExecuteChanged act on one object.
        /// </summary>
        private IExecutionChangedAwareCommand playCommand;
        /// <summary>
        /// Plays sounnd.
        /// </summary>
        public IExecutionChangedAwareCommand PlayCommand
        {
            get
            {
                if (playCommand == null)
                {
                    // OnCanPlayCommand decides whether the command can run and OnPlayCommand runs
                    // it. Both expect a parameter that parses as a NotificationType.
                    playCommand = new SimpleCommand<object, object>(OnCanPlayCommand, OnPlayCommand);
                }
                return playCommand;
            }
        }

        private IExecutionChangedAwareCommand browseCommand;
        /// <summary>
        /// Browses for audio file.
        /// </summary>
        public IExecutionChangedAwareCommand BrowseCommand
        {
            get
            {
                if (browseCommand == null)
                {
                    // The command parameter decides which of the five file properties a chosen
                    // file is written to.
                    browseCommand = new SimpleCommand<object, object>(OnCanBrowseCommand, OnBrowseCommand);
                }
                return browseCommand;
            }
        }

        private IExecutionChangedAwareCommand clearCommand;
        /// <summary>
        /// Clears the file selection.
        /// </summary>
        public IExecutionChangedAwareCommand ClearCommand
        {
            get
            {
                if (clearCommand == null)
                {
                    // Can-execute depends on the current file path of the requested kind, so it
                    // must be re-queried after a path changes; OnResetCommands does this.
                    clearCommand = new SimpleCommand<object, object>(OnCanClearCommand, OnClearCommand);
                }
                return clearCommand;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Browsing is allowed for any parameter that parses as a NotificationType, whether or not
        /// a file is already set.
        /// </summary>
        private bool OnCanBrowseCommand(object param)
        {
            if (!TryGetNotificationType(param, out _))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens a single-select wave-file dialog. On OK it writes the chosen path into the file
        /// property of the parsed kind. Any exception thrown while the dialog is built or shown is
        /// caught and discarded, and the settings stay as they were.
        /// </summary>
        private void OnBrowseCommand(object param)
        {
            if (!TryGetNotificationType(param, out NotificationType type))
            {
                return;
            }
            try
            {
                using (var dlg = new OpenFileDialog())
                {
                    // The Windows folder joined with "Media" is only the dialog's starting folder.
                    // If that folder does not exist, the dialog uses its own default.
                    var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media");
                    if (Directory.Exists(path))
                    {
                        dlg.InitialDirectory = path;
                    }
                    // The filter string is a description and a pattern separated by a bar, so only
                    // .wav files are listed.
                    dlg.Filter = "Wave files | *.wav";
                    dlg.DefaultExt = "wav";
                    dlg.CheckFileExists = true;
                    dlg.Multiselect = false;
                    // Cancel leaves every property unchanged. A parsed value outside the five
                    // cases also changes nothing.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        switch (type)
                        {
                            case NotificationType.NewOrder:
                                NewOrderSoundFile = dlg.FileName;
                                break;
                            case NotificationType.GuestLogoff:
                                GuestLogoutSoundFile = dlg.FileName;
                                break;
                            case NotificationType.MemberLogoff:
                                MemberLogoutSoundFile = dlg.FileName;
                                break;
                            case NotificationType.ClientDisconnect:
                                ClientDisconnectSoundFile = dlg.FileName;
                                break;
                            case NotificationType.NewAssistanceRequest:
                                NewAssistanceRequestSoundFile = dlg.FileName;
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Play is disabled while a sound is playing, so the button cannot start a second playback.
        /// The file itself is not checked here; OnPlayCommand resolves it and checks that it
        /// exists.
        /// </summary>
        private bool OnCanPlayCommand(object param)
        {
            if (IsPlaying)
            {
                return false;
            }
            if (!TryGetNotificationType(param, out _))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The semaphore allows one holder at a time. OnPlayCommand waits on it with a zero
        /// timeout, so a request that arrives during playback is dropped at once rather than
        /// queued.
        /// </summary>
        private SemaphoreSlim playLock = new SemaphoreSlim(1, 1);
        private bool isPlaying;
        /// <summary>
        /// Gets or sets state indicating that sound is being played at the moment.
        /// </summary>
        public bool IsPlaying
        {
            get => isPlaying;
            set => SetProperty(ref isPlaying, value);
        }
        /// <summary>
        /// Resolves the file for the parsed kind, falling back to the default alarm sound, and
        /// returns quietly if the path is blank or the file is missing. It then tries to take
        /// playLock without waiting, marks IsPlaying and plays the file. The outer catch discards
        /// every exception, including the one rethrown by the inner catch, so a failed playback
        /// never leaves this async void handler.
        /// </summary>
        private async void OnPlayCommand(object param)
        {
            if (!TryGetNotificationType(param, out NotificationType type))
            {
                return;
            }
            try
            {
                // For the five known kinds this is never blank, because ResolveSoundFileType
                // substitutes Windows\Media\Alarm03.wav. A blank result comes only from an unknown
                // enum value.
                var file = ResolveSoundFileType(type);
                if (string.IsNullOrWhiteSpace(file))
                {
                    return;
                }
                if (!File.Exists(file))
                {
                    return;
                }
                // WaitAsync with TimeSpan.Zero returns false immediately when another playback
                // holds the lock, and nothing is played.
                if (await playLock.WaitAsync(TimeSpan.Zero))
                {
                    try
                    {
                        IsPlaying = true;
                        // Re-queries OnCanPlayCommand, which now returns false because IsPlaying
                        // is true, so the Play button greys out during playback.
                        PlayCommand?.RaiseCanExecuteChanged();
                        // PlaySync blocks until the sound ends. Running it in Task.Run keeps the
                        // calling thread free, and awaiting the task keeps IsPlaying true for the
                        // whole length of the sound.
                        await System.Threading.Tasks.Task.Run(new Action(() =>
                        {
                            using (var player = new System.Media.SoundPlayer())
                            {
                                player.SoundLocation = file;
                                player.PlaySync();
                            }
                        }));
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // This runs after both success and failure, so IsPlaying cannot stay true
                        // and the lock cannot stay taken when playback throws.
                        IsPlaying = false;
                        playLock.Release();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clearing is allowed only when the parsed kind currently has a non-blank path. A
        /// whitespace-only path counts as empty, and an unknown kind returns false.
        /// </summary>
        private bool OnCanClearCommand(object param)
        {
            if (!TryGetNotificationType(param, out NotificationType type))
            {
                return false;
            }
            switch (type)
            {
                case NotificationType.NewOrder:
                    if (string.IsNullOrWhiteSpace(NewOrderSoundFile))
                    {
                        return false;
                    }
                    break;
                case NotificationType.GuestLogoff:
                    if (string.IsNullOrWhiteSpace(GuestLogoutSoundFile))
                    {
                        return false;
                    }
                    break;
                case NotificationType.MemberLogoff:
                    if (string.IsNullOrWhiteSpace(MemberLogoutSoundFile))
                    {
                        return false;
                    }
                    break;
                case NotificationType.ClientDisconnect:
                    if (string.IsNullOrWhiteSpace(ClientDisconnectSoundFile))
                    {
                        return false;
                    }
                    break;
                case NotificationType.NewAssistanceRequest:
                    if (string.IsNullOrWhiteSpace(NewAssistanceRequestSoundFile))
                    {
                        return false;
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Setting the path to null raises a property change, which re-evaluates OnCanClearCommand
        /// and disables Clear again for that kind.
        /// </summary>
        private void OnClearCommand(object param)
        {
            if (!TryGetNotificationType(param, out NotificationType type))
            {
                return;
            }
            switch (type)
            {
                case NotificationType.NewOrder:
                    NewOrderSoundFile = null;
                    break;
                case NotificationType.GuestLogoff:
                    GuestLogoutSoundFile = null;
                    break;
                case NotificationType.MemberLogoff:
                    MemberLogoutSoundFile = null;
                    break;
                case NotificationType.ClientDisconnect:
                    ClientDisconnectSoundFile = null;
                    break;
                case NotificationType.NewAssistanceRequest:
                    NewAssistanceRequestSoundFile = null;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Parses the parameter's ToString text, so an enum value, a member name or a numeric
        /// string are all accepted. Enum.TryParse matches names case-sensitively here and also
        /// accepts a numeric string that is not a defined member. A null parameter gives false with
        /// type set to the default value.
        /// </summary>
        private bool TryGetNotificationType(object o, out NotificationType type)
        {
            type = default(NotificationType);
            if (o == null)
            {
                return false;
            }
            return Enum.TryParse(o.ToString(), out type);
        }

        /// <summary>
        /// Returns the configured path for the kind. When that path is blank, the five known kinds
        /// fall back to Alarm03.wav in the Windows Media folder, so Play works before any file is
        /// chosen as long as that default file exists. Any other value returns null.
        /// </summary>
        private string ResolveSoundFileType(NotificationType type)
        {
            string filename = null;
            switch (type)
            {
                case NotificationType.NewOrder:
                    filename = NewOrderSoundFile;
                    break;
                case NotificationType.GuestLogoff:
                    filename = GuestLogoutSoundFile;
                    break;
                case NotificationType.MemberLogoff:
                    filename = MemberLogoutSoundFile;
                    break;
                case NotificationType.ClientDisconnect:
                    filename = ClientDisconnectSoundFile;
                    break;
                case NotificationType.NewAssistanceRequest:
                    filename = NewAssistanceRequestSoundFile;
                    break;
            }
            if (string.IsNullOrWhiteSpace(filename))
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media");
                switch(type)
                {
                    case NotificationType.NewOrder:
                    case NotificationType.GuestLogoff:
                    case NotificationType.MemberLogoff:
                    case NotificationType.ClientDisconnect:
                    case NotificationType.NewAssistanceRequest:
                        filename = Path.Combine(path, "Alarm03.wav");
                        break;
                }
            }
            return filename;
        }

        /// <summary>
        /// Gets <see cref="ManagerNotificationsConfig"/> from model.
        /// </summary>
        public ManagerNotificationsConfig GetNotificationsConfig() => new ManagerNotificationsConfig()
        {
            NewOrderSoundEnabled = this.NewOrderSoundEnabled,
            NewOrderSoundFile = this.NewOrderSoundFile,
            GuestLogoutSoundEnabled = this.GuestLogoutSoundEnabled,
            GuestLogoutSoundFile = this.GuestLogoutSoundFile,
            GuestLogoutSoundBalance = (SoundNotificationBalanceOptions)this.GuestLogoutSoundBalance,
            MemberLogoutSoundEnabled = this.MemberLogoutSoundEnabled,
            MemberLogoutSoundFile = this.MemberLogoutSoundFile,
            MemberLogoutSoundBalance = (SoundNotificationBalanceOptions)this.MemberLogoutSoundBalance,
            ClientDisconnectSoundEnabled = this.ClientDisconnectSoundEnabled,
            ClientDisconnectSoundFile = this.ClientDisconnectSoundFile,
            NewAssistanceRequestSoundEnabled = this.NewAssistanceRequestSoundEnabled,
            NewAssistanceRequestSoundFile = this.NewAssistanceRequestSoundFile
        };

        /// <summary>
        /// Sets <see cref="ManagerNotificationsConfig"/> to properties.
        /// </summary>
        public void SetNotificationConfig(ManagerNotificationsConfig cfg)
        {
            // A null config is ignored and the current values are kept.
            if (cfg == null)
            {
                return;
            }
            // Each assignment goes through its property setter, so every copied value raises a
            // property change and refreshes the command states.
            this.NewOrderSoundEnabled = cfg.NewOrderSoundEnabled;
            this.NewOrderSoundFile = cfg.NewOrderSoundFile;
            this.GuestLogoutSoundEnabled = cfg.GuestLogoutSoundEnabled;
            this.GuestLogoutSoundFile = cfg.GuestLogoutSoundFile;
            // Balance options are stored as their underlying int values; GetNotificationsConfig
            // casts them back.
            this.GuestLogoutSoundBalance = (int)cfg.GuestLogoutSoundBalance;
            this.MemberLogoutSoundEnabled = cfg.MemberLogoutSoundEnabled;
            this.MemberLogoutSoundFile = cfg.MemberLogoutSoundFile;
            this.MemberLogoutSoundBalance = (int)cfg.MemberLogoutSoundBalance;
            this.ClientDisconnectSoundEnabled = cfg.ClientDisconnectSoundEnabled;
            this.ClientDisconnectSoundFile = cfg.ClientDisconnectSoundFile;
            this.NewAssistanceRequestSoundEnabled = cfg.NewAssistanceRequestSoundEnabled;
            this.NewAssistanceRequestSoundFile = cfg.NewAssistanceRequestSoundFile;
        }
        #endregion

        /// <summary>
        /// Resets commands.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            // The base handler runs first, then ResetCommands. Any change, including IsPlaying or
            // a file path, therefore re-evaluates whether the commands can run.
            base.OnPropertyChanged(sender, args);
            ResetCommands();
        }

        /// <summary>
        /// Resets commands.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            // Raises can-execute changes for all three commands. Each one depends on properties
            // that may just have changed: Play on IsPlaying, and Clear on the file paths.
            PlayCommand?.RaiseCanExecuteChanged();
            ClearCommand?.RaiseCanExecuteChanged();
            BrowseCommand?.RaiseCanExecuteChanged();
        }
    }
}
