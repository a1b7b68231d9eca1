/*
 * Keeps a live list of open assistance requests for the manager's side panel. EnumerateAsync
 * clears and reloads the open requests from the service, and OnEntityEvent then adds, updates or
 * removes entries as change events arrive, and may play a notification sound. A concurrent
 * dictionary keyed by request id holds one view model per id, and an observable collection mirrors
 * it for binding. CreateViewModel, RemoveAssistanceRequest and ClearAsync each change both of
 * them. Collection changes go through BindingOperations.AccessCollection with a lock registered in
 * OnImportsSatisfied, so the store can be changed off the UI thread.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;

using IntegrationLib;

using Welvinex;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;

using Manager.Services;
using Manager.ViewModels;

using SharedLib.ViewModels;

using SkinInterfaces;

#endregion // Using Directives

using System.IO;
using System.Threading;
using System.Threading.Tasks;

using SharedLib.Configuration;

namespace Manager.Modules
{
  [Export(typeof(IManagerSideModule))]
  [Export(typeof(IInitEnumerator))]
  [Export(typeof(IViewModelLocatorList<AssistanceRequestEntryViewModel>))]
  [PluginMetadata(
    Name = "MODULE_ASSISTANCE_REQUESTS",
    Description = "MODULE_ASSISTANCE_REQUESTS_DESCRIPTION")]
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public class AssistanceRequestsSideModule : ManagerSideModuleBase, IViewModelLocatorList<AssistanceRequestEntryViewModel>, IInitEnumerator
  {
    #region Fields

    /// <summary>
    /// Indexed by request id. GetOrAdd in CreateViewModel keeps one view model per id, and
    /// TryGetViewModel and Get read from here rather than from the bound store.
    /// </summary>
    private readonly ConcurrentDictionary<int, AssistanceRequestEntryViewModel> OPEN_ASSISTANCE_REQUEST_LOOKUP = new ConcurrentDictionary<int, AssistanceRequestEntryViewModel>();
    /// <summary>
    /// Bound collection shown in the view. It is only changed inside AccessCollection callbacks,
    /// which take the lock registered for it.
    /// </summary>
    private readonly ObservableCollection<AssistanceRequestEntryViewModel> OPEN_ASSISTANCE_REQUEST_STORE = new ObservableCollection<AssistanceRequestEntryViewModel>();

    /// <summary>
    /// Registered with WPF in OnImportsSatisfied as the synchronization lock for the store.
    /// </summary>
    private readonly object OPEN_ASSISTANCE_REQUESTS_LOCK = new object();

    /// <summary>
    /// Single-slot semaphore that lets only one notification sound play at a time.
    /// </summary>
    private SemaphoreSlim playLock = new SemaphoreSlim(
      1,
      1);
    #endregion // Fields

    #region Properties

    [Import]
    public AssistanceRequestsViewModel ViewModel
    {
      get;
      set;
    }

    public override object View
    {
      get
      {
        return this.ViewModel.View;
      }
    }

    public IList<AssistanceRequestEntryViewModel> ListSource
    {
      get
      {
        return this.OPEN_ASSISTANCE_REQUEST_STORE;
      }
    }

    public IEnumerable<AssistanceRequestEntryViewModel> EnumerableSource
    {
      get
      {
        return this.OPEN_ASSISTANCE_REQUEST_STORE;
      }
    }
    #endregion // Properties

    #region Methods


    /// <summary>
    /// Returns null when no entry exists for the id, because TryGetValue leaves the out value at
    /// its default.
    /// </summary>
    public AssistanceRequestEntryViewModel TryGetViewModel(int itemId)
    {
      AssistanceRequestEntryViewModel result;
      this.OPEN_ASSISTANCE_REQUEST_LOOKUP.TryGetValue(itemId, out result);
      return result;
    }

    public IEnumerable<AssistanceRequestEntryViewModel> Get()
    {
      // ToList takes a snapshot, so callers can iterate while events keep changing the dictionary.
      return this.OPEN_ASSISTANCE_REQUEST_LOOKUP.Values.ToList();
    }

    public Task EnumerateAsync()
    {
      return this.EnumerateAsync(CancellationToken.None);
    }

    public async Task EnumerateAsync(CancellationToken ct)
    {
      // Clearing first drops entries for requests that are no longer open before the reload.
      await this.ClearAsync(ct);

      var assistanceRequests = await this.CurrentService.AssistanceRequestsGetAsync(
        new AssistanceRequestFilter
        {
          Status = Welvinex.AssistanceRequestStatus.Open,
        },
        CancellationToken.None);

      // ToList forces the lazy Select to run, so CreateViewModel is called for each result.
      // Without it nothing would be added. The returned list is discarded.
      assistanceRequests.Data
        .Select(info =>
          this.CreateViewModel(info))
        .ToList();
    }

    public Task ClearAsync()
    {
      return this.ClearAsync(CancellationToken.None);
    }

    public Task ClearAsync(CancellationToken ct)
    {
      this.OPEN_ASSISTANCE_REQUEST_LOOKUP.Clear();

      // The final true marks this as a write access to the synchronized collection.
      BindingOperations.AccessCollection(
        this.OPEN_ASSISTANCE_REQUEST_STORE,
        () =>
        {
          this.OPEN_ASSISTANCE_REQUEST_STORE.Clear();
        },
        true);

      return Task.CompletedTask;
    }

    private AssistanceRequestEntryViewModel CreateViewModel(AssistanceRequestModel assistanceRequest)
    {
      // A new view model is built only for an unseen id. ConcurrentDictionary may run the factory
      // more than once under contention, but only one result is stored.
      var model = this.OPEN_ASSISTANCE_REQUEST_LOOKUP.GetOrAdd(assistanceRequest.Id,
        i =>
        {
          var viewModel = this.CompositionService.GetExportedValue<AssistanceRequestEntryViewModel>();

          viewModel.Id = assistanceRequest.Id;
          viewModel.Time = assistanceRequest.CreatedTime;
          viewModel.HostId = assistanceRequest.HostId;
          viewModel.UserId = assistanceRequest.UserId;
          viewModel.AssistanceRequestTypeId = assistanceRequest.AssistanceRequestTypeId;
          viewModel.Note = assistanceRequest.Note;

          // Both commands receive the entry view model as their parameter, which the handlers
          // check for.
          viewModel.AcceptCommand = new ClaimAwareCommand<object, object>(
            this.OnCanAcceptCommand,
            this.OnAcceptCommand);

          viewModel.RejectCommand = new ClaimAwareCommand<object, object>(
            this.OnCanRejectCommand,
            this.OnRejectCommand);

          return viewModel;
        });

      // Fields are reassigned for existing entries, so a later event for the same id overwrites
      // stale values. A new entry simply gets the same values twice.
      model.Id = assistanceRequest.Id;
      model.Time = assistanceRequest.CreatedTime;
      model.HostId = assistanceRequest.HostId;
      model.UserId = assistanceRequest.UserId;
      model.AssistanceRequestTypeId = assistanceRequest.AssistanceRequestTypeId;
      model.Note = assistanceRequest.Note;

      model.ResetCommands();

      BindingOperations.AccessCollection(
        this.OPEN_ASSISTANCE_REQUEST_STORE,
        () =>
        {
          // The Contains check prevents duplicates when the same id is reported again, for example
          // by a second event for an entry already shown.
          if (!this.OPEN_ASSISTANCE_REQUEST_STORE.Contains(model))
            this.OPEN_ASSISTANCE_REQUEST_STORE.Add(model);
        },
        true);

      return model;
    }

    private async Task TryNotifyOfNewAssistanceRequestAsync()
    {
      try
      {
        // Yielding returns control to the caller before any configuration or sound work runs.
        await Task.Yield();

        // A zero timeout returns false at once if a sound is already playing, so this notification
        // is skipped rather than queued.
        if (await playLock.WaitAsync(TimeSpan.Zero))
        {
          try
          {
            var conf = this.ConfigurationService.GetConfiguration();
            if (conf is null)
              return;

            bool playSoundEnabled = conf.Notifications?.NewAssistanceRequestSoundEnabled ?? false;

            if (playSoundEnabled)
            {
              string soundFile = conf.Notifications.NewAssistanceRequestSoundFile;

              // With no file configured, the system alarm sound is used. If the Windows folder is
              // C:\Windows, this gives C:\Windows\Media\Alarm03.wav.
              if (string.IsNullOrWhiteSpace(soundFile))
                soundFile = Path.Combine(
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media"),
                  "Alarm03.wav");

              if (!string.IsNullOrWhiteSpace(soundFile))
              {
                // A path that does not exist plays nothing and raises no error.
                if (File.Exists(soundFile))
                {
                  try
                  {
                    using (var player = new System.Media.SoundPlayer())
                    {
                      player.SoundLocation = soundFile;
                      // PlaySync blocks until the sound ends, so the semaphore is held for the
                      // whole playback.
                      player.PlaySync();
                    }
                  }
                  catch
                  {
                    throw;
                  }
                }
              }
            }
          }
          catch
          {
            throw;
          }
          finally
          {
            // Release is only reached after a successful WaitAsync, because it sits inside that
            // branch.
            this.playLock.Release();
          }
        }
      }
      catch (Exception ex)
      {
        // Configuration and playback failures are traced here instead of propagating to the async
        // void event handler that awaits this method.
        TraceException(ex);
      }
    }

    private void RemoveAssistanceRequest(int id)
    {
      // Unknown ids do nothing. The store is only touched when the lookup actually held the entry.
      if (this.OPEN_ASSISTANCE_REQUEST_LOOKUP.TryRemove(
        id,
        out var model))
      {
        BindingOperations.AccessCollection(
          this.OPEN_ASSISTANCE_REQUEST_STORE,
          () =>
          {
            if (this.OPEN_ASSISTANCE_REQUEST_STORE.Contains(model))
              this.OPEN_ASSISTANCE_REQUEST_STORE.Remove(model);
          },
          true);
      }
    }
    #endregion // Methods

    #region Event Handling

    protected override async void OnEntityEvent(object sender, IEntityEventArgs e)
    {
      // The base handler runs synchronously, before the yield below.
      base.OnEntityEvent(sender, e);

      // After yielding, the rest of the handler runs after control has returned to whoever raised
      // the event.
      await Task.Yield();

      if (e is EntityEventArgs<AssistanceRequest> args)
      {
        foreach (var item in args.AddedItems)
        {
          // Cancelled, completed or rejected requests leave the list. Any other status adds a new
          // entry or refreshes an existing one.
          if (item.Status == Welvinex.DAL.Entities.AssistanceRequestStatus.Cancelled
            || item.Status == Welvinex.DAL.Entities.AssistanceRequestStatus.Completed
            || item.Status == Welvinex.DAL.Entities.AssistanceRequestStatus.Rejected)
          {
            this.RemoveAssistanceRequest(item.Id);

            continue;
          }

          var assistanceRequest = new AssistanceRequestModel
          {
            Id = item.Id,
            CreatedTime = item.CreatedTime,
            HostId = item.HostId,
            UserId = item.UserId,
            AssistanceRequestTypeId = item.AssistanceRequestTypeId,
            Note = item.Note,
            Status = item.Status,
          };

          this.CreateViewModel(assistanceRequest);

          // Runs for every item that is not closed, including updates to existing entries. Each
          // call is awaited and releases the semaphore before the next, so a batch can play the
          // sound once per item in turn.
          await this.TryNotifyOfNewAssistanceRequestAsync();
        }
      }
    }

    #region Accept Command

    /// <summary>
    /// The command is enabled only when its parameter is an entry view model.
    /// </summary>
    private bool OnCanAcceptCommand(object param)
    {
      if (param is AssistanceRequestEntryViewModel)
        return true;

      return false;
    }

    private async void OnAcceptCommand(object param)
    {
      if (param is not AssistanceRequestEntryViewModel model)
        return;

      // The working indicator is shown before the service call and closed in finally, whether the
      // call succeeds or fails.
      var progress = await MessageService.ShowWorkingAsync();
      progress.SetIndeterminate();

      try
      {
        // The list is not changed here. Entries change only when an entity event reports the
        // request.
        await this.CurrentService.AssistanceRequestAcceptAsync(model.Id);
      }
      catch (Exception x)
      {
        await ShowErrorMessageAsync(x);
      }
      finally
      {
        await progress.CloseAsync();
      }
    }

    #endregion // Accept Command

    #region Reject Command

    private bool OnCanRejectCommand(object param)
    {
      if (param is AssistanceRequestEntryViewModel)
        return true;

      return false;
    }

    /// <summary>
    /// Mirrors OnAcceptCommand but calls the reject endpoint.
    /// </summary>
    private async void OnRejectCommand(object param)
    {
      if (param is not AssistanceRequestEntryViewModel model)
        return;

      var progress = await MessageService.ShowWorkingAsync();
      progress.SetIndeterminate();

      try
      {
        await this.CurrentService.AssistanceRequestRejectAsync(model.Id);
      }
      catch (Exception x)
      {
        await ShowErrorMessageAsync(x);
      }
      finally
      {
        await progress.CloseAsync();
      }
    }
    #endregion // Reject Command

    public override void OnImportsSatisfied()
    {
      base.OnImportsSatisfied();

      // This must happen before the store is changed from background threads, because every
      // AccessCollection call in this class relies on this registration.
      BindingOperations.EnableCollectionSynchronization(
       this.OPEN_ASSISTANCE_REQUEST_STORE,
       this.OPEN_ASSISTANCE_REQUESTS_LOCK);

      this.HeaderTemplate = "_ASSISTANCE_REQUESTS_MODULE_HEADER_TEMPLATE";
    }
    #endregion // Event Handling
  }
}
