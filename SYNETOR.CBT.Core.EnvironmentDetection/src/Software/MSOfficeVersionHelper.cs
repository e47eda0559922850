/*
 * Finds the installed version and executable of the desktop suite whose ProgIDs are
 * Word.Application and the like, by the same registry walk as KSOfficeVersionHelper: a ProgID's
 * CurVer value yields a major version number that StringToVersion maps to MSOfficeVersion, and
 * ProgID, CLSID and LocalServer32 keys lead to the executable. ResetMRU clears a version's
 * per-user File MRU and Place MRU keys for one app and refills them with docPath and the documents
 * under it. VersionToString turns the enum back into the number, which ResetMRU and GetOffice
 * place in registry paths.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using SYNETOR.Infrastructure.OS;
using System.IO;
using log4net;
namespace SYNETOR.CBT.Core.EnvironmentDetection.Software
{
    public class MSOfficeVersionHelper
    {
        protected static ILog log = LogManager.GetLogger(typeof(MSOfficeVersionHelper));

        /// <summary>
        /// Member values are codes of this enum, not version numbers; e.g. Office2003 is 3 here but
        /// "11" in the registry, as StringToVersion and VersionToString map them.
        /// </summary>
        public enum MSOfficeVersion
        {
            Unknown = 0,
            Office2010 = 1,
            Office2007 = 2,
            Office2003 = 3,
            //
	        // OfficeXP Version 10
            //
            OfficeXP = 4,

            //
            // Office 2000 Version 9
            //
            Office2000 = 5,
            //
            // Office 97 Version 8
            //
            Office97 = 6,
            //
            // Office 95 Version 7
            //
            Office95 = 7
        }

        /// <summary>
        /// Every member has a ProgID here, and ResetMRU uses the member name itself as a registry
        /// key segment, e.g. "Excel".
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
            string progVer = string.Empty;

            // All five members are mapped, so progVer stays empty only for a value outside the
            // enum, such as a cast integer.
            switch (appType)
            {
                case OfficeAppType.Word:
                    progVer = "Word.Application";  // Word.Application.11
                    break;
                case OfficeAppType.Excel:
                    progVer = "Excel.Application";  // Excel.Application.11
                    break;
                case OfficeAppType.Outlook:
                    progVer = "Outlook.Application";  // Outlook.Application.11
                    break;
                case OfficeAppType.Access:
                    progVer = "Access.Application";  // Access.Application.11
                    break;
                case OfficeAppType.PowerPoint:
                    progVer = "Powerpoint.Application";  // Powerpoint.Application.11
                    break;
            }

            return progVer;
        }

        /// <summary>
        /// officeのバージョンをObjectTypeへ変換
        /// </summary>
        /// <param name="strVersion"></param>
        /// <returns></returns>
        private static MSOfficeVersion StringToVersion(string strVersion)
        {
            MSOfficeVersion appVersion = MSOfficeVersion.Unknown;

            // Only "7" to "12" and "14" match; any other text, null included, gives Unknown, e.g.
            // "13" or "15".
            switch (strVersion)
            {
                case "7":
                    appVersion = MSOfficeVersion.Office95;
                    break;
                case "8":
                    appVersion = MSOfficeVersion.Office97;
                    break;
                case "9":
                    appVersion = MSOfficeVersion.Office2000;
                    break;
                case "10":
                    appVersion = MSOfficeVersion.OfficeXP;
                    break;
                case "11":
                    appVersion = MSOfficeVersion.Office2003;
                    break;
                case "12":
                    appVersion = MSOfficeVersion.Office2007;
                    break;
                case "14":
                    appVersion = MSOfficeVersion.Office2010;
                    break;
            }

            return appVersion;
        }

        /// <summary>
        /// MSOfficeVersionをstringへ変換
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        private static string VersionToString(MSOfficeVersion appVersion)
        {
            string strVersion = "";

            // Inverse of StringToVersion; Unknown gives an empty string, so ResetMRU called with
            // Unknown builds an "Office\.0" key.
            switch (appVersion)
            {
                case MSOfficeVersion.Office2010:
                    strVersion = "14";
                    break;
                case MSOfficeVersion.Office2007:
                    strVersion = "12";
                    break;
                case MSOfficeVersion.Office2003:
                    strVersion = "11";
                    break;
                case MSOfficeVersion.OfficeXP:
                    strVersion = "10";
                    break;
                case MSOfficeVersion.Office2000:
                    strVersion = "9";
                    break;
                case MSOfficeVersion.Office97:
                    strVersion = "8";
                    break;
                case MSOfficeVersion.Office95:
                    strVersion = "7";
                    break;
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
            string strType = string.Empty;
            if (appType == OfficeAppType.Word)
            {
                // Unused in this class; Word is given its executable name while the other
                // types keep their enum name.
                strType = "WINWORD";
            }
            else
            {
                strType = appType.ToString();
            }

            return strType;
        }


        /// <summary>
        /// 指定のOfficeのバージョンを得る
        /// </summary>
        /// <param name="appType"></param>
        /// <returns></returns>
        public static MSOfficeVersion GetOfficeDefaultVersion(OfficeAppType appType)
        {
            string progVer = GetProgID(appType);
            if (string.IsNullOrEmpty(progVer))
            {
                return MSOfficeVersion.Unknown;
            }

            MSOfficeVersion ret = MSOfficeVersion.Unknown;

            // e.g. a CurVer value of "Excel.Application.14" gives "14" after the last dot and so
            // Office2010; a null key gives Unknown.
            RegistryKey key = WinRegistry.OpenSubKey(Registry.ClassesRoot, progVer + "\\CurVer", false);

            if (key == null)
            {
                return MSOfficeVersion.Unknown;
            }

            string appVer = key.GetValue("") as string;

            if (!string.IsNullOrEmpty(appVer))
            {
                appVer = appVer.Trim();
                // LastIndexOf keeps multi-digit versions whole, e.g. "Word.Application.12" gives
                // "12"; with no dot idx is -1 and Unknown stays.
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
        public static MSOfficeVersion GetOfficeDefaultVersion(OfficeAppType appType, out string appPath)
        {
            appPath = string.Empty;

            // Returns Unknown with an empty path before any CLSID lookup when no known version is
            // registered.
            MSOfficeVersion ret = GetOfficeDefaultVersion(appType);

            if (ret == MSOfficeVersion.Unknown)
            {
                return MSOfficeVersion.Unknown;
            }

            string clsidPath = "CLSID\\{0}\\LocalServer32";
            string appVer = GetProgID(appType);

            // The unversioned ProgID is used, so the path belongs to the registered default
            // version rather than to any version chosen in GetOffice.
            RegistryKey key = WinRegistry.OpenSubKey(Registry.ClassesRoot, appVer + "\\CLSID", false);

            if (key == null)
            {
                return MSOfficeVersion.Unknown;
            }

            string clsid = key.GetValue("") as string;

            // A missing CLSID value, LocalServer32 key or LocalServer32 value keeps the found
            // version with appPath empty, while the missing CLSID key above returns Unknown.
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
                        // Only the text before the first '/' is kept, without surrounding quotes.
                        string[] pathes = path.Split('/');
                        pathes[0] = pathes[0].Trim().Trim(new char[] { '\"' });

                        // FullName resolves a relative path against the current directory; the
                        // constructor throws on an empty or invalid path, as when the value starts
                        // with '/'.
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
        /// Resolves the executable of a caller-chosen version, e.g. Word with Office2007 reads
        /// "Word.Application.12\CLSID" and then that CLSID's LocalServer32 value; any missing key
        /// or value returns with appPath empty.
        /// </summary>
        public static void GetOffice(OfficeAppType appType, MSOfficeVersion appVersion, out string appPath)
        {
            appPath = string.Empty;

            if (appVersion == MSOfficeVersion.Unknown)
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
                    // Quotes are removed with Replace anywhere in the text before the first '/',
                    // and that text goes to FileInfo without a Trim, unlike the same step in the
                    // other lookups.
                    string[] _excutablePath = excutablePath.Split('/');

                    FileInfo p = new FileInfo(_excutablePath[0].Replace("\"", ""));
                    if (p != null)
                    {
                        appPath = p.FullName;
                    }
                    else
                    {
                        appPath = _excutablePath[0];
                    }
                }
            }

            return;
        }

        /// <summary>
        /// ResetMRU strips the parentheses and splits on '|', e.g. "(*.doc|*.docx)" becomes "*.doc"
        /// and "*.docx". Outlook falls to the default, whose enum name equals no "*"-prefixed
        /// extension, so ResetMRU finds no files for it.
        /// </summary>
        private static string FileExtensionFilter(OfficeAppType appType)
        {
            switch (appType)
            {
                case OfficeAppType.Word:
                    // Matched by whole extension, so ".doc" and ".docx" but not ".do" or none.
                    return "(*.doc|*.docx)";
                case OfficeAppType.Excel:
                    return "(*.xls|*.xlsx)";
                case OfficeAppType.Access:
                    return "(*.mdb|*.accdb)";
                case OfficeAppType.PowerPoint:
                    return "(*.ppt|*.pptx)";
                default:
                    return appType.ToString();
            }
        }

        /// <summary>
        /// Both MRU keys are deleted first; Place MRU then gets docPath as its only item and File
        /// MRU gets one numbered item per matching file under docPath and its subfolders.
        /// </summary>
        public static void ResetMRU(string docPath, OfficeAppType type, MSOfficeVersion appVersion)
        {
            // e.g. Office2010 and Excel give ...\Office\14.0\Excel\File MRU; both keys use the
            // same version and app segments.
            string filemruPath = string.Format("HKEY_CURRENT_USER\\Software\\Microsoft\\Office\\{0}.0\\{1}\\File MRU", VersionToString(appVersion), type.ToString());
            string placemruPath = string.Format("HKEY_CURRENT_USER\\Software\\Microsoft\\Office\\{0}.0\\{1}\\Place MRU", VersionToString(appVersion), type.ToString());
 
             WinRegistry.DeleteRegistryKey(filemruPath, true);
             WinRegistry.DeleteRegistryKey(placemruPath, true);
 
           // Files are filtered in code by comparing "*" plus the lowercased extension with each
           // filter entry, e.g. "Report.DOCX" becomes "*.docx" and matches Word.
           // Directory.GetFiles throws if docPath is missing, after both keys are deleted.
           string[] files = Directory.GetFiles(docPath, "*.*", SearchOption.AllDirectories).Where<string>(x => FileExtensionFilter(type).Trim('(', ')').Split('|').Contains("*" + Path.GetExtension(x).ToLower())).ToArray<string>();
 
           // One timestamp, taken before any write, is shared by the place item and all file
           // items: the current UTC time as a file time in uppercase hexadecimal, where X2 only
           // sets a two-digit minimum.
           string timestamp = DateTime.UtcNow.ToFileTimeUtc().ToString("X2");
 
           // Written even when no files match, so the folder is listed while File MRU stays
           // deleted.
           WinRegistry.SetStringValue(placemruPath, "Item 1", string.Format("[F00000000][T0{0}][O00000000]*{1}", timestamp, docPath), true);
 
            // Item numbers follow the order Directory.GetFiles returns, which is not guaranteed to
            // be sorted.
            if (files.Length > 0)
            {
                // Starts at 0 with a pre-increment, so the file items are "Item 1" onward.
                int idx = 0;
                Array.ForEach<string>(files, x =>
                {
                    WinRegistry.SetStringValue(filemruPath, string.Format("Item {0}", ++idx), string.Format("[F00000000][T0{0}][O00000000]*{1}", timestamp, x), true);
                });
            }


        }
    }
}
