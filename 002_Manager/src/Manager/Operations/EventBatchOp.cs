/*
 * Processes a batch of event arguments from command parameter slot 1 by grouping them on runtime
 * type and sending each group's items to the service through the branch for that type. Completion
 * is raised right after the null check, before any event is processed, and no started notification
 * is raised. Branches are tried top to bottom and the first match handles the whole group. Groups
 * whose type matches no branch are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvinex.DAL;
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class EventBatchOp : ManagerBaseOp
    {
        public EventBatchOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            var eventList = GetParameterAt<IEnumerable<EventArgs>>(1);

            // A null batch raises invalid parameters under the name eventList and returns, so
            // neither completion nor any service call happens; an empty batch passes, completes
            // and processes nothing.
            if (eventList == null)
            {
                RaiseInvalidParams("eventList");
                return;
            }

            // Completion is signalled before the loop, so an exception thrown while processing, or
            // by a null element when the grouping is enumerated, comes after the operation was
            // reported completed.
            RaiseCompleted();

            // GroupBy keys on exact runtime type and runs only when the foreach enumerates it; it
            // keeps groups in order of each type's first appearance and items in batch order, so
            // [A1, B1, A2] is processed as A1, A2, B1.
            var grouping = eventList.GroupBy(e => e.GetType());

            foreach (IGrouping<Type, EventArgs> group in grouping)
            {
                if (group.Key == typeof(HostIdEventArgs))
                {
                    {
                        // Each item is passed typed as the matched class, so the service call
                        // binds at compile time to that type rather than to the runtime type.
                        foreach (HostIdEventArgs item in group.OfType<HostIdEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(HostPropertiesChangedEventArgs))
                {
                    {
                        foreach (HostPropertiesChangedEventArgs item in group.OfType<HostPropertiesChangedEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key.IsSubclassOf(typeof(UserProfileChangeEventArgs)) || group.Key == typeof(UserProfileChangeEventArgs))
                {
                    {
                        // This branch takes the base type and any subclass, but items are passed
                        // typed as UserProfileChangeEventArgs, so subclass groups reach the same
                        // call as base instances.
                        foreach (UserProfileChangeEventArgs item in group.OfType<UserProfileChangeEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(UserStateChangeEventArgs))
                {
                    {
                        foreach (UserStateChangeEventArgs item in group.OfType<UserStateChangeEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(LicenseReservationEventArgs))
                {
                    {
                        foreach (LicenseReservationEventArgs item in group.OfType<LicenseReservationEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(LogChangeEventArgs))
                {
                    {
                        foreach (LogChangeEventArgs item in group.OfType<LogChangeEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (typeof(IEntityEventArgs).IsAssignableFrom(group.Key))
                {
                    {
                        // Any type implementing IEntityEventArgs lands here unless an earlier
                        // branch matched; since this test precedes the later exact-type tests, one
                        // of those types that also implemented the interface would be handled here
                        // instead.
                        foreach (IEntityEventArgs item in group.OfType<IEntityEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }

                }
                else if (group.Key == typeof(UserSessionChangedEventArgs))
                {
                    {
                        foreach (var item in group.OfType<UserSessionChangedEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(UserBalanceEventArgs))
                {
                    {
                        foreach (var item in group.OfType<UserBalanceEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(UserBalanceCloseEventArgs))
                {
                    {
                        foreach (var item in group.OfType<UserBalanceCloseEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(UsageSessionChangedEventArgs))
                {
                    {
                        foreach (var item in group.OfType<UsageSessionChangedEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(WaitingLineEventArgs))
                {
                    {
                        foreach (var item in group.OfType<WaitingLineEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (group.Key == typeof(ReservationEventArgs))
                {
                    {
                        foreach (var item in group.OfType<ReservationEventArgs>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
                else if (typeof(OrderEventArgsBase).IsAssignableFrom(group.Key))
                {
                    {
                        // IsAssignableFrom matches OrderEventArgsBase itself and every derived
                        // order type; as the last branch, anything not matched by now is skipped.
                        foreach (OrderEventArgsBase item in group.OfType<OrderEventArgsBase>())
                        {
                            Service.ProcessEventArgs(item);
                        }
                    }
                }
            }
        }
    }
}
