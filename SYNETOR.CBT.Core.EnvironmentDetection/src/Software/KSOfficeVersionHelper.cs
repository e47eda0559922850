/*
 * Reads the suite's COM registrations under HKEY_CLASSES_ROOT to find the installed version and
 * its executable, and rewrites the per-user recent-file list to name the documents under a folder.
 * GetProgID maps an app type to a ProgID, and GetOfficeDefaultVersion reads that ProgID's CurVer
 * value and maps its last dotted part through StringToVersion. The path lookups follow ProgID,
 * CLSID and LocalServer32 keys in turn and leave the path empty when a value is missing. Only
 * Word, Excel and PowerPoint have ProgIDs, so version lookups for Outlook and Access return
 * Unknown.
 */
using System;
using Microsoft.Win32;
using SYNETOR.Infrastructure.OS;
using System.IO;

namespace SYNETOR.CBT.Core.EnvironmentDetection.Software
{
    public class KSOfficeVersionHelper
    {
        #region WPS 扩展

        /// <summary>
        /// Unknown is the result for every unmatched registry value; WPS2013 pairs with the suffix
        /// "9" in StringToVersion and VersionToString.
        /// </summary>
        public enum KSOfficeVersion
        {
            Unknown = 0,
            WPS2013 = 1

        }
        
        /// <summary>
        /// Outlook and Access have no ProgID here; TypeToString and FileExtension fall back to the
        /// enum name for them.
        /// </summary>
        public enum OfficeAppType
        {
            Word,
            Excel,
            Outlook,
            Access,
            PowerPoint,
        }

        /// <summary>
        /// OfficeアプリケーションのProgIDを得る
        /// </summary>
        /// <param name="appType"></param>
        /// <returns></returns>
        private static string GetProgID(OfficeAppType appType)
        {
            // Stays empty for Outlook and Access, which GetOfficeDefaultVersion turns into
            // Unknown.
            string progVer = string.Empty;

            switch (appType)
            {
                case OfficeAppType.Word:
                    progVer = "KWPS.Application";
                    break;
                case OfficeAppType.Excel:
                    progVer = "KET.Application";
                    break;
                case OfficeAppType.PowerPoint:
                    progVer = "KWPP.Application";
                    break;
            }

            return progVer;
        }

        
        /// <summary>
        /// WPSアプリケーションのバージョンをObjectTypeへ変換
        /// </summary>
        /// <param name="strVersion"></param>
        /// <returns></returns>
        private static KSOfficeVersion StringToVersion(string strVersion)
        {
            KSOfficeVersion appVersion = KSOfficeVersion.Unknown;
            // Exact match only: "9" gives WPS2013, and any other text, null or " 9" included,
            // gives Unknown.
            if (strVersion == "9")
            {
                appVersion = KSOfficeVersion.WPS2013;
            }
            return appVersion;
        }

        /// <summary>
        /// KSOfficeVersionをstringへ変換
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        private static string VersionToString(KSOfficeVersion appVersion)
        {
            string strVersion = "";

            if (appVersion == KSOfficeVersion.WPS2013)
            {
                strVersion = "9";
            }

            return strVersion;
        }

        /// <summary>
        /// OfficeAppTypeをstringへ変換
        /// </summary>
        /// <param name="appType"></param>
        /// <returns></returns>
        private static string TypeToString(OfficeAppType appType)
        {
            // The result is a registry key segment in ResetRecentFiles, e.g. Excel gives
            // ...\et\RecentFiles.
            switch (appType)
            {
                case OfficeAppType.Word:
                    return "wps";
                case OfficeAppType.Excel:
                    return "et";
                case OfficeAppType.PowerPoint:
                    return "wpp";
                default:
                    return appType.ToString();
            }

        }

        /// <summary>
        /// OfficeAppTypeをstringへ変換
        /// </summary>
        /// <param name="appType"></param>
        /// <returns></returns>
        private static string FileExtension(OfficeAppType appType)
        {
            // Appended to "*" as the search pattern in ResetRecentFiles, e.g. Word searches
            // "*.wps".
            switch (appType)
            {
                case OfficeAppType.Word:
                    return ".wps";
                case OfficeAppType.Excel:
                    return ".et";
                case OfficeAppType.PowerPoint:
                    return ".dps";
                default:
                    return appType.ToString();
            }
        }


        /// <summary>
        /// 指定のOfficeのバージョンを得る
        /// </summary>
        /// <param name="appType"></param>
        /// <returns></returns>
        public static KSOfficeVersion GetOfficeDefaultVersion(OfficeAppType appType)
        {
            string progVer = GetProgID(appType);
            if (string.IsNullOrEmpty(progVer))
            {
                return KSOfficeVersion.Unknown;
            }

            KSOfficeVersion ret = KSOfficeVersion.Unknown;

            // The CurVer default value is a versioned ProgID whose text after the last dot is the
            // version, e.g. "KET.Application.9" gives "9" and so WPS2013.
            RegistryKey key = WinRegistry.OpenSubKey(Registry.ClassesRoot, progVer + "\\CurVer", false);

            // A null key gives Unknown without reading a value.
            if (key == null)
            {
                return KSOfficeVersion.Unknown;
            }

            string appVer = key.GetValue("") as string;

            if (!string.IsNullOrEmpty(appVer))
            {
                appVer = appVer.Trim();
                // With no dot, idx is -1 and the version stays Unknown.
                int idx = appVer.LastIndexOf('.');
                if (idx >= 0 && idx < appVer.Length)
                {
                    ret = StringToVersion(appVer.Substring(idx + 1));
                }

            }

            return ret;
        }

        /// <summary>
        /// 指定のOfficeのバージョンを得る
        /// </summary>
        /// <param name="appType"></param>
        /// <param name="appPath"></param>
        /// <returns></returns>
        public static KSOfficeVersion GetOfficeDefaultVersion(OfficeAppType appType, out string appPath)
        {
            appPath = string.Empty;

            // The version is found first, so an unregistered or unmatched install returns Unknown
            // with an empty path and skips the CLSID lookup.
            KSOfficeVersion ret = GetOfficeDefaultVersion(appType);
            if (ret == KSOfficeVersion.Unknown)
            {
                return KSOfficeVersion.Unknown;
            }

            string clsidPath = "CLSID\\{0}\\LocalServer32";
            string appVer = GetProgID(appType);

            // The unversioned ProgID's CLSID default value names the class, and that class's
            // LocalServer32 default value is the command line of the executable.
            RegistryKey key = WinRegistry.OpenSubKey(Registry.ClassesRoot, appVer + "\\CLSID", false);

            if (key == null)
            {
                return KSOfficeVersion.Unknown;
            }

            string clsid = key.GetValue("") as string;

            // A missing CLSID value, LocalServer32 key or LocalServer32 value keeps the version
            // found above with appPath empty, whereas a missing CLSID key at the step before
            // returns Unknown.
            if (!string.IsNullOrEmpty(clsid))
            {
                clsid = clsid.Trim();
                key = WinRegistry.OpenSubKey(Registry.ClassesRoot, string.Format(clsidPath, clsid), false);
                if (key != null)
                {
                    string path = key.GetValue("") as string;
                    if (!string.IsNullOrEmpty(path))
                    {
                        path = path.Trim();
                        // Switches such as "/automation" follow the path; splitting on '/' keeps
                        // only the part before them. Quotes are trimmed, as in GetOffice.
                        string[] pathes = path.Split('/');
                        pathes[0] = pathes[0].Trim().Trim(new char[] { '\"' });

                        // FullName makes a relative path absolute against the current directory;
                        // the constructor throws on an empty or invalid path, e.g. a value of only
                        // "/automation" leaves pathes[0] empty.
                        FileInfo p = new FileInfo(pathes[0]);
                        if (p != null)
                        {
                            appPath = p.FullName;
                        }
                        else
                        {
                            appPath = pathes[0];
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Resolves the executable of a caller-chosen version through its versioned ProgID, e.g.
        /// Excel with WPS2013 reads "KET.Application.9\CLSID", then follows that CLSID to
        /// LocalServer32; any missing key or value leaves appPath empty and returns quietly.
        /// </summary>
        public static void GetOffice(OfficeAppType appType, KSOfficeVersion appVersion, out string appPath)
        {
            appPath = string.Empty;

            if (appVersion == KSOfficeVersion.Unknown)
            {
                return;
            }

            string clsidPath = "CLSID\\{0}\\LocalServer32";
            string clsidSubPath = GetProgID(appType) + "." + VersionToString(appVersion) + "\\CLSID";

            RegistryKey clsidKey = WinRegistry.OpenSubKey(Registry.ClassesRoot, clsidSubPath, false);

            if (clsidKey == null)
            {
                return;
            }

            string clsid = clsidKey.GetValue("") as string;

            if (!string.IsNullOrEmpty(clsid))
            {
                clsid = clsid.Trim();
                clsidSubPath = string.Format(clsidPath, clsid);

                clsidKey = WinRegistry.OpenSubKey(Registry.ClassesRoot, clsidSubPath, false);

                if (clsidKey == null)
                {
                    return;
                }

                string excutablePath = clsidKey.GetValue("") as string;

                if (!string.IsNullOrEmpty(excutablePath))
                {
                    excutablePath = excutablePath.Trim();
                    // Same extraction as the two-argument GetOfficeDefaultVersion: the text before
                    // the first '/', with spaces and then quotes trimmed, e.g. a quoted path
                    // followed by " /automation" gives the bare path.
                    string _excutablePath = excutablePath.Split('/')[0].Trim().Trim( new char[] {'\"'} );  // remove '"'.

                    FileInfo p = new FileInfo(_excutablePath);
                    if (p != null)
                    {
                        appPath = p.FullName;
                    }
                    else
                    {
                        appPath = _excutablePath;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Replaces the per-user recent-file list of one app type with every matching document
        /// under docPath: the RecentFiles key is deleted first, then a count, a maximum of 100 and
        /// one numbered subkey per file are written.
        /// </summary>
        public static void ResetRecentFiles(string docPath, OfficeAppType type)
        {
            string typeString = TypeToString(type);

            WinRegistry.DeleteRegistryKey(string.Format("HKEY_CURRENT_USER\\Software\\Kingsoft\\Office\\6.0\\{0}\\RecentFiles", typeString), true);

            // AllDirectories includes subfolders; Directory.GetFiles throws if docPath is missing,
            // after the old list is already deleted. A three-letter extension such as "*.wps" also
            // matches longer extensions that start with it.
            string[] files = Directory.GetFiles(docPath, string.Format("*{0}", FileExtension(type)), SearchOption.AllDirectories);

            // With no matching files nothing is written, so the list stays deleted.
            if (files.Length > 0)
            {
                // "count" equals the number of files, and with 3 files the keys are files\1 to
                // files\3.
                WinRegistry.SetStringValue(string.Format("HKEY_CURRENT_USER\\Software\\Kingsoft\\Office\\6.0\\{0}\\RecentFiles", typeString), "count", string.Format("{0}", files.Length), true);
                WinRegistry.SetStringValue(string.Format("HKEY_CURRENT_USER\\Software\\Kingsoft\\Office\\6.0\\{0}\\RecentFiles", typeString), "maximum", "100", true);
                int idx = 0;
                Array.ForEach<string>(files, (x) =>
                {
                    string itemPath = string.Format("HKEY_CURRENT_USER\\Software\\Kingsoft\\Office\\6.0\\{0}\\RecentFiles\\files\\", typeString);
                    // The pre-increment runs before concatenation, so the first key is 1.
                    string itemPathIdx = itemPath + ++idx;
                    WinRegistry.SetStringValue(itemPathIdx, "path", x, true);
                    WinRegistry.SetStringValue(itemPathIdx, "readonly", "0", true);

                    // Only Word items get the position and time values; Datetime is local time in
                    // the sortable "s" form, taken per file.
                    if (type == OfficeAppType.Word)
                    {
                        WinRegistry.SetStringValue(itemPathIdx, "EditPosition", string.Empty, true);
                        WinRegistry.SetStringValue(itemPathIdx, "Position", "0", true);
                        WinRegistry.SetStringValue(itemPathIdx, "Datetime", DateTime.Now.ToString("s"), true);
                    }

                });
            }
        }

        #endregion
    }
}
