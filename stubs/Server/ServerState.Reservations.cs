// Stand-in of the Welvinex server: the reservations of hosts for users, kept with their hosts and users, and the keys of
// the apps' licenses reserved by the sessions on the hosts the keys are assigned to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using IntegrationLib;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Handlers

        private void AddReservationHandlers()
        {
            On(ManagerToServiceOpType.ReservationAdd, (manager, args) => SaveReservation((ReservationInfo)args[0], reservation => Add(typeof(ReservationInfo), reservation)));
            On(ManagerToServiceOpType.ReservationUpdate, (manager, args) => SaveReservation((ReservationInfo)args[0], reservation =>
                Items(typeof(ReservationInfo))[Get<ReservationInfo>(reservation.Id).Id] = reservation));
            On(ManagerToServiceOpType.ReservationRemove, (manager, args) =>
            {
                Items(typeof(ReservationInfo)).Remove(Get<ReservationInfo>((int)args[0]).Id);
                server.Push(new ReservationEventArgs());
                return null;
            });
        }

        #endregion

        #region Functions

        /// <summary>
        /// The reservations that overlap the period of the filter, by start.
        /// </summary>
        private List<ReservationInfo> Reservations(ReservationFilter filter)
        {
            return All<ReservationInfo>()
                .Where(x => (filter?.Start == null || x.Date.AddMinutes(x.Duration) > filter.Start) && (filter?.End == null || x.Date < filter.End))
                .OrderBy(x => x.Date)
                .ToList();
        }

        /// <summary>
        /// Stores the reservation unless an active reservation holds one of its hosts for a time it overlaps.
        /// </summary>
        private ReservationInfo SaveReservation(ReservationInfo reservation, Action<ReservationInfo> store)
        {
            var end = reservation.Date.AddMinutes(reservation.Duration);
            var hostIds = reservation.Hosts.Select(x => Get<Host>(x.HostId).Id).ToList();
            var overlapping = All<ReservationInfo>().FirstOrDefault(x => x.Id != reservation.Id && x.Status == ReservationStatus.Active
                && x.Date < end && x.Date.AddMinutes(x.Duration) > reservation.Date && x.Hosts.Any(host => hostIds.Contains(host.HostId)));
            if (overlapping != null)
            {
                throw new InvalidOperationException($"The reservation {overlapping.Id} holds a host from {overlapping.Date:g} for {overlapping.Duration} minutes.");
            }

            store(reservation);
            server.Push(new ReservationEventArgs());
            return reservation;
        }

        /// <summary>
        /// The enabled keys of the apps' licenses that are assigned to hosts with a session open, each for its executable.
        /// </summary>
        private List<ILicenseReservation> LicenseReservations()
        {
            var hostIds = sessions.Where(x => !x.End.HasValue).Select(x => x.HostId).ToList();
            return (from app in All<App>()
                    from exe in app.AppExes
                    from link in exe.Licenses
                    let license = link.License ?? Find<License>(link.LicenseId)
                    where license != null
                    from key in license.LicenseKeys
                    where key.IsEnabled && key.AssignedHostId.HasValue && hostIds.Contains(key.AssignedHostId.Value)
                    select (ILicenseReservation)new LicenseReservation
                    {
                        Id = key.Id,
                        HostId = key.AssignedHostId.Value,
                        Application = app.Title,
                        Executable = exe.Caption,
                        Licenses = { [license.Id] = new LicenseReservationKey { ID = key.Id, LicenseProfileName = license.Name, Key = KeyOf(key) } },
                    }).ToList();
        }

        /// <summary>
        /// Tells the Managers of the keys that a session opened or closed has reserved or released since the keys held before.
        /// </summary>
        private void LicenseReservationsChanged(List<ILicenseReservation> before)
        {
            var after = LicenseReservations();
            var events = after.Where(x => before.All(y => y.Id != x.Id)).Select(x => new LicenseReservationEventArgs { Reservation = x })
                .Concat(before.Where(x => after.All(y => y.Id != x.Id)).Select(x => new LicenseReservationEventArgs { Reservation = x, Released = true }))
                .ToArray<EventArgs>();
            if (events.Length > 0)
            {
                server.Push(events);
            }
        }

        /// <summary>
        /// The key of the license manager plugin that the Manager stored serialized in the license key.
        /// </summary>
        private static IApplicationLicenseKey KeyOf(LicenseKey key)
        {
            using (var stream = new MemoryStream(key.Value ?? new byte[0]))
            {
                return stream.Length == 0 ? null : new BinaryFormatter().Deserialize(stream) as IApplicationLicenseKey;
            }
        }

        #endregion
    }
}
