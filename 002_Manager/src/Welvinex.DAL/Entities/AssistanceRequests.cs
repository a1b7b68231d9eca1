using System;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A request for assistance a user sent from a host.
    /// </summary>
    [Serializable]
    public class AssistanceRequest : EntityBase
    {
        public int AssistanceRequestTypeId { get; set; }
        public int HostId { get; set; }
        public int? UserId { get; set; }
        public string Note { get; set; }
        public DateTime CreatedTime { get; set; }
        public AssistanceRequestStatus Status { get; set; }
    }

    /// <summary>
    /// A kind of assistance users can request.
    /// </summary>
    [Serializable]
    public class AssistanceRequestType : EntityBase
    {
        public string Title { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// State of an assistance request.
    /// </summary>
    public enum AssistanceRequestStatus
    {
        Open,
        Completed,
        Cancelled,
        Rejected,
    }
}
