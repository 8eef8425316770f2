/*
 * Reads and writes the keyboard layout overrides under the i8042prt Parameters key in HKLM.
 * SetKeyboard writes a KeyboardType's layer DLL, identifier, type and subtype. IsKeyboard compares
 * the stored type and subtype, while IsUsKeyboard and IsJpnKeyboard look only at the layer DLL
 * name. GetKeyboardTypes supplies the list of choices these methods take. Failures while reading
 * or writing values are swallowed, so a check then returns false and a failed write leaves the
 * later values unwritten.
 */
using Microsoft.Win32;
using Shared.Properties;
using System;
using System.Collections.Generic;

namespace Shared.Device
{
    /// <summary>
    /// キーボード種別の設定と判定
    /// </summary>
    public class Keyboard
    {
        /// <summary>
        /// キーボード種別の設定
        /// </summary>
        /// <param name="keyboard">キーボード種別</param>
        public static void SetKeyboard(KeyboardType keyboard)
        {
            // Opened with write access. The four values are written in order, so a throw stops the
            // remaining writes.
            var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\i8042prt\Parameters", true);
            try
            {
                // Strings are stored as REG_SZ and the int Type and SubType as REG_DWORD. The N/A
                // entry has a null Dll, which SetValue rejects, so choosing it writes nothing.
                key.SetValue(@"LayerDriver JPN", keyboard.Dll);
                key.SetValue(@"OverrideKeyboardIdentifier", keyboard.Identifier);
                key.SetValue(@"OverrideKeyboardType", keyboard.Type);
                key.SetValue(@"OverrideKeyboardSubtype", keyboard.SubType);
            }
            catch
            {
            }
            key.Close();
        }

        /// <summary>
        /// キーボード種別に合っているかの判定
        /// </summary>
        /// <param name="keyboard">キーボード種別</param>
        /// <returns>キーボード種別に合っていればtrue</returns>
        public static bool IsKeyboard(KeyboardType keyboard)
        {
            var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\i8042prt\Parameters");
            bool ret = false;
            try
            {
                // A missing value comes back null and a non-DWORD value fails the int cast; both
                // throw into the catch and give false.
                var type = key.GetValue(@"OverrideKeyboardType");
                var subType = key.GetValue(@"OverrideKeyboardSubType");

                // Both values must match. E.g. a stored 7 and 2 match only the 106-key entry.
                if ((int)type == keyboard.Type && (int)subType == keyboard.SubType)
                    ret = true;
            }
            catch
            {
            }
            key.Close();
            return ret;
        }

        public static bool IsUsKeyboard()
        {
            bool retVal = false;
            var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\i8042prt\Parameters");
            try
            {
                var value = key.GetValue(@"LayerDriver JPN") as string;
                // Only the layer DLL is compared, so a match here says nothing about the stored
                // type values.
                if (value == "kbd101.dll")
                    retVal = true;
            }
            catch
            {
            }
            key.Close();
            return retVal;
        }

        public static bool IsJpnKeyboard()
        {
            bool retVal = false;
            var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\i8042prt\Parameters", false);
            try
            {
                var value = key.GetValue(@"LayerDriver JPN") as string;
                if (value == "kbd106.dll")
                    retVal = true;
            }
            catch
            {
            }
            key.Close();
            return retVal;
        }
    }

    public class KeyboardType
    {
        public string Name { get; set; }
        public string Dll { get; set; }
        public string Identifier { get; set; }
        public int Type { get; set; }
        public int SubType { get; set; }

        /// <summary>
        /// Builds a new list on each call: an optional N/A entry with no DLL or identifier and type
        /// 0/0, then three Japanese layouts that share type 7 and differ by subtype 0, 1 and 2.
        /// </summary>
        public static List<KeyboardType> GetKeyboardTypes(bool HasNA)
        {
            var result = new List<KeyboardType>();
            if (HasNA)
            {
                result.Add(new KeyboardType
                {
                    Name = Shared.Properties.Resources.KeyboardNA,
                    Type = 0,
                    SubType = 0,
                });
            }
            result.Add(new KeyboardType
            {
                Name = Shared.Properties.Resources.KeyboardJapanese101,
                Dll = @"kbd101.dll",
                Identifier = @"PCAT_101KEY",
                Type = 7,
                SubType = 0,
            });
            result.Add(new KeyboardType
            {
                Name = Shared.Properties.Resources.KeyboardJapaneseAX,
                Dll = @"kbdax2.dll",
                Identifier = @"AX_105KEY",
                Type = 7,
                SubType = 1,
            });
            result.Add(new KeyboardType
            {
                Name = Shared.Properties.Resources.KeyboardJapanese106,
                Dll = @"kbd106.dll",
                Identifier = @"PCAT_106KEY",
                Type = 7,
                SubType = 2,
            });
            return result;
        }
    }
}
