/*
 * Defines launchers for desktop programs used in exams: Windows Notepad, Access, Excel, PowerPoint
 * and Word 2010, Visual Basic 6.0, Visual C++ 2010 Express, Visual C++ 6.0 and Visual FoxPro 6.0,
 * each a CBTTestToolBase subclass with a code, a caption and one process name. Each class finds
 * its executable in one of three ways: a fixed path, MSOfficeVersionHelper.GetOffice, or
 * WinSoftware.TryGetSoftwarePath. Start and VerifyInstall both use that path; Start throws
 * CBTTestToolNotFoundException when the file is absent, and VerifyInstall reports the same check
 * as a flag. UpdateDocPath sends each program to the parameter's single doc folder, either through
 * registry values or, for VB6 and FoxPro, by changing the current directory. The Office and VC++
 * 2010 classes also rebuild recent-file lists, and VC++ 2010 can build a solution and rename a
 * compiler helper before an exam.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.Software;
using SYNETOR.Infrastructure.IO;
using SYNETOR.Infrastructure.OS;
using SYNETOR.Infrastructure.SupportFunction;
using Microsoft.Win32;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// 系统记事本
    /// </summary>
    public class CBTTestTool_MSNotepad : CBTTestToolBase
    {

        /// <summary>
        /// Fixed location with no registry lookup, so a Windows install in another folder makes
        /// VerifyInstall report not installed and Start throw.
        /// </summary>
        private string _EXEPath = @"C:\Windows\System32\notepad.exe";

        private string _CODE = "msnotepad";
        private string _CAPTION = "MS Notepad";
        private string _PROCESS_NAME = "notepad.exe";

        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        /// <summary>
        /// Builds a new one-element list on every call, so a caller may change the result without
        /// touching the field.
        /// </summary>
        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        /// <summary>
        /// Checks the fixed path before launching, so a missing file shows up as
        /// CBTTestToolNotFoundException carrying that path rather than as a failure inside
        /// ProcessHelper; the parameter is ignored.
        /// </summary>
        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = _EXEPath;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        /// <summary>
        /// Runs the same test as Start but reports it through the out flag instead of an exception;
        /// filePath_start returns the checked path even when installed is false.
        /// </summary>
        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            filePath_start = _EXEPath;
            installed = !string.IsNullOrEmpty(filePath_start) && File.Exists(filePath_start);
        }

        /// <summary>
        /// Notepad has no named folder setting, so its folder is set through ChangeDefaultDir on
        /// the common file dialog's LastVisitedPidlMRU key, passing the Notepad-specific data and
        /// key-position tables held by ChangeDefaultDir.
        /// </summary>
        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            ChangeDefaultDir.Execute(parameter.GetSingleDocPath(),
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedPidlMRU",
                ChangeDefaultDir._origdata_notepad, ChangeDefaultDir._keypos_notepad);
        }
    }

    /// <summary>
    /// MS Office Access 2010
    /// </summary>
    public class CBTTestTool_MSOfficeAccess2010 : CBTTestToolBase
    {
        private string _CODE = "msofficeaccess2010";
        private string _CAPTION = "MSOffice Access 2010";
        private string _PROCESS_NAME = "MSACCESS.EXE";


        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        /// <summary>
        /// GetOffice fills filePath for Access at the Office 2010 version; an empty result and a
        /// path to a missing file both end in CBTTestToolNotFoundException, whose argument may be
        /// the empty path.
        /// </summary>
        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = string.Empty;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.Access, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        /// <summary>
        /// Resolves the path exactly as Start does, so the two never disagree about which
        /// executable counts as installed.
        /// </summary>
        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.Access, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // The 14.0 in this HKEY_CURRENT_USER path is the Office 2010 version number, which
            // matches the version passed to GetOffice.
            var regPath = @"HKEY_CURRENT_USER\Software\Microsoft\Office\14.0\Access\Settings";
            var key = @"Default Database Directory";
            var val = parameter.GetSingleDocPath();
            WinRegistry.SetStringValue(regPath, key, val);
        }

        /// <summary>
        /// Recent-file handling is delegated to MSOfficeVersionHelper.ResetMRU with the doc folder,
        /// app type and version; the four Office classes differ here only in the app type.
        /// </summary>
        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            MSOfficeVersionHelper.ResetMRU(parameter.GetSingleDocPath()
                , MSOfficeVersionHelper.OfficeAppType.Access
                , MSOfficeVersionHelper.MSOfficeVersion.Office2010);
        }
    }
    /// <summary>
    /// MS Office Excel 2010
    /// </summary>
    public class CBTTestTool_MSOfficeExcel2010 : CBTTestToolBase
    {
        private readonly string _PROCESS_NAME = "EXCEL.EXE";
        private readonly string _CODE = "msofficeexcel2010";
        private readonly string _CAPTION = "MSOffice Excel 2010";

        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = string.Empty;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.Excel, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.Excel, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // Excel keeps its default folder in Options\DefaultPath, a different key and value
            // name from Access, so each Office class carries its own pair.
            var regPath = @"HKEY_CURRENT_USER\Software\Microsoft\Office\14.0\Excel\Options";
            var key = @"DefaultPath";
            var val = parameter.GetSingleDocPath();
            WinRegistry.SetStringValue(regPath, key, val);
        }

        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            MSOfficeVersionHelper.ResetMRU(parameter.GetSingleDocPath()
                , MSOfficeVersionHelper.OfficeAppType.Excel
                , MSOfficeVersionHelper.MSOfficeVersion.Office2010);
        }
    }
    /// <summary>
    /// MS Office Powerpoint 2010
    /// </summary>
    public class CBTTestTool_MSOfficePowerPoint2010 : CBTTestToolBase
    {
        private string _CODE = "msofficeppt2010";
        private string _CAPTION = "MSOffice Powerpoint 2010";
        private string _PROCESS_NAME = "POWERPNT.EXE";


        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = string.Empty;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.PowerPoint, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.PowerPoint, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // For PowerPoint the target is the Default value of RecentFolderList, not an Options
            // value as it is for Excel and Word.
            var regPath = @"HKEY_CURRENT_USER\Software\Microsoft\Office\14.0\PowerPoint\RecentFolderList";
            var key = @"Default";
            var val = parameter.GetSingleDocPath();
            WinRegistry.SetStringValue(regPath, key, val);
        }

        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            MSOfficeVersionHelper.ResetMRU(parameter.GetSingleDocPath()
                , MSOfficeVersionHelper.OfficeAppType.PowerPoint
                , MSOfficeVersionHelper.MSOfficeVersion.Office2010);
        }
    }
    /// <summary>
    /// MS Office Word 2010
    /// </summary>
    public class CBTTestTool_MSOfficeWord2010 : CBTTestToolBase
    {
        private string _PROCESS_NAME = "WINWORD.EXE";
        private string _CODE = "msofficeword2010";
        private string _CAPTION = "MSOffice Word 2010";

        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        public override void Start(CBTTestToolParameter parameter = null)
        {
            // Left without an initializer because the out argument assigns it; the sibling classes
            // pre-set string.Empty, which has the same effect.
            string filePath;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.Word, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            MSOfficeVersionHelper.GetOffice(MSOfficeVersionHelper.OfficeAppType.Word, MSOfficeVersionHelper.MSOfficeVersion.Office2010, out filePath);
            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            var regPath = @"HKEY_CURRENT_USER\Software\Microsoft\Office\14.0\Word\Options";
            // Word reads its document folder from the DOC-PATH value under Options.
            var key = @"DOC-PATH";
            var val = parameter.GetSingleDocPath();
            WinRegistry.SetStringValue(regPath, key, val);
        }

        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            MSOfficeVersionHelper.ResetMRU(parameter.GetSingleDocPath()
                , MSOfficeVersionHelper.OfficeAppType.Word
                , MSOfficeVersionHelper.MSOfficeVersion.Office2010);
        }
    }

    /// <summary>
    /// 微软的VB6.0开发工具的CBT。
    /// </summary>
    public class CBTTestTool_MSVSVB6 : CBTTestToolBase
    {
        /// <summary>
        /// Start and VerifyInstall pass this subkey, the exe name and the value name in
        /// _regPathKey, together with Registry.LocalMachine, to WinSoftware.TryGetSoftwarePath.
        /// </summary>
        private string _regPath = @"SOFTWARE\Microsoft\VisualStudio\6.0\Setup\Microsoft Visual Basic";
        private string _exeName = "VB6.EXE";
        private string _regPathKey = @"ProductDir";
        private string _CODE = "msvsvb6";
        private string _CAPTION = "MS Visual Basic 6.0";
        private string _PROCESS_NAME = "VB6.EXE";


        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        /// <summary>
        /// Two failures lead to the same exception: the lookup returning false, and a lookup that
        /// succeeds but gives an empty path or a file that does not exist.
        /// </summary>
        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = string.Empty;
            if (!WinSoftware.TryGetSoftwarePath(Registry.LocalMachine, _regPath, _exeName, ref filePath, _regPathKey))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            if (!(WinSoftware.TryGetSoftwarePath(Registry.LocalMachine, _regPath, _exeName, ref filePath, _regPathKey)))
            {
                installed = false;
                filePath_start = null;
            }

            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // Changes the working directory of this whole process, not a registry setting, so any
            // relative path resolved later in the process, on any thread, resolves against the doc
            // folder.
            Environment.CurrentDirectory = parameter.GetSingleDocPath();
        }
    }

    /// <summary>
    /// 微软的VCExpress开发工具的CBT。
    /// </summary>
    public class CBTTestTool_MSVSVC2010EP : CBTTestToolBase
    {
        /// <summary>
        /// This class has no registry fields; every lookup here calls
        /// WinSoftware.TryGetSoftwarePath with the exe name and false as the third argument.
        /// </summary>
        private string _CODE = "msvsvc2010ep";
        private string _CAPTION = "MS Visual C++ 2010 Express";
        private string _PROCESS_NAME = "VCExpress.exe";
        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        /// <summary>
        /// VB 2010 中有个「cvtres.exe」 有cpu版本区别，导致运行不了。手动备份一下运行没问题。
        /// </summary>
        public void CopyVCExpressExe()
        {
            string filePath = string.Empty;
            if (!WinSoftware.TryGetSoftwarePath("VCExpress.exe", ref filePath, false))
            {
                //找不到时，不能外抛异常。有可能使用的自带的VC。
                return;
            }
            // Directory is the folder that holds VCExpress.exe and Parent is one level up; a path
            // without a parent stops the method. Example: X:\Common7\IDE\VCExpress.exe gives the
            // parent X:\Common7 and the first candidate X:\Common7\VC\bin.
            var fileInfo = new FileInfo(filePath);
            if (fileInfo.Directory == null || fileInfo.Directory.Parent == null)
            {
                return;
            }
            // Moves cvtres.exe to cvtres_temp.exe in the given folder, so the original name no
            // longer exists there; the File.Exists check skips a folder without cvtres.exe,
            // including a folder that does not exist.
            Action<string> func = (string filePath_) =>
            {
                var srcFilePath = Path.Combine(filePath_, "cvtres.exe");
                var dstFilePath = Path.Combine(filePath_, "cvtres_temp.exe");
                if (File.Exists(srcFilePath))
                {
                    FileUtils.EnsureFileMoved(srcFilePath, dstFilePath);
                }
            };
            var parentDirInfo = fileInfo.Directory.Parent;
            // Tries three bin folders in turn: one derived from the found executable, then the
            // default install folders under Program Files and Program Files (x86). When two of
            // them are the same folder, the later pass finds nothing left to move.
            func(Path.Combine(parentDirInfo.FullName, "VC", "bin"));
            func(@"C:\Program Files\Microsoft Visual Studio 10.0\VC\bin");
            func(@"C:\Program Files (x86)\Microsoft Visual Studio 10.0\VC\bin");
        }

        /// <summary>
        /// Uses the same lookup as VerifyInstall, Compile and CopyVCExpressExe, so all four agree
        /// on which VCExpress.exe is meant.
        /// </summary>
        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = string.Empty;
            if (!WinSoftware.TryGetSoftwarePath("VCExpress.exe", ref filePath, false))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            // A failed lookup returns at once with a null path; after a successful lookup, the
            // path is reported even when the file check fails.
            if (!WinSoftware.TryGetSoftwarePath("VCExpress.exe", ref filePath, false))
            {
                installed = false;
                filePath_start = null;
                return;
            }
            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void InitExamEnvironment()
        {
            //VS2010 有一个编译时的依赖问题，只能拷贝。
            CopyVCExpressExe();
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // Writes the doc folder into these five location values under the VCExpress 10.0 key,
            // and afterwards into the New Project dialog's last-used path and its first MRU entry,
            // Value0, so the options and the dialog both start in that folder.
            List<string> regKeys = new List<string>()
            {
                "DefaultFileOpenLocation",
                "DefaultNewProjectLocation",
                "DefaultOpenProjectLocation",
                "DefaultOpenSolutionLocation",
                "VisualStudioProjectsLocation",
            };
            var dirPath = parameter.GetSingleDocPath();
            regKeys.ForEach(key =>
            {
                WinRegistry.SetStringValue(@"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0", key, dirPath);
            });
            WinRegistry.SetStringValue(@"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0\NewProjectDialog", @"LastUsedNewProjectPath", dirPath);
            WinRegistry.SetStringValue(@"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0\NewProjectDialog\MRUSettingsLocalProjectLocationEntries", @"Value0", dirPath);
        }

        /// <summary>
        /// Checks three things in order: the lookup succeeds, the executable exists, and the input
        /// file exists. Each failure returns result false with a message in detail instead of
        /// throwing.
        /// </summary>
        internal protected override void Compile(string filePath, out bool result, out string detail)
        {
            string execFilePath = string.Empty;
            if (!WinSoftware.TryGetSoftwarePath("VCExpress.exe", ref execFilePath, false))
            {
                result = false;
                detail = @"注册表未找到VCExpress.exe";
                return;
            }

            if (string.IsNullOrEmpty(execFilePath) || !File.Exists(execFilePath))
            {
                result = false;
                detail = @"未找到文件VCExpress.exe";
                return;
            }
            if (!File.Exists(filePath))
            {
                result = false;
                detail = $"未找到文件：{filePath}";
                return;
            }

            // Writes an empty string over the VisualStudioProjectsLocation value that
            // UpdateDocPath sets, before the build starts.
            WinRegistry.SetStringValue(@"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0", "VisualStudioProjectsLocation", "");
            // The solution or project path is quoted, so a path containing spaces stays one argument.
            var args = $"\"{filePath}\" /build";
            // WaitForExit blocks until VCExpress finishes; result and detail are taken directly
            // from the returned Success and Info.
            var returns = ProcessHelper.ExecuteEx(execFilePath,
                args, null, null, ProcessOption.WaitForExit);
            result = returns.Success;
            detail = returns.Info;
        }

        /// <summary>
        /// Deletes both MRU keys, then refills ProjectMRUList with every .sln under the doc folder,
        /// searched recursively, in the order Directory.GetFiles returns them; FileMRUList is left
        /// empty. If the doc folder does not exist, GetFiles throws after both keys are already
        /// gone.
        /// </summary>
        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            var dirPath = parameter.GetSingleDocPath();
            WinRegistry.DeleteRegistryKey(@"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0\FileMRUList");
            WinRegistry.DeleteRegistryKey(
                @"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0\ProjectMRUList");
            string[] filePaths = Directory.GetFiles(dirPath, "*.sln", SearchOption.AllDirectories);
            var idx = 0;
            // idx is pre-incremented, so three solutions are stored as File1, File2 and File3.
            // The "||False" suffix follows each path in the value.
            Array.ForEach(filePaths, (x) =>
            {
                WinRegistry.SetStringValue(@"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0\ProjectMRUList",
                    $"File{++idx}",
                    $"{x}||False");
            });
            //清除掉le最后编辑的文档，要不，下次打开插件时，最后一次编辑的文档会自动打开。
            WinRegistry.DeleteRegistryKeyValue(@"HKEY_CURRENT_USER\Software\Microsoft\VCExpress\10.0", "LastLoadedSolution");
        }
    }
    /// <summary>
    /// 微软的VC6.0开发工具的CBT。
    /// </summary>
    public class CBTTestTool_MSVSVC6 : CBTTestToolBase
    {
        /// <summary>
        /// _exeName includes subfolders, MSDev98\Bin\MSDev.EXE, and is looked up with the
        /// VsCommonDir value name; the process name to watch is just MSDEV.EXE.
        /// </summary>
        private string _regPath = @"SOFTWARE\Microsoft\VisualStudio\6.0\Setup";
        private string _exeName = @"MSDev98\Bin\MSDev.EXE";
        private string _regPathKey = @"VsCommonDir";
        private string _CODE = "msvsvc6";
        private string _CAPTION = "MS Visual C++ 6.0";
        private string _PROCESS_NAME = "MSDEV.EXE";


        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = string.Empty;
            if (!WinSoftware.TryGetSoftwarePath(Registry.LocalMachine, _regPath, _exeName, ref filePath, _regPathKey))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            // A failed lookup returns at once with a null path and installed false.
            if (!(WinSoftware.TryGetSoftwarePath(Registry.LocalMachine, _regPath, _exeName, ref filePath, _regPathKey)))
            {
                installed = false;
                filePath_start = null;
                return;
            }

            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // Uses ChangeDefaultDir as Notepad does, but on the LastVisitedPidlMRULegacy key with
            // the VC6-specific tables.
            ChangeDefaultDir.Execute(parameter.GetSingleDocPath(),
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedPidlMRULegacy",
                ChangeDefaultDir._origdata_vc6, ChangeDefaultDir._keypos_vc6);
        }
    }
    /// <summary>
    /// 微软的VFP6.0开发工具的CBT。
    /// </summary>
    public class CBTTestTool_MSVSVF6 : CBTTestToolBase
    {
        private string _regPath = @"SOFTWARE\Microsoft\VisualStudio\6.0\Setup\Microsoft Visual FoxPro";
        private string _exeName = "VFP6.EXE";
        private string _regPathKey = @"ProductDir";
        private string _CODE = "msvsvf6";
        private string _CAPTION = "MS Visual FoxPro 6.0";
        private string _PROCESS_NAME = "VFP6.EXE";


        public override string GetCode()
        {
            return this._CODE;
        }

        public override string GetCaption()
        {
            return this._CAPTION;
        }

        public override List<string> GetProcessNames()
        {
            return new List<string> { this._PROCESS_NAME };
        }

        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = string.Empty;
            if (!WinSoftware.TryGetSoftwarePath(Registry.LocalMachine, _regPath, _exeName, ref filePath, _regPathKey))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            var filePath = string.Empty;
            if (!(WinSoftware.TryGetSoftwarePath(Registry.LocalMachine, _regPath, _exeName, ref filePath, _regPathKey)))
            {
                installed = false;
                filePath_start = null;
            }

            filePath_start = filePath;
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // Same approach as VB6: the doc folder becomes the current directory of the whole
            // process.
            Environment.CurrentDirectory = parameter.GetSingleDocPath();
        }
    }
}
