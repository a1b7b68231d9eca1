/*
 * View models for the shift screens: a host that swaps the shown child view, step screens whose
 * callers await the operator's accept, and row models for shift lists and counted payment methods.
 * The start, count and start-cash screens share one pattern. WaitForAccept arms a fresh async
 * reset event and suspends until the accept command sets it or the caller's token is cancelled,
 * returning true only for an accept. Each new WaitForAccept call replaces the stored event, so the
 * accept command releases only the most recent waiter. Shift rows are filled one way from server
 * ShiftInfo records through FromSource.
 */
using Manager.Views;
using Microsoft.VisualStudio.Threading;
using PaymentMethodType = SharedLib.PaymentMethodType;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace Manager.Modules
{
    /// <summary>
    /// Container screen whose CurrentView holds whichever shift step is showing; both properties
    /// raise change notification through SetProperty, so a bound view updates when they are
    /// swapped.
    /// </summary>
    [Export]
    public class ShiftManagerViewModel : ViewAwareViewModel<ShiftManagerView>
    {

        private object currentView;
        private SkinInterfaces.IExecutionChangedAwareCommand cancelCommand;

        [ImportingConstructor]
        public ShiftManagerViewModel(ShiftManagerView view) : base(view)
        {

        }

        public SkinInterfaces.IExecutionChangedAwareCommand CancelCommand { get => cancelCommand; set => SetProperty(ref cancelCommand, value); }
        public object CurrentView { get => currentView; set => SetProperty(ref currentView, value); }
    }

    [Export]
    public class ShiftStartViewModel : ViewAwareViewModel<ShiftStartView>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Event of the latest WaitForAccept call; null until the first call, so StartCommand does
        /// nothing before then.
        /// </summary>
        private AsyncManualResetEvent waitHandle;

        [ImportingConstructor]
        public ShiftStartViewModel(ShiftStartView view) : base(view)
        {

        }

        [Import]
        public ShiftManagerModule Manager { get; set; }

        public SkinInterfaces.IExecutionChangedAwareCommand StartCommand { get; set; }

        /// <summary>
        /// Each call makes a new unset event and stores it before awaiting, so StartCommand or
        /// cancellation releases this call. Cancellation sets the same event, and the result is
        /// read from the token afterwards: accept gives true, cancel gives false. An already
        /// cancelled token runs the registered callback at once, so the await finishes right away
        /// with false.
        /// </summary>
        public async Task<bool> WaitForAccept(CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();

            waitHandle?.Reset();
            var handle = new AsyncManualResetEvent(false);
            waitHandle = handle;
            ct.Register(() => handle.Set());
            await waitHandle.WaitAsync();

            tcs.SetResult(!ct.IsCancellationRequested);

            return await tcs.Task;
        }

        /// <summary>
        /// Built once MEF has filled the imports; the command can always execute and only releases
        /// the current waiter.
        /// </summary>
        public void OnImportsSatisfied()
        {
            StartCommand = new SimpleCommand<object, object>((p) => true,
                (p) =>
                {
                    waitHandle?.Set();
                });
        }
    }

    [Export]
    public class ShiftCloseViewModel : ItemsListViewModelBaseOfType<ShiftEntryViewModel, ShiftCloseView>
    {
        [ImportingConstructor]
        public ShiftCloseViewModel(ShiftCloseView view) : base(view)
        {
        }
    }

    [Export]
    public class ShiftCountViewModel : ItemsListViewModelBaseOfType<ShiftCountEntryViewModel, ShiftCountView>
    {
        private bool showExpected;
        /// <summary>
        /// Same role as waitHandle in ShiftStartViewModel: the event of the latest WaitForAccept
        /// call, set by the accept command.
        /// </summary>
        private AsyncManualResetEvent WAIT_HANDLE;

        [ImportingConstructor]
        public ShiftCountViewModel(ShiftCountView view) : base(view)
        {
        }

        public bool ShowExpected { get => showExpected; set => SetProperty(ref showExpected, value); }

        /// <summary>
        /// Accept is enabled only while the entries pass validation.
        /// </summary>
        protected override bool OnCanAcceptCommand(object parameter)
            => IsValid;

        protected override void OnAcceptCommand(object parameter)
            => WAIT_HANDLE?.Set();

        /// <summary>
        /// Same wait as ShiftStartViewModel.WaitForAccept: true when accepted, false when the token
        /// is cancelled.
        /// </summary>
        public async Task<bool> WaitForAccept(CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();

            WAIT_HANDLE?.Reset();
            var handle = new AsyncManualResetEvent(false);
            WAIT_HANDLE = handle;
            ct.Register(() => handle.Set());
            await WAIT_HANDLE.WaitAsync();

            tcs.SetResult(!ct.IsCancellationRequested);

            return await tcs.Task;
        }

        ShiftEntryViewModel closeEntry;


        public ShiftEntryViewModel CloseEntry { get => closeEntry; set => SetProperty(ref closeEntry, value); }
    }

    [Export]
    public class ShiftStartCashViewModel : ItemsListViewModelBaseOfType<object, ShiftStartCashView>
    {
        private string startCash;
        private AsyncManualResetEvent WAIT_HANDLE;

        [ImportingConstructor]
        public ShiftStartCashViewModel(ShiftStartCashView view) : base(view)
        {
        }

        /// <summary>
        /// Kept as text and validated on each set, so IsValid and the accept command follow what
        /// the operator types.
        /// </summary>
        public string StartCash { get => startCash; set => SetPropertyAndValidate(ref startCash, value); }

        protected override bool OnCanAcceptCommand(object parameter)
            => IsValid;

        protected override void OnAcceptCommand(object parameter)
            => WAIT_HANDLE?.Set();

        /// <summary>
        /// Clears the typed amount after the base reset, so the screen starts empty when shown
        /// again.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            StartCash = null;
        }

        public async Task<bool> WaitForAccept(CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();

            WAIT_HANDLE?.Reset();
            var handle = new AsyncManualResetEvent(false);
            WAIT_HANDLE = handle;
            ct.Register(() => handle.Set());
            await WAIT_HANDLE.WaitAsync();

            tcs.SetResult(!ct.IsCancellationRequested);

            return await tcs.Task;
        }
    }

    /// <summary>
    /// One row of the shift count: a payment method with its expected total and the operator's
    /// typed actual amount.
    /// </summary>
    public class ShiftCountEntryViewModel : ValidateViewModelBase<NullView>
    {
        private int paymentMethodId;
        private string paymentMethodName;
        private decimal expected;
        private string actual;
        private bool isCountable;

        public int PaymentMethodId { get => paymentMethodId; set => SetProperty(ref paymentMethodId, value); }
        public string PaymentMethodName { get => paymentMethodName; set => SetProperty(ref paymentMethodName, value); }
        public string Actual { get => actual; set => SetPropertyAndValidate(ref actual, value); }
        public decimal Expected { get => expected; set => SetProperty(ref expected, value); }
        /// <summary>
        /// Non-negative ids map to the cash type; negative ids are cast straight to the enum. For
        /// example, id 7 gives cash, while id -2 gives (PaymentMethodType)(-2).
        /// </summary>
        public PaymentMethodType PaymentMethodType { get => PaymentMethodId >= 0 ? PaymentMethodType.FORMA_PAGAMENTO_TIPO_CASH : (PaymentMethodType)PaymentMethodId; }
        public bool IsCountable { get => isCountable; set => SetProperty(ref isCountable, value); }
    }

    /// <summary>
    /// Row for one shift in the close and manage lists, filled from a server ShiftInfo.
    /// </summary>
    public class ShiftEntryViewModel : ValidateViewModelBase<NullView>, ISourceConverter<ServerService.ShiftInfo>
    {
        private bool isConnected;
        private IExecutionChangedAwareCommand closeCommand;
        private string operatorName;
        private string registerName;
        private string createdBy;
        private string endedBy;
        private DateTime startDate;
        private int shiftId;
        private bool isEnding;

        public IExecutionChangedAwareCommand CloseCommand { get => closeCommand; set => SetProperty(ref closeCommand, value); }

        public string OperatorName { get => operatorName; protected set => SetProperty(ref operatorName, value); }
        public string RegisterName { get => registerName; protected set => SetProperty(ref registerName, value); }
        public DateTime ShiftStart { get => startDate; protected set => SetProperty(ref startDate, value); }
        public int ShiftId { get => shiftId; set => SetProperty(ref shiftId, value); }
        public bool IsEnding { get => isEnding; set => SetProperty(ref isEnding, value); }
        public string CreatedBy { get => createdBy; set => SetProperty(ref createdBy, value); }
        public string EndedBy { get => endedBy; set => SetProperty(ref endedBy, value); }
        public bool IsConnected { get => isConnected; set => SetProperty(ref isConnected, value); }

        /// <summary>
        /// Copies every field of the server record; the protected setters mean name, register and
        /// start time change only here or in subclasses.
        /// </summary>
        public void FromSource(ServerService.ShiftInfo source)
        {
            OperatorName = source.Operator;
            RegisterName = source.RegisterName;
            ShiftStart = source.ShiftStart;
            ShiftId = source.ShiftId;
            IsEnding = source.IsEnding;
            CreatedBy = source.CreatedBy;
            EndedBy = source.EndedBy;
            IsConnected = source.IsConnected;
        }

        public ServerService.ShiftInfo ToSource()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// NonShared, so each import gets its own list instead of sharing rows with another screen.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ShiftManageViewModel : ItemsListViewModelBaseOfType<ShiftEntryViewModel, ShiftManageView>
    {
        [ImportingConstructor]
        public ShiftManageViewModel(ShiftManageView view) : base(view)
        {
        }
    }
}
