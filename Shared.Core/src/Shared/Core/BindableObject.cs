/*
 * Base for observable models: each change raised through RaisePropertyChanged marks the object
 * dirty and notifies listeners. The flag stays set until the owner clears it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Shared.Core
{
    /// <summary>
    /// 変更通知の基底クラス：プロパティが変わると通知し、IsDirty を立てる
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 変更があれば true（保存や確定の後、呼び出し側で false に戻す）
        /// </summary>
        public bool IsDirty { get; set; }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Set before the event is raised, so handlers already see the object as dirty, even
            // when no one is subscribed.
            IsDirty = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 初期値に戻す（派生クラスで実装）
        /// </summary>
        public virtual void Reset()
        {
        }
    }
}
