/*
 * Each insert, remove, replace, move and clear goes through Run, which applies it on the
 * SynchronizationContext that all instances share through CollectionOwner. CollectionChanged
 * therefore reaches bound views on that thread. Each instance's lock applies its changes one at a
 * time.
 */
using System.Collections.ObjectModel;

namespace System.Collections.Generic
{
    /// <summary>
    /// 作業スレッドから変更できる ObservableCollection：変更は画面のスレッド（最初に
    /// SynchronizationContext のあるスレッドでコレクションを作ったスレッド）で行い、変更通知も
    /// そのスレッドに届く。作業スレッドで作られたコレクションも同じスレッドを使う
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object _lock = new object();

        public ThreadSafeObservableCollection()
        {
            // The first instance built where a context exists fixes it for all later instances.
            // Instances built earlier without one apply changes directly until then.
            CollectionOwner.Context ??= SynchronizationContext.Current;
        }

        private void Run(Action action)
        {
            var context = CollectionOwner.Context;
            if (context == null || SynchronizationContext.Current == context)
            {
                lock (_lock) { action(); }
            }
            else
            {
                // Send waits, so the calling thread blocks until the owning thread has applied the
                // change.
                context.Send(_ => { lock (_lock) { action(); } }, null);
            }
        }

        protected override void InsertItem(int index, T item) => Run(() => base.InsertItem(index, item));
        protected override void RemoveItem(int index) => Run(() => base.RemoveItem(index));
        protected override void SetItem(int index, T item) => Run(() => base.SetItem(index, item));
        protected override void MoveItem(int oldIndex, int newIndex) => Run(() => base.MoveItem(oldIndex, newIndex));
        protected override void ClearItems() => Run(() => base.ClearItems());
    }

    internal static class CollectionOwner
    {
        internal static SynchronizationContext Context;
    }
}
