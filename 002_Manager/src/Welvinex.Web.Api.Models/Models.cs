using System;
using System.Collections.Generic;

namespace Welvinex.Web.Api.Models
{
    /// <summary>
    /// A device created through the web API.
    /// </summary>
    [Serializable]
    public class DeviceModelCreate
    {
        public string Name { get; set; }
        public DeviceModelHdmi HdmiDevice { get; set; }
    }

    /// <summary>
    /// A device updated through the web API.
    /// </summary>
    [Serializable]
    public class DeviceModelUpdate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DeviceModelHdmi HdmiDevice { get; set; }
    }

    /// <summary>
    /// The HDMI part of a device model.
    /// </summary>
    [Serializable]
    public class DeviceModelHdmi
    {
        public string UniqueId { get; set; }
    }

    /// <summary>
    /// A user agreement created through the web API.
    /// </summary>
    [Serializable]
    public class UserAgreementModelCreate
    {
        public string Name { get; set; }
        public string Agreement { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsRejectable { get; set; }
        public bool IgnoreState { get; set; }
    }

    /// <summary>
    /// A user agreement updated through the web API.
    /// </summary>
    [Serializable]
    public class UserAgreementModelUpdate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Agreement { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsRejectable { get; set; }
        public bool IgnoreState { get; set; }
    }

    /// <summary>
    /// An assistance request type as the web API gives it.
    /// </summary>
    [Serializable]
    public class AssistanceRequestTypeModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// An assistance request type created through the web API.
    /// </summary>
    [Serializable]
    public class AssistanceRequestTypeModelCreate
    {
        public string Title { get; set; }
        public int DisplayOrder { get; set; }
    }

    /// <summary>
    /// An assistance request type updated through the web API.
    /// </summary>
    [Serializable]
    public class AssistanceRequestTypeModelUpdate
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// An assistance request as the web API gives it.
    /// </summary>
    [Serializable]
    public class AssistanceRequestModel
    {
        public int Id { get; set; }
        public int AssistanceRequestTypeId { get; set; }
        public int HostId { get; set; }
        public int? UserId { get; set; }
        public string Note { get; set; }
        public DateTime CreatedTime { get; set; }
        public Welvinex.DAL.Entities.AssistanceRequestStatus Status { get; set; }
    }

    /// <summary>
    /// Metadata of a payment provider plugin.
    /// </summary>
    [Serializable]
    public class PaymentProviderMetadataModel
    {
        public Guid Guid { get; set; }
        public string OptionsType { get; set; }
    }

    /// <summary>
    /// A device as the web API gives it.
    /// </summary>
    [Serializable]
    public class DeviceModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DeviceModelHdmi HdmiDevice { get; set; }
    }

    /// <summary>
    /// A user agreement as the web API gives it.
    /// </summary>
    [Serializable]
    public class UserAgreementModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Agreement { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsRejectable { get; set; }
        public bool IgnoreState { get; set; }
    }

    /// <summary>
    /// A page of the items a web API query found.
    /// </summary>
    [Serializable]
    public class PagedList<T>
    {
        public IEnumerable<T> Data { get; set; } = new List<T>();
    }
}
