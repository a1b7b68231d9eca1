using System;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A task hosts can run.
    /// </summary>
    [Serializable]
    public abstract class TaskBase : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    /// <summary>
    /// A task that starts a process.
    /// </summary>
    [Serializable]
    public class TaskProcess : TaskBase
    {
        public string FileName { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public TaskProcessOptionType ProcessOptions { get; set; }
    }

    /// <summary>
    /// A task that runs a script.
    /// </summary>
    [Serializable]
    public class TaskScript : TaskBase
    {
        public ScriptTypes ScriptType { get; set; }
        public string Data { get; set; }
        public TaskProcessOptionType ProcessOptions { get; set; }
    }

    /// <summary>
    /// A task that shows the user a notification.
    /// </summary>
    [Serializable]
    public class TaskNotification : TaskBase
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public TaskNotificationOptionType NotificationOptions { get; set; }
    }

    /// <summary>
    /// A task that links a directory to another.
    /// </summary>
    [Serializable]
    public class TaskJunction : TaskBase
    {
        public string SourceDirectory { get; set; }
        public string DestinationDirectory { get; set; }
        public TaskJunctionOptionType Options { get; set; }
    }

    /// <summary>
    /// A task the client runs on an event.
    /// </summary>
    [Serializable]
    public class ClientTask : EntityBase
    {
        public int TaskBaseId { get; set; }
        public int UseOrder { get; set; }
        public bool IsEnabled { get; set; }
        public SharedLib.ClientTaskActivationType Activation { get; set; }
    }

    /// <summary>
    /// Kind of task.
    /// </summary>
    public enum TaskType
    {
        Process,
        RunProcess = Process,
        Script,
        Notification,
        NotificationAction = Notification,
        NotifyUser = Notification,
        Junction,
        ReportSend,
    }

    /// <summary>
    /// Language of a script task.
    /// </summary>
    public enum ScriptTypes
    {
        Batch,
    }

    /// <summary>
    /// Options of a process task.
    /// </summary>
    [Flags]
    public enum TaskProcessOptionType
    {
        None = 0,
    }

    /// <summary>
    /// Options of a notification task.
    /// </summary>
    [Flags]
    public enum TaskNotificationOptionType
    {
        None = 0,
    }

    /// <summary>
    /// Options of a junction task.
    /// </summary>
    [Flags]
    public enum TaskJunctionOptionType
    {
        None = 0,
    }
}
