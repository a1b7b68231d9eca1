using System;

namespace Welvinex.Web.Api.Models
{
    /// <summary>
    /// Paging of a filtered query.
    /// </summary>
    [Serializable]
    public class ModelFilterPagination
    {
        public int Limit { get; set; }
    }

    /// <summary>
    /// Filter of devices.
    /// </summary>
    [Serializable]
    public class DevicesFilter
    {
        public DeviceType? DeviceType { get; set; }
        public ModelFilterPagination Pagination { get; set; }
    }

    /// <summary>
    /// Filter of user agreements.
    /// </summary>
    [Serializable]
    public class UserAgreementsFilter
    {
        public ModelFilterPagination Pagination { get; set; }
    }

    /// <summary>
    /// Filter of assistance request types.
    /// </summary>
    [Serializable]
    public class AssistanceRequestTypeFilter
    {
        public bool? IsDeleted { get; set; }
        public ModelFilterPagination Pagination { get; set; }
    }

    /// <summary>
    /// Filter of assistance requests.
    /// </summary>
    [Serializable]
    public class AssistanceRequestFilter
    {
        public AssistanceRequestStatus? Status { get; set; }
        public ModelFilterPagination Pagination { get; set; }
    }

    /// <summary>
    /// Kind of device.
    /// </summary>
    public enum DeviceType
    {
        HdmiVideoDevice,
    }
}
