using System.Collections.ObjectModel;

namespace System.Collections.Generic
{
    /// <summary>
    /// 作業スレッドから変更できる ObservableCollection：変更は作成したスレッドの
    /// SynchronizationContext 上で行い、変更通知もそのスレッド（画面のスレッド）に届く
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly object _lock = new object();

        private void Run(Action action)
        {
            if (_context == null || SynchronizationContext.Current == _context)
            {
                lock (_lock) { action(); }
            }
            else
            {
                _context.Send(_ => { lock (_lock) { action(); } }, null);
            }
        }

        protected override void InsertItem(int index, T item) => Run(() => base.InsertItem(index, item));
        protected override void RemoveItem(int index) => Run(() => base.RemoveItem(index));
        protected override void SetItem(int index, T item) => Run(() => base.SetItem(index, item));
        protected override void MoveItem(int oldIndex, int newIndex) => Run(() => base.MoveItem(oldIndex, newIndex));
        protected override void ClearItems() => Run(() => base.ClearItems());
    }
}
