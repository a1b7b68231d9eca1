using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// List of objects over any list; changes of the list pass through.
    /// </summary>
    internal sealed class ObjectList : IList<object>, IList, INotifyCollectionChanged
    {
        private readonly IList list;

        public ObjectList(IList list)
        {
            this.list = list;
            if (list is INotifyCollectionChanged observable)
                observable.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public object this[int index] { get => list[index]; set => list[index] = value; }

        public int Count => list.Count;

        public bool IsReadOnly => list.IsReadOnly;

        public bool IsFixedSize => list.IsFixedSize;

        public object SyncRoot => list.SyncRoot;

        public bool IsSynchronized => list.IsSynchronized;

        public void Add(object item) => list.Add(item);

        int IList.Add(object value) => list.Add(value);

        public void Clear() => list.Clear();

        public bool Contains(object item) => list.Contains(item);

        public void CopyTo(object[] array, int arrayIndex) => list.CopyTo(array, arrayIndex);

        public void CopyTo(Array array, int index) => list.CopyTo(array, index);

        public IEnumerator<object> GetEnumerator() => list.Cast<object>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();

        public int IndexOf(object item) => list.IndexOf(item);

        public void Insert(int index, object item) => list.Insert(index, item);

        public bool Remove(object item)
        {
            int index = list.IndexOf(item);
            if (index < 0)
                return false;
            list.RemoveAt(index);
            return true;
        }

        void IList.Remove(object value) => list.Remove(value);

        public void RemoveAt(int index) => list.RemoveAt(index);
    }
}
