/*
 * Host group view model: each export request creates a new instance, and only code in this
 * assembly sets its id and name.
 */
using SharedLib;
using System.ComponentModel.Composition;

namespace Manager.Services
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostGroupDisplayViewModel : PropertyChangedBase
    {
        private string name;
        private int id;
        public int Id { get => id; internal set => SetProperty(ref id, value); }
        public string Name { get => name; internal set => SetProperty(ref name, value); }
    }
}
