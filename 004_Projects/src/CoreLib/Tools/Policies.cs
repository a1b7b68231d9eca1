using System.Collections.Generic;

namespace CoreLib.Tools
{
    /// <summary>
    /// The Windows policies a security profile can set, by category.
    /// </summary>
    public abstract class Policies
    {
        private Policies(string category, string description)
        {
            Category = category;
            Description = description;
        }

        public string Category { get; }

        public string Description { get; }

        /// <summary>
        /// Gets the policy of each policy type.
        /// </summary>
        public static Dictionary<SecurityPolicyType, Policies> GetPolicyDictionary()
        {
            return new Dictionary<SecurityPolicyType, Policies>
            {
                { SecurityPolicyType.DisableTaskManager, new TaskManager() },
                { SecurityPolicyType.DisableRegistryTools, new RegistryTools() },
                { SecurityPolicyType.DisableCommandPrompt, new CommandPrompt() },
                { SecurityPolicyType.DisableControlPanel, new ControlPanel() },
                { SecurityPolicyType.DisableRun, new Run() },
                { SecurityPolicyType.HideDesktopIcons, new DesktopIcons() },
            };
        }

        private sealed class TaskManager : Policies { public TaskManager() : base("System", "Disable the task manager") { } }

        private sealed class RegistryTools : Policies { public RegistryTools() : base("System", "Disable the registry editing tools") { } }

        private sealed class CommandPrompt : Policies { public CommandPrompt() : base("System", "Disable the command prompt") { } }

        private sealed class ControlPanel : Policies { public ControlPanel() : base("Explorer", "Disable the control panel") { } }

        private sealed class Run : Policies { public Run() : base("Explorer", "Remove Run from the start menu") { } }

        private sealed class DesktopIcons : Policies { public DesktopIcons() : base("Explorer", "Hide the desktop icons") { } }
    }
}
