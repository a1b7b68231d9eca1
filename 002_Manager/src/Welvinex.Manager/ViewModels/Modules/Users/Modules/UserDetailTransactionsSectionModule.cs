/*
 * Shows a user's deposit transactions as a section of the user detail screen and lets an operator
 * void deposits. OnImportsSatisfied configures the list view model, sorts it newest first and
 * binds it to the imported view. StartAsync loads the user's transactions from the server, and
 * OnEntityEvent appends transactions that are added later for the same user. Both paths build rows
 * through CreateModel and then re-query VoidCommand, whose can-execute rule allows only deposits
 * that are not voided.
 */
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Manager.Modules;
using ServerService;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Manager.ViewModels
{
    [Export(typeof(IUserDetailSectionModule))]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public class UserDetailTransactionsSectionModule : UserDetailSectionModuleBase
    {
        #region properties

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        private UserDetailTransactionViewModel ViewModel { get; set; }

        [Import]
        private SharedFunctionsModule Helper { get; set; }

        #endregion properties

        #region ModuleBase implementation

        /// <summary>
        /// The view is imported apart from the view model, so OnImportsSatisfied sets its
        /// DataContext to ViewModel by hand.
        /// </summary>
        [Import(typeof(UserDetailTransactionsView))]
        public override object View { get; protected set; }

        #endregion ModuleBase implementation

        #region Imports

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            this.IconResource = "appbar_arrow_right_left";
            this.Header = LocalizationService.LocUpper("DEPOSIT_PLURAL");
            ViewModel.ShowUserColumn = false;
            // A descending CreatedTime sort on ItemsView orders the displayed rows newest first.
            ViewModel.ItemsView.SortDescriptions.Add(new SortDescription(nameof(DepositTransactionViewModel.CreatedTime), ListSortDirection.Descending));
            ViewModel.VoidCommand = new ClaimAwareCommand<object, object>(OnCanVoidDepositCommand, OnVoidDepositCommand);
            ((SharedLib.Views.IView)View).DataContext = ViewModel;
        }

        #endregion Imports

        #region ISectionModule implementation

        public override async Task StartAsync()
        {
            // Limits results to this user and requests 100 through Take.
            DepositTransactionInfoFilter filter = new DepositTransactionInfoFilter
            {
                UserId = User.Id,
                Take = 100
            };

            List<DepositTransactionViewModel> vms = (await
                CurrentService.DepositTransactionInfoGetAsync(filter))
                .Select(trx => CreateModel(trx))
                .ToList();

            ViewModel.InitFrom(vms);
            // Re-checks whether the void action is allowed now that the list holds items.
            ViewModel.VoidCommand.RaiseCanExecuteChanged();
        }

        #endregion ISectionModule implementation

        #region Overrides

        /// <summary>
        /// Async void, so any error, including one from an awaited server call, is caught and
        /// traced instead of propagating. This override reacts only to AddedItems of
        /// DepositTransaction whose UserId matches the shown user.
        /// </summary>
        protected override async void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            try
            {
                base.OnEntityEvent(sender, e);

                if (e is EntityEventArgs<DepositTransaction> ea)
                {
                    var addedItems = ea.AddedItems.Where(x => x.UserId == User.Id);
                    foreach (DepositTransaction item in addedItems)
                    {
                        // The event carries the plain entity, so the detailed info record is
                        // fetched by Id before the row is built; items are fetched one at a time
                        // in order.
                        var trx = await CurrentService.DepositTransactionInfoGetAsync(item.Id);
                        DepositTransactionViewModel vm = CreateModel(trx);
                        ViewModel.Add(vm);
                        ViewModel.VoidCommand.RaiseCanExecuteChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }

        #endregion Overrides

        #region Helper methods

        /// <summary>
        /// Throws on null. Each call gets a view model from the composition container and fills it
        /// from the info record. When CreatedById has a value, it also attaches the operator
        /// returned by UserOperatorLocator.TryGetViewModel.
        /// </summary>
        protected DepositTransactionViewModel CreateModel(DepositTransactionInfo entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            DepositTransactionViewModel vm = CompositionService.GetExportedValue<DepositTransactionViewModel>();
            vm.FromSource(entity);

            if (entity.CreatedById.HasValue)
            {
                vm.UserOperator = UserOperatorLocator.TryGetViewModel(entity.CreatedById.Value);
            }

            return vm;
        }

        #endregion Helper methods

        #region Command handlers

        /// <summary>
        /// True only for a DepositTransactionViewModel whose Type is Deposit and which is not yet
        /// voided; withdrawals, credits, charges and any other parameter return false.
        /// </summary>
        private bool OnCanVoidDepositCommand(object param)
        {
            if (param is DepositTransactionViewModel voidModel)
            {
                if (voidModel.Type == DepositTransactionType.Deposit && !voidModel.IsVoided)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Declarative permission demands on resource Sale, one with Operation "*" and one with
        /// "VoidDeposits".
        /// </summary>
        [System.IdentityModel.Services.ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [System.IdentityModel.Services.ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "VoidDeposits", Resource = "Sale")]
        private async void OnVoidDepositCommand(object param)
        {
            try
            {
                if (param is DepositTransactionViewModel voidModel)
                {
                    // Ensure state won't chante after await
                    UserDetailTransactionViewModel viewModel = ViewModel;

                    // The helper performs the void and is given DetailMessageService. Afterwards
                    // the captured view model resets its commands so that CanExecute is checked
                    // again for the changed item.
                    await Helper.DepositVoidAsync(voidModel, DetailMessageService);

                    viewModel.ResetCommands();
                }
            }
            catch (SharedLib.Dispatcher.Exceptions.AccessDeniedException aex)
            {
                // An access denial shows the exception's own message; any other failure goes
                // through the generic error display.
                await DetailMessageService.ShowErrorMessageAsync(aex.Message);
            }
            catch (Exception e)
            {
                await ShowErrorMessageAsync(e);
            }
        }

        #endregion Command handlers
    }
}
