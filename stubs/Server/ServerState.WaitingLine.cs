// Stand-in of the Welvinex server: the waiting lines' order by the user groups' priorities, the host groups a user group may
// not wait for, the hosts the first users of a line can take, and a user's leaving the lines on logging in.
using System.Collections.Generic;
using System.Linq;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Functions

        private bool IsDisallowed(UserMember user, int hostGroupId)
        {
            return Find<UserGroup>(user.UserGroupId)?.DissalowedHostGroups.Any(x => x.HostGroupId == hostGroupId && x.IsDisallowed) == true;
        }

        /// <summary>
        /// The user group's place in the lines: a lower number waits before a higher one.
        /// </summary>
        private int Priority(int userId)
        {
            return Find<UserGroup>(Get<UserMember>(userId).UserGroupId)?.WaitingLinePriority ?? 0;
        }

        /// <summary>
        /// Moves the new last entry of its line behind the last entry whose user group waits before or with its own.
        /// </summary>
        private List<HostGroupWaitingLineEntry> Prioritized(HostGroupWaitingLineEntry entry)
        {
            var line = WaitingLine(entry.HostGroupId);
            line.Remove(entry);
            var priority = Priority(entry.UserId);
            line.Insert(line.FindLastIndex(x => Priority(x.UserId) <= priority) + 1, entry);
            return line;
        }

        /// <summary>
        /// The free host of the entry's host group that the entry can take now: the first free host for the first entry, and
        /// so on; null when the entry has to wait.
        /// </summary>
        private int? EstimatedHost(HostGroupWaitingLineEntry entry)
        {
            return All<Host>()
                .Where(host => host.HostGroupId == entry.HostGroupId && !host.State.HasFlag(HostState.OutOfOrder) && !sessions.Any(x => x.HostId == host.Id && !x.End.HasValue))
                .OrderBy(host => host.Number)
                .Skip(entry.Position - 1)
                .FirstOrDefault()?.Id;
        }

        /// <summary>
        /// Takes the user who logged in out of the waiting lines.
        /// </summary>
        private void LeaveWaitingLines(int userId)
        {
            var left = All<HostGroupWaitingLineEntry>().Where(x => x.UserId == userId).ToList();
            if (left.Count == 0)
            {
                return;
            }

            left.ForEach(x => Items(typeof(HostGroupWaitingLineEntry)).Remove(x.Id));
            foreach (var groupId in left.Select(x => x.HostGroupId).Distinct())
            {
                Renumber(WaitingLine(groupId));
            }

            WaitingLineChanged(left.Select(x => x.HostGroupId));
        }

        #endregion
    }
}
