using SharedLib.Dispatcher;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyClone.Security
{
    public class cyAccessList
    {
        readonly object OP_LOCK = new object();

        HashSet<IMessageDispatcher> dispatchers;
        FileAccess fileAccess;
        bool allowAny;

        #region Properties
        public FileAccess Access
        {
            get { return fileAccess; }
            set { fileAccess = value; }
        }
        HashSet<IMessageDispatcher> Dispatchers
        {
            get
            {
                if (dispatchers == null)
                {
                    dispatchers = new HashSet<IMessageDispatcher>();
                }
                return dispatchers;
            }
        }
        public bool AllowAny
        {
            get { return allowAny; }
            set { allowAny = value; }
        }
        public int ValidDispatchersCount
        {
            get
            {
                lock (OP_LOCK)
                {
                    return Dispatchers.Where((d) =>
                    {
                        return d.IsValid;
                    }).Count();
                }
            }
        }
        public bool HasValidDispatchers
        {
            get
            {
                lock (OP_LOCK)
                {
                    return Dispatchers.Where(dispatcher => dispatcher.IsValid).Any();
                }
            }
        }
        #endregion

        #region Methods
        public void Add(IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowDispatcherNull();
            lock (OP_LOCK)
            {
                Dispatchers.Add(dispatcher);
            }
        }
        public bool Remove(IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowDispatcherNull();
            lock (OP_LOCK)
            {
                return Dispatchers.Remove(dispatcher);
            }
        }
        public bool Contains(IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowDispatcherNull();
            lock (OP_LOCK)
            {
                return Dispatchers.Contains(dispatcher);
            }
        }
        #endregion
    }
}
