using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Manager.Modules;
using SharedLib.Dispatcher;
using Welvinex.DAL;
using Welvinex.DAL.Entities;

namespace Manager.Services
{
    /// <summary>
    /// Gives the icons of the server by id; loads them on first use and again after they change.
    /// </summary>
    [Export]
    public class IconLocator : ModuleBase
    {
        private Dictionary<int, Icon> icons;

        public bool TryGet(int iconId, out Icon icon)
        {
            icon = null;
            lock (DEFAULT_OP_LOCK)
            {
                if (icons == null && CanCallCurrentService)
                {
                    icons = Task.Run(() => CurrentService.IconGetAsync()).Result.ToDictionary(x => x.Id);
                }

                return icons != null && icons.TryGetValue(iconId, out icon);
            }
        }

        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
            if (e is EntityEventArgs<Icon>)
            {
                lock (DEFAULT_OP_LOCK)
                {
                    icons = null;
                }
            }
        }

        protected override void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);
            lock (DEFAULT_OP_LOCK)
            {
                icons = null;
            }
        }
    }
}
