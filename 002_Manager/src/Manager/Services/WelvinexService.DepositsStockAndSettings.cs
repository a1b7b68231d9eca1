/*
 * Sends deposit, stock, payment-method, setting, attribute and user-attribute requests to a worker
 * and turns each reply into typed results. Every request is a sync operation built from
 * `(CommandType)WorkerRequest`, a `ManagerToServiceOpType` and positional arguments, then started
 * and waited on. Results are read from `operation.Data` as `object[]` slots, either cast directly
 * or passed to `GetProtoResult`. Several overloads share one op type and differ only in argument
 * count or types, so the receiver must tell them apart by the arguments alone. Most `*Async`
 * methods run the blocking version through `Task.Run`, while the deposit-info and
 * payment-method-update calls await the operation instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Threading;
using Welvinex;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Device;
using Welvinex.Device.Devices;
using Welvinex.Hardware.Device;
using Welvinex.IPC.Client.Managers;
using Welvinex.IPC.Client.Proxies;
using Welvinex.Server.Shared;
using Welvinex.Server.Shared.Models.Reservation;
using Welvinex.Service;
using Welvinex.Service.ServicePipeProtocol;
using Welvinex.Shared;
using Welvinex.Shared.Configurable;
using Welvinex.Shared.Configurable.Common;
using Welvinex.Shared.Windows.Dialogs;
using Welvinex.Web.Api.Models;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using SharedLib.Extensions;
using SharedLib.Logging;
using SharedLib.Wpf.Dispatcher;
using Cubic.Processing;
using Welvinex.DAL.Backup.Models;
using Welvinex.Server.Shared.Models.Quote;
using Welvinex.Server.Shared.Strings;
using Welvinex.Shared.Processing.SecurityCheckServices;
using Welvinex.Server.Shared.Interop;
using Microsoft.PointOfService;
using CommonApplication = Welvinex.Device.CommonApplication;
using Welvinex.Kiosk.Shared.Node;
using Welvinex.Server.Shared.Models.Session;
using Welvinex.Server.Shared.Models.Hardware;
using Welvinex.Shared.Processing.SoftwareDownload;
using WComputer = Welvinex.Service.Computer;

namespace Manager.Services
{
    using SharedLib.Commands;
    using WComputer = Welvinex.Service.Computer;
    using Filter = System.Linq.Expressions.Filter;
    using Attribute = Welvinex.DAL.Entities.Attribute;

    public partial class WelvinexService : PropertyChangedBase, IRemoteWelvinexService
    {
            #region 'Deposit' methods

            /// <summary>
            /// Sends the filter list as the only argument and blocks the calling thread until the
            /// worker replies. Slot 0 of the reply goes through `GetProtoResult` instead of a
            /// direct cast, as with the other collection-returning queries here.
            /// </summary>
            public IEnumerable<DepositTransaction> DepositTransactionGet(IEnumerable<Filter> filter)
            {
                // Checked before the operation is created, so an invalid dispatcher throws here
                // and nothing is sent.
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.DepositTransactionGet,
                    filter
                );
                // `StartEx` must come before `WaitCompleteEx`, and `operation.Data` is read only
                // after the wait returns, so the reply slots are filled by the time the result is
                // taken.
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<IEnumerable<DepositTransaction>>(operation, 0);
            }

            public Task<IEnumerable<DepositTransaction>> DepositTransactionGetAsync(IEnumerable<Filter> filter)
            {
                // Runs the blocking call on a thread-pool thread, so the dispatcher check and the
                // wait both happen there and any exception from them surfaces when the returned
                // task is awaited.
                return Task.Run(() => DepositTransactionGet(filter));
            }

            /// <summary>
            /// The four arguments go out in this fixed order and the receiver reads them by
            /// position, so reordering them here changes their meaning on the other side. The
            /// reply's slot 0 is cast straight to `DepositPayment`.
            /// </summary>
            public DepositPayment DepositAdd(int userId, decimal amount, int paymentMethod, bool receiptOverride)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.DepositAdd,
                    userId,
                    amount,
                    paymentMethod,
                    receiptOverride
                );
                // Assigned before `StartEx`, so this deposit waits under
                // `_fiscalTransactionTimeout`. The plain queries in this class never touch
                // `Timeout`.
                operation.Timeout = _fiscalTransactionTimeout;
                operation.StartEx();
                operation.WaitCompleteEx();
                // A direct cast. If slot 0 holds any type other than `DepositPayment`, this throws
                // `InvalidCastException`. If it holds null, the method returns null.
                return (DepositPayment)((object[])operation.Data)[0];
            }

            public Task<DepositPayment> DepositAddAsync(int userId, decimal amount, int paymentMethod, bool receiptOverride)
            {
                return Task.Run(() => DepositAdd(userId, amount, paymentMethod, receiptOverride));
            }

            /// <summary>
            /// Same argument order and timeout as `DepositAdd`, with a refund method id in third
            /// position. The reply is read as a `DepositTransaction`, not a `DepositPayment`.
            /// </summary>
            public DepositTransaction DepositWithdraw(int userId, decimal amount, int refundMethodId,
                bool receiptOverride)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.DepositWithdraw,
                    userId,
                    amount,
                    refundMethodId,
                    receiptOverride
                );
                // Given the same fiscal timeout as the deposit add, applied before the operation
                // starts.
                operation.Timeout = _fiscalTransactionTimeout;
                operation.StartEx();
                operation.WaitCompleteEx();
                // Slot 0 is cast directly, so the worker must put a `DepositTransaction` there for
                // this overload.
                return (DepositTransaction)((object[])operation.Data)[0];
            }

            public Task<DepositTransaction> DepositWithdrawAsync(
                int userId,
                decimal amount,
                int refundMethodId,
                bool receiptOverride
            )
            {
                return Task.Run(() => DepositWithdraw(userId, amount, refundMethodId, receiptOverride));
            }

            /// <summary>
            /// The three `DepositBalanceGet` overloads share one op type and send one, two or zero
            /// arguments. The argument count is the only thing that tells the receiver which reply
            /// shape to produce.
            /// </summary>
            public decimal DepositBalanceGet(int userId)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.DepositBalanceGet,
                    userId
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                // Unboxing cast: slot 0 must hold a boxed `decimal` exactly. A boxed `int` or
                // `double` would throw `InvalidCastException` even though its value would fit.
                return (decimal)((object[])operation.Data)[0];
            }

            public Task<decimal> DepositBalanceGetAsync(int userId)
            {
                return Task.Run(() => DepositBalanceGet(userId));
            }

            /// <summary>
            /// Appends the flag as a second argument after `userId`. The single-argument overload
            /// sends only the id, so the receiver sees one argument there and two here.
            /// </summary>
            public decimal DepositBalanceGet(int userId, bool withholdUnpaidSessionDeposits)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.DepositBalanceGet,
                    userId,
                    withholdUnpaidSessionDeposits
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                // Same unboxing rule as the single-argument overload: slot 0 must be a boxed
                // `decimal`.
                return (decimal)((object[])operation.Data)[0];
            }

            public Task<decimal> DepositBalanceGetAsync(int userId, bool withholdUnpaidSessionDeposits)
            {
                return Task.Run(() => DepositBalanceGet(userId, withholdUnpaidSessionDeposits));
            }

            /// <summary>
            /// With no arguments the reply's slot 0 is cast to a `Dictionary&lt;int, decimal&gt;`
            /// rather than a single amount.
            /// </summary>
            public Dictionary<int, decimal> DepositBalanceGet()
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.DepositBalanceGet
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return (Dictionary<int, decimal>)((object[])operation.Data)[0];
            }

            public Task<Dictionary<int, decimal>> DepositBalanceGetAsync()
            {
                // Wraps the parameterless overload. The lambda calls `DepositBalanceGet()` with no
                // arguments, so it selects the dictionary-returning version.
                return Task.Run(() => DepositBalanceGet());
            }

            /// <summary>
            /// Awaits the operation rather than blocking a thread, so no `Task.Run` wrapper is
            /// needed. The dispatcher check still runs synchronously before the first await.
            /// </summary>
            public async Task<DepositTransactionInfo> DepositTransactionInfoGetAsync(int transactionId)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                   (CommandType)WorkerRequest,
                   ManagerToServiceOpType.DepositTransactionInfoGet,
                   transactionId
               );
                // `StartAsync` and `WaitCompleteAsync` are awaited in sequence, so slot 0 is only
                // decoded after completion, keeping the same start-then-wait order as the blocking
                // calls.
                await operation.StartAsync();
                await operation.WaitCompleteAsync();
                return GetProtoResult<DepositTransactionInfo>(operation, 0);
            }

            /// <summary>
            /// Shares the `DepositTransactionInfoGet` op type with the id overload. Here the single
            /// argument is a `DepositTransactionInfoFilter` instead of an `int`, and slot 0 is
            /// decoded as a sequence instead of one item.
            /// </summary>
            public async Task<IEnumerable<DepositTransactionInfo>> DepositTransactionInfoGetAsync(DepositTransactionInfoFilter filter)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                   (CommandType)WorkerRequest,
                   ManagerToServiceOpType.DepositTransactionInfoGet,
                   filter
               );
                await operation.StartAsync();
                await operation.WaitCompleteAsync();
                return GetProtoResult<IEnumerable<DepositTransactionInfo>>(operation, 0);
            }
        #endregion

        #region 'Stock' methods

            /// <summary>
            /// Uses the `StockTransactionGet` op type. `StockGet(IEnumerable&lt;Filter&gt;)` below
            /// also returns `StockTransaction` items but sends `StockGet`, so the two may be
            /// answered differently.
            /// </summary>
            public IEnumerable<StockTransaction> StockTransactionGet(IEnumerable<Filter> filter)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.StockTransactionGet,
                    filter
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<IEnumerable<StockTransaction>>(operation, 0);
            }
            public Task<IEnumerable<StockTransaction>> StockTransactionGetAsync(IEnumerable<Filter> filter)
            {
                return Task.Run(() => StockTransactionGet(filter));
            }

            /// <summary>
            /// Shares the `StockGet` op type with the filter overload, distinguished only by
            /// sending an `int` instead of a filter list.
            /// </summary>
            public decimal StockGet(int entityId)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.StockGet,
                    entityId
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<int>(operation, 0);
            }

            public Task<decimal> StockGetAsync(int entityId)
            {
                return Task.Run(() => StockGet(entityId));
            }

            /// <summary>
            /// Same op type as the `int` overload. The argument being a filter sequence is what
            /// tells the receiver to reply with a list.
            /// </summary>
            public IEnumerable<StockTransaction> StockGet(IEnumerable<Filter> filter)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.StockGet,
                    filter
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<IEnumerable<StockTransaction>>(operation, 0);
            }

            public Task<IEnumerable<StockTransaction>> StockGetAsync(IEnumerable<Filter> filter)
            {
                return Task.Run(() => StockGet(filter));
            }

            /// <summary>
            /// Has its own op type, and the result is nullable, so callers must handle a `null`
            /// reply.
            /// </summary>
            public decimal? StockGetLogical(int entityId)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.StockGetLogical,
                    entityId
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                // Casting a null slot to `decimal?` yields `null`, and a boxed `decimal` yields
                // its value. A boxed value of any other numeric type throws
                // `InvalidCastException`.
                return (decimal?)((object[])operation.Data)[0];
            }

            public Task<decimal?> StockGetLogicalAsync(int entityId)
            {
                return Task.Run(() => StockGetLogical(entityId));
            }

            /// <summary>
            /// `StockAdd`, `StockRemove` and `StockSet` send the same `productId`, `amount` pair
            /// and differ only in op type. Each returns the `StockTransaction` from slot 0.
            /// </summary>
            public StockTransaction StockAdd(int productId, decimal amount)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.StockAdd,
                    productId,
                    amount
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                // Direct cast of slot 0, so a reply carrying another type throws here rather than
                // in the caller.
                return (StockTransaction)((object[])operation.Data)[0];
            }

            public Task<StockTransaction> StockAddAsync(int productId, decimal amount)
            {
                return Task.Run(() => StockAdd(productId, amount));
            }

            /// <summary>
            /// Identical in shape to `StockAdd`, with the `StockRemove` op type. The amount is sent
            /// as given, and no sign handling happens on this side.
            /// </summary>
            public StockTransaction StockRemove(int productId, decimal amount)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.StockRemove,
                    productId,
                    amount
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return (StockTransaction)((object[])operation.Data)[0];
            }

            public Task<StockTransaction> StockRemoveAsync(int productId, decimal amount)
            {
                return Task.Run(() => StockRemove(productId, amount));
            }

            /// <summary>
            /// Identical in shape to `StockAdd` and `StockRemove`. Only the `StockSet` op type
            /// tells the receiver how to apply the amount.
            /// </summary>
            public StockTransaction StockSet(int productId, decimal amount)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.StockSet,
                    productId,
                    amount
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return (StockTransaction)((object[])operation.Data)[0];
            }

            public Task<StockTransaction> StockSetAsync(int productId, decimal amount)
            {
                return Task.Run(() => StockSet(productId, amount));
            }
        #endregion

        #region 'Payment method' methods

            /// <summary>
            /// Sends no arguments, and slot 0 is decoded as the full sequence of payment methods.
            /// </summary>
            public IEnumerable<PaymentMethod> PaymentMethodGet()
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.PaymentMethodGet
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<IEnumerable<PaymentMethod>>(operation, 0);
            }

            public Task<IEnumerable<PaymentMethod>> PaymentMethodGetAsync()
            {
                return Task.Run(() => PaymentMethodGet());
            }

            /// <summary>
            /// Sends the whole set in one operation, then copies the ids returned by the worker
            /// back onto the caller's own objects. No new objects are returned to the caller.
            /// </summary>
            public async Task PaymentMethodUpdateAsync(IEnumerable<PaymentMethod> entitySet)
            {
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.PaymentMethodUpdate,
                    entitySet
                );
                await operation.StartAsync();
                await operation.WaitCompleteAsync();
                // The reply is expected to list the methods in the same order and count as they
                // were sent, because ids are matched back by position, not by any key.
                var items = GetProtoResult<IEnumerable<PaymentMethod>>(operation, 0);
                // `entitySet` is enumerated here and again in the loop. A lazily built sequence
                // must yield the same items both times, or `IndexOf` will not find them.
                var sentItems = entitySet.ToList();
                var serverItems = items.ToList();


                foreach (var item in entitySet)
                {
                    // `IndexOf` uses the item's equality, so when two sent items compare equal,
                    // both map to the first one's position and get the same server id.
                    var index = sentItems.IndexOf(item);
                    // Example: sending `[A, B]` and getting back items with ids 5 and 6 sets `A.Id
                    // = 5` and `B.Id = 6`. A reply shorter than the sent list throws
                    // `ArgumentOutOfRangeException` here.
                    var serverItem = serverItems[index];
                    item.Id = serverItem.Id;
                }
            }
        #endregion

        #region 'Setting' methods

            /// <summary>
            /// Always sends three arguments, with `group` possibly null. The worker receives key,
            /// value and group by position.
            /// </summary>
            public void SettingSet(string key, string value, string group)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.SettingSet,
                    key,
                    value,
                    group
                );
                operation.StartEx();
                operation.WaitCompleteEx();
            }

            public Task SettingSetAsync(string key, string value, string group)
            {
                return Task.Run(() => { SettingSet(key, value, group); });
            }

            public void SettingSet(string key, string value)
            {
                // Passes an explicit null group, so a group-less setting still goes out as three
                // arguments through the same op type.
                SettingSet(key, value, null);
            }

            public Task SettingSetAsync(string key, string value)
            {
                return Task.Run(() => { SettingSet(key, value); });
            }

            /// <summary>
            /// Returns `default(T)` in each of three cases: the key is not found, the stored value
            /// is null, or `T` has no converter that accepts a string.
            /// </summary>
            public T SettingGet<T>(string key)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                // Goes through the key-only `SettingTryGet`, so this lookup carries no group name.
                if (SettingTryGet(key, out var str))
                {
                    if (str != null)
                    {
                        // Uses `TypeDescriptor` conversion. For example, `T = int` with `"42"`
                        // gives 42, and `T = bool` with `"true"` gives true.
                        var converter = TypeDescriptor.GetConverter(typeof(T));
                        if (converter.CanConvertFrom(str.GetType()))
                        {
                            // A string the converter accepts in type but cannot parse, such as
                            // `"abc"` for `int`, throws from `ConvertFrom` instead of falling back
                            // to the default.
                            return (T)converter.ConvertFrom(str);
                        }
                    }
                }
                return default(T);
            }

            public Task<T> SettingGetAsync<T>(string key)
            {
                return Task.Run(() => SettingGet<T>(key));
            }

            /// <summary>
            /// Sends only the key. The reply carries a found flag in slot 0 and the string value in
            /// slot 1, and both are read after the wait returns.
            /// </summary>
            public bool SettingTryGet(string key, out string value)
            {
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.SettingGet,
                    key
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                // Slot 0 is unboxed as `bool` and slot 1 cast to `string`, so the reply must hold
                // at least two slots in that order.
                var result = (bool)((object[])operation.Data)[0];
                value = (string)((object[])operation.Data)[1];
                return result;
            }

            /// <summary>
            /// Runs the group-aware `SettingGet` on a thread-pool thread, so the conversion rules
            /// are the same as in the key-only version.
            /// </summary>
            public Task<T> SettingGetAsync<T>(
                string key,
                string groupName
            )
            {
                return Task.Run(() => SettingGet<T>(key, groupName));
            }

            /// <summary>
            /// Same conversion and default-value rules as the key-only `SettingGet`, but the lookup
            /// also sends the group name.
            /// </summary>
            public T SettingGet<T>(string key, string groupName)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                if (SettingTryGet(key, groupName, out var str))
                {
                    if (str != null)
                    {
                        var converter = TypeDescriptor.GetConverter(typeof(T));
                        if (converter.CanConvertFrom(str.GetType()))
                        {
                            return (T)converter.ConvertFrom(str);
                        }
                    }
                }
                return default(T);
            }

            public bool SettingTryGet(string key, string groupName, out string value)
            {
                // Shares the `SettingGet` op type with the key-only and filter lookups. Sending
                // two strings is what separates it from the single-key form.
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.SettingGet,
                    key,
                    groupName
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                var result = (bool)((object[])operation.Data)[0];
                value = (string)((object[])operation.Data)[1];
                return result;
            }

            /// <summary>
            /// Contains no await, so the whole lookup, including the blocking wait, runs
            /// synchronously on the caller's thread, and the task is already complete when
            /// returned.
            /// </summary>
            public async Task<(bool IsValueGotten, string Value)> SettingTryGetAsync(string key)
            {
                // Matches only on the `Key` property, so settings with this key in any group can
                // satisfy the lookup.
                var result = SettingGet(new[] { new Filter { PropertyName = "Key", Value = key } });
                // When several settings share the key, the first one in reply order is used.
                var setting = result.FirstOrDefault();
                if (setting == null)
                {
                    return (false, null);
                }
                // A setting that exists with a null `Value` returns `(true, null)`, which is
                // different from a missing setting.
                return (true, setting.Value);
            }

            /// <summary>
            /// Same op type as the key lookups, but the argument is a filter list, and slot 0 is
            /// decoded as a sequence of `Setting` entities.
            /// </summary>
            public IEnumerable<Setting> SettingGet(IEnumerable<Filter> filter)
            {
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.SettingGet,
                    filter
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<IEnumerable<Setting>>(operation, 0);
            }

            public Task<IEnumerable<Setting>> SettingGetAsync(IEnumerable<Filter> filter)
            {
                return Task.Run(() => SettingGet(filter));
            }

        #endregion

        #region 'Attribute' methods

            /// <summary>
            /// The filter list is the single argument, and slot 0 is decoded via `GetProtoResult`
            /// as the attribute sequence.
            /// </summary>
            public IEnumerable<Attribute> AttributeGet(IEnumerable<Filter> filter)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.AttributeGet,
                    filter
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<IEnumerable<Attribute>>(operation, 0);
            }

            public Task<IEnumerable<Attribute>> AttributeGetAsync(IEnumerable<Filter> filter)
            {
                return Task.Run(() => AttributeGet(filter));
            }

            /// <summary>
            /// Delegates to the filter overload with `Filter.Default`, so both overloads send the
            /// same op type and argument shape.
            /// </summary>
            public IEnumerable<Attribute> AttributeGet()
            {
                return AttributeGet(Filter.Default);
            }

            public Task<IEnumerable<Attribute>> AttributeGetAsync()
            {
                return Task.Run(() => AttributeGet());
            }

            /// <summary>
            /// Sends the whole entity and returns nothing. The worker's reply reaches the caller
            /// only through `SyncEntity`, which is called with the caller's `entity` and
            /// `propertiesSet`.
            /// </summary>
            public void AttributeAdd(Attribute entity)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.AttributeAdd,
                    entity
                );
                // The reply's slot 0 must be an `Attribute`, because it is cast and used right
                // after the wait without a null check.
                operation.StartEx();
                operation.WaitCompleteEx();
                ((Attribute)((object[])operation.Data)[0]).SyncEntity(entity, propertiesSet);
            }

            public Task AttributeAddAsync(Attribute entity)
            {
                return Task.Run(() => { AttributeAdd(entity); });
            }

            /// <summary>
            /// Same flow as `AttributeAdd` with the `AttributeUpdate` op type. The reply is again
            /// applied to the caller's entity through `SyncEntity`.
            /// </summary>
            public void AttributeUpdate(Attribute entity)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.AttributeUpdate,
                    entity
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                ((Attribute)((object[])operation.Data)[0]).SyncEntity(entity, propertiesSet);
            }

            public Task AttributeUpdateAsync(Attribute entity)
            {
                return Task.Run(() => { AttributeUpdate(entity); });
            }

            /// <summary>
            /// Sends only the id and reads nothing back. Completion of the wait is the only result.
            /// </summary>
            public void AttributeRemove(int entityId)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.AttributeRemove,
                    entityId
                );
                operation.StartEx();
                operation.WaitCompleteEx();
            }

            public Task AttributeRemoveAsync(int entityId)
            {
                return Task.Run(() => { AttributeRemove(entityId); });
            }

            #endregion

            #region 'UserAttribute' methods

            /// <summary>
            /// Uses `Filter.Default`, matching the parameterless `AttributeGet`.
            /// </summary>
            public IEnumerable<UserAttribute> UserAttributeGet()
            {
                return UserAttributeGet(Filter.Default);
            }

            public Task<IEnumerable<UserAttribute>> UserAttributeGetAsync()
            {
                return Task.Run(() => UserAttributeGet());
            }

            /// <summary>
            /// Takes the filter list as the single argument, and slot 0 is decoded as a
            /// `UserAttribute` sequence.
            /// </summary>
            public IEnumerable<UserAttribute> UserAttributeGet(IEnumerable<Filter> filters)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.UserAttributeGet,
                    filters
                );
                operation.StartEx();
                operation.WaitCompleteEx();
                return GetProtoResult<IEnumerable<UserAttribute>>(operation, 0);
            }

            public Task<IEnumerable<UserAttribute>> UserAttributeGetAsync(IEnumerable<Filter> filters)
            {
                return Task.Run(() => UserAttributeGet(filters));
            }

            /// <summary>
            /// Names the attribute by string. The overload below sends an id in the same position
            /// under the same op type, so the receiver tells them apart by the second argument's
            /// type.
            /// </summary>
            public void UserAttributeSetValue(int userId, string attributeName, string attributeValue)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.UserAttributeSetValue,
                    userId,
                    attributeName,
                    attributeValue
                );
                operation.StartEx();
                operation.WaitCompleteEx();
            }

            /// <summary>
            /// Runs the by-name overload, because `attributeName` is a string.
            /// </summary>
            public Task UserAttributeSetValueAsync(int userId, string attributeName, string attributeValue)
            {
                return Task.Run(() => UserAttributeSetValue(userId, attributeName, attributeValue));
            }

            /// <summary>
            /// Same three-argument order as the by-name overload, with an `int` id in second
            /// position instead of the name.
            /// </summary>
            public void UserAttributeSetValue(int userId, int attributeId, string attributeValue)
            {
                Dispatcher.ThrowIfInvalidDispatcher();
                var operation = Dispatcher.CreateSyncOperation(
                    (CommandType)WorkerRequest,
                    ManagerToServiceOpType.UserAttributeSetValue,
                    userId,
                    attributeId,
                    attributeValue
                );
                operation.StartEx();
                operation.WaitCompleteEx();
            }
        #endregion
    }
}
