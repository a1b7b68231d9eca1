using System;
using System.Collections.Generic;
using Welvinex.DAL.Entities;

namespace ServerService
{
    /// <summary>
    /// A host event: a host created, destroyed, connected, disconnected or changed.
    /// <see cref="ParametersArray"/> holds the event's data: the <see cref="Host"/> first, then its properties.
    /// </summary>
    [Serializable]
    public class HostIdEventArgs : EventArgs
    {
        public int HostId { get; set; }
        public HostEventType Type { get; set; }
        public object[] ParametersArray { get; set; }
    }

    /// <summary>
    /// Host properties that changed, with their new values.
    /// </summary>
    [Serializable]
    public class HostPropertiesChangedEventArgs : EventArgs
    {
        public int HostId { get; set; }
        public IDictionary<HostPropertyType, object> Properties { get; set; }
    }

    /// <summary>
    /// Kind of host event.
    /// </summary>
    public enum HostEventType
    {
        CreateHost,
        DestroyHost,
        Connect,
        Disconnect,
        PropertiesChanged,
        HostStateParametersChanged,
        ChangedLayout,
        Deleted,
        UnDeleted,
    }
}
