/*
 * Per-user settings read and written through the ApplicationSettingsBase indexer, each keyed by
 * its property name. A value never set comes from its DefaultSettingValue string, converted to the
 * property type. One shared instance is wrapped by Synchronized so several threads can use it.
 */
using System.Configuration;

namespace FolderExplorer.Properties
{
    /// <summary>
    /// ユーザー設定（前回のフォルダー、検索条件、区切り位置）。user.config に保存される
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Every caller shares this instance, and changed values reach the user's settings file
        /// only when Save is called on it.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string OpenFilePath
        {
            // The key is nameof the property, so renaming the property reads a different key and a
            // value saved under the old name is no longer found.
            get => (string)this[nameof(OpenFilePath)];
            set => this[nameof(OpenFilePath)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ParseFolderPath
        {
            get => (string)this[nameof(ParseFolderPath)];
            set => this[nameof(ParseFolderPath)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SearchFile
        {
            get => (bool)this[nameof(SearchFile)];
            set => this[nameof(SearchFile)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SearchFolder
        {
            get => (bool)this[nameof(SearchFolder)];
            set => this[nameof(SearchFolder)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SearchRegex
        {
            get => (bool)this[nameof(SearchRegex)];
            set => this[nameof(SearchRegex)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("450")]
        public double SeperatorPos
        {
            get => (double)this[nameof(SeperatorPos)];
            set => this[nameof(SeperatorPos)] = value;
        }
    }
}
