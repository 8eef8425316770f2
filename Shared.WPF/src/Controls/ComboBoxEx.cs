/*
 * Keeps a most-recently-used history for an editable combo box and stores it in the current user's
 * registry as JSON. Entered moves the typed text to the front with the current time. Normalize
 * then sorts newest first and trims the list to Max entries. Save writes the list under a registry
 * key, and Load reads it back and swaps it in through ItemsSource. The control binds the same list
 * it edits, so every change is followed by a rebind or a view refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows.Controls;

namespace Shared.WPF.Controls
{
    public interface IHistory
    {
        public object Tag { get; set; }
        public string DisplayName { get; set; }
        public DateTime LastUpdate { get; set; }
    }
    public class ComboBoxItem : IHistory
    {
        public string DisplayName { get; set; }
        public DateTime LastUpdate { get; set; }
        public object Tag { get; set; }
    }

    public class ComboBoxEx : ComboBox
    {
        /// <summary>
        /// Backing list that the base control binds to; Entered, Normalize, Save and Load all work
        /// on this same instance.
        /// </summary>
        List<ComboBoxItem> _items = new List<ComboBoxItem>();
        public ComboBoxEx()
        {
            this.IsEditable = true;
            ItemsSource = _items;
        }

        /// <summary>
        /// Hides the base property so callers see the typed list; writes always rebind the base
        /// control, even when the same list is passed.
        /// </summary>
        public new List<ComboBoxItem> ItemsSource
        {
            get
            {
                return _items;
            }
            set
            {
                // A different list is copied with ToList, so the caller's list is not edited
                // later; passing the current list skips the copy.
                if (_items != value)
                {
                    _items = value.ToList();
                }
                // Setting null first makes the base control drop and rebuild its view of the list.
                base.ItemsSource = null;
                base.ItemsSource = _items;
                base.DisplayMemberPath = "DisplayName";
            }
        }

        int _max = 10;
        /// <summary>
        /// Upper bound on the history length. A new value takes effect at once, because Normalize
        /// trims the list when Max changes.
        /// </summary>
        public int Max
        {
            get
            {
                return _max;
            }
            set
            {
                if (_max != value)
                {
                    _max = value;
                    Normalize();

                }
            }
        }

        /// <summary>
        /// Does nothing on empty text. A repeat entry is removed before the new one is inserted, so
        /// each text appears only once.
        /// </summary>
        public void Entered()
        {
            if (string.IsNullOrEmpty(Text) == false)
            {
                var item = new ComboBoxItem();
                var index = _items.FindIndex(p => p.DisplayName == this.Text);
                if (index != -1)
                {
                    _items.RemoveAt(index);
                }
                item.DisplayName = this.Text;
                item.LastUpdate = DateTime.Now;
                _items.Insert(0, item);
                ItemsSource = _items;
                // Example with Max 3 and the list D,B,A,C: entering "B" gives B,D,A,C, because B
                // now has the newest time; Normalize then cuts C.
                Normalize();
                SelectedIndex = 0;
            }
        }

        public void Normalize()
        {
            // The arguments are swapped, a then b, so the sort runs newest first, largest
            // LastUpdate at index 0.
            _items.Sort((b, a) => a.LastUpdate.CompareTo(b.LastUpdate));
            while (_items.Count > _max)
            {
                _items.RemoveAt(_items.Count - 1);
            }
            // The list raises no change notices, so the view is refreshed to drop removed entries.
            Items.Refresh();
        }

        /// <summary>
        /// The key path is relative to HKEY_CURRENT_USER and is created when missing. Any
        /// serialization or registry exception is swallowed, so a failed save leaves nothing behind
        /// and raises nothing.
        /// </summary>
        public void Save(string keyname, string valuename)
        {
            Microsoft.Win32.RegistryKey? key = null;
            try
            {
                var result = JsonSerializer.Serialize<List<ComboBoxItem>>(_items, (JsonSerializerOptions)null);
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyname, true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyname, true);
                }
                key?.SetValue(valuename, result);
            }
            catch
            {
            }
            finally
            {
                key?.Dispose();
            }
        }

        /// <summary>
        /// Any missing key, missing value, non-string value or bad JSON leaves the current list as
        /// it is, because exceptions are swallowed. A loaded list is not re-sorted or trimmed until
        /// Max changes or Entered runs.
        /// </summary>
        public void Load(string keyname, string valuename)
        {
            string? result = null;
            try
            {
                using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyname, false);
                if (key != null)
                {
                    result = key?.GetValue(valuename) as string;
                    if (result != null)
                    {
                        var items = JsonSerializer.Deserialize<List<ComboBoxItem>>(result);
                        if (items != null)
                        {
                            ItemsSource = items;
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
