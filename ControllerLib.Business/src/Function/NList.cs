/*
 * Collection that raises OnInsert after each Add or Insert, carrying the new item in
 * NListEventArgs, and raises OnDeleteALL after Clear; removing or replacing an item raises
 * nothing.
 */
using System;
using System.Collections.ObjectModel;

namespace ControllerLib.Business.Function
{
    public class NListEventArgs<T> : EventArgs
    {
        public T Item { get; }

        public NListEventArgs(T item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// 带通知的列表：加入一项时 OnInsert，清空后 OnDeleteALL
    /// </summary>
    public class NList<T> : Collection<T>
    {
        public event EventHandler<NListEventArgs<T>> OnInsert;
        public event EventHandler OnDeleteALL;

        protected override void InsertItem(int index, T item)
        {
            // The base insert runs first, so handlers already find the item in the list at its
            // index.
            base.InsertItem(index, item);
            OnInsert?.Invoke(this, new NListEventArgs<T>(item));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnDeleteALL?.Invoke(this, EventArgs.Empty);
        }
    }
}
