/*
 * Sets up the WPS 2013 spreadsheet program, et.exe, as an exam tool, in the same pattern as the
 * presentation and writer tools. The Excel type with the WPS2013 version selects its executable
 * for both the install check and the launch. The registry value and the recent files list are
 * pointed at the single document path.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.Software;
using SYNETOR.Infrastructure.OS;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// WPS表格 2013
    /// </summary>
    public class CBTTestTool_KSWPSSpreadsheets2013 : CBTTestToolBase
    {
        // app_code
        private string _CODE = "kswpsspreadsheets2013";
        private string _CAPTION = "WPS表格 2013";
        // process_name
        private string _PROCESS_NAME = "et.exe";
        public CBTTestTool_KSWPSSpreadsheets2013()
        {
        }
        public override string GetCode()
        {
            return _CODE;
        }
        public override string GetCaption()
        {
            return _CAPTION;
        }
        public override List<string> GetProcessNames()
        {
            return new List<string>
            {
                _PROCESS_NAME
            };
        }
        /// <summary>
        /// The launch passes no document, so the parameter is ignored and the program opens on its
        /// own.
        /// </summary>
        public override void Start(CBTTestToolParameter parameter = null)
        {
            string filePath_start = string.Empty;
            KSOfficeVersionHelper.GetOffice(KSOfficeVersionHelper.OfficeAppType.Excel, KSOfficeVersionHelper.KSOfficeVersion.WPS2013, out filePath_start);
            // Throws CBTTestToolNotFoundException carrying the looked-up path, which may be empty,
            // when no usable file is found.
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }

            System.Diagnostics.Process.Start(filePath_start);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            string filePath = string.Empty;
            KSOfficeVersionHelper.GetOffice(KSOfficeVersionHelper.OfficeAppType.Excel, KSOfficeVersionHelper.KSOfficeVersion.WPS2013, out filePath);
            filePath_start = filePath;
            // For example, an empty path gives false, and a non-empty path whose file is gone also
            // gives false.
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        /// <summary>
        /// The spreadsheet program keeps its folder in the DefaultDir value, unlike the other two
        /// programs.
        /// </summary>
        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            string regPath = @"HKEY_CURRENT_USER\Software\Kingsoft\Office\6.0\et\Application Settings";
            string regPathKey = "DefaultDir";
            string path = parameter.GetSingleDocPath();
            // Each call replaces the earlier value, so the folder from the latest call wins.
            WinRegistry.SetStringValue(regPath, regPathKey, path);
        }

        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            // Same reset as the other programs, for the Excel type.
            KSOfficeVersionHelper.ResetRecentFiles(parameter.GetSingleDocPath(), KSOfficeVersionHelper.OfficeAppType.Excel);
        }
    }
}
