using System;

namespace SharedLib
{
    /// <summary>
    /// Base class of objects that raise property change notifications by name.
    /// </summary>
    [Serializable]
    public abstract class PropertyChangedNotificator : PropertyChangedBase
    {
    }
}
