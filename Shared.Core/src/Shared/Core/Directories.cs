/*
 * Builds the standard folder paths for a company and an application from Windows special folders,
 * and creates them on demand. Company name, application name and version come from a target
 * assembly and are cached in static fields. The target is the assembly passed to
 * SetTargetApplication, or the entry assembly when none is set. Every path property is recomputed
 * on each read, so SetTargetApplication must run before PrepareDirectories for the folders to
 * follow the chosen assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace Shared.Core
{
    public static class Directories
    {
        private static Assembly? _assembly;
        private static string? _applicationversion;
        private static string? _applicationname;
        private static string? _applicationfilename;
        private static string? _companyname;

        /// <summary>
        /// GetExecutingAssembly returns the assembly that holds this class, so this is the folder
        /// of this library's DLL and not necessarily the folder of the entry executable.
        /// </summary>
        public static string? ExecutionFolder => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);     //"C:\\Temp\\WindowsFormsApp1\\Deployment\\Debug\\Folder1"
        public static string CommonApplicationRootDirectory => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) ?? "";                      //"C:\\ProgramData"
        /// <summary>
        /// If CompanyName is null the concatenation gives just a trailing backslash, for example
        /// "C:\ProgramData\".
        /// </summary>
        public static string CommonCompanyDirectory => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + CompanyName;
        public static string LocalCompanyDirectory => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + CompanyName;
        public static string RoamingCompanyDirectory => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + CompanyName;
        /// <summary>
        /// With company "Co" and application "App" this gives "C:\ProgramData\Co\App"; the Local
        /// and Roaming variants differ only in the special folder used.
        /// </summary>
        public static string CommonApplicationDirectory => $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\{CompanyName}\\{ApplicationName}";
        public static string LocalApplicationDirectory => $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\{CompanyName}\\{ApplicationName}";
        public static string RoamingApplicationDirectory => $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\{CompanyName}\\{ApplicationName}";

        public static string? UserProfileDirectory => Environment.GetEnvironmentVariable("USERPROFILE");

        //子文件夹放在当前具体应用的文件夹中
        public static string LocalDataDirectory => LocalApplicationDirectory + "\\Data";
        public static string LocalConfigDirectory => LocalApplicationDirectory + "\\Config";
        public static string LocalLogDirectory => LocalApplicationDirectory + "\\Log";
        public static string LocalTempDirectory => LocalApplicationDirectory + "\\Temp";

        /// <summary>
        /// Creates company folders first and then application folders, then the four local
        /// subfolders; IO exceptions such as missing permission under ProgramData are not caught
        /// here and reach the caller.
        /// </summary>
        public static void PrepareDirectories()
        {
            if (CommonCompanyDirectory != null && !Directory.Exists(CommonCompanyDirectory)) { Directory.CreateDirectory(CommonCompanyDirectory); }
            if (LocalCompanyDirectory != null && !Directory.Exists(LocalCompanyDirectory)) { Directory.CreateDirectory(LocalCompanyDirectory); }
            if (RoamingCompanyDirectory != null && !Directory.Exists(RoamingCompanyDirectory)) { Directory.CreateDirectory(RoamingCompanyDirectory); }

            if (CommonApplicationDirectory != null && !Directory.Exists(CommonApplicationDirectory)) { Directory.CreateDirectory(CommonApplicationDirectory); }
            if (LocalApplicationDirectory != null && !Directory.Exists(LocalApplicationDirectory)) { Directory.CreateDirectory(LocalApplicationDirectory); }
            if (RoamingApplicationDirectory != null && !Directory.Exists(RoamingApplicationDirectory)) { Directory.CreateDirectory(RoamingApplicationDirectory); }

            // The Data, Config, Log and Temp subfolders are created only under the local
            // application directory.
            if (LocalDataDirectory != null && !Directory.Exists(LocalDataDirectory)) { Directory.CreateDirectory(LocalDataDirectory); }
            if (LocalConfigDirectory != null && !Directory.Exists(LocalConfigDirectory)) { Directory.CreateDirectory(LocalConfigDirectory); }
            if (LocalLogDirectory != null && !Directory.Exists(LocalLogDirectory)) { Directory.CreateDirectory(LocalLogDirectory); }
            if (LocalTempDirectory != null && !Directory.Exists(LocalTempDirectory)) { Directory.CreateDirectory(LocalTempDirectory); }

        }

        /// <summary>
        /// Clears the cached name, version and company so the next read derives them from the new
        /// assembly; passing null falls back to the entry assembly. The cached file name is kept,
        /// since it comes from the process and not from the assembly.
        /// </summary>
        public static void SetTargetApplication(Assembly? assembly)
        {
            _applicationname = null;
            _applicationversion = null;
            _companyname = null;
            _assembly = assembly;
        }

        public static string? ApplicationVersion
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_applicationversion))
                {
                    _applicationversion = (_assembly == null ? Assembly.GetEntryAssembly() : _assembly)?.FullName?.Split(',')[1].Split('=')[1];
                }
                return _applicationversion;
            }
        }

        public static string? ApplicationName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_applicationname))
                {
                    // The text before the first comma of FullName is the simple assembly name, for
                    // example "App".
                    _applicationname = (_assembly == null ? Assembly.GetEntryAssembly() : _assembly)?.FullName!.Split(',')[0];
                }
                return _applicationname;
            }
        }

        public static string? ApplicationFileName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_applicationfilename))
                {
                    // Read from the current process's main module, so this is the full path of the
                    // running executable, whatever target assembly is set.
                    _applicationfilename = Process.GetCurrentProcess()?.MainModule?.FileName;
                }
                return _applicationfilename;
            }
        }

        public static string? CompanyName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_companyname))
                {
                    // Reads the company field from the file version resource of the assembly file;
                    // if both the target and the entry assembly are null, reading Location throws
                    // a NullReferenceException.
                    _companyname = FileVersionInfo.GetVersionInfo((_assembly == null ? Assembly.GetEntryAssembly() : _assembly)!.Location).CompanyName;
                }
                return _companyname;
            }
        }

    }

}
