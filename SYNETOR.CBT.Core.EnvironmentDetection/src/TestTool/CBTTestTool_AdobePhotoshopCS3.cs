/*
 * Integrates one image-editing application version as a test tool, finding its executable through
 * AdobeVersionHelper instead of a fixed registry value. Start launches it without waiting and
 * throws when no existing file is found. VerifyInstall performs the same lookup and reports the
 * path it found. UpdateDocPath writes the answer folder into a per-user registry value once, at
 * the time of the call.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.Software;
using SYNETOR.Infrastructure.OS;
using SYNETOR.Infrastructure.SupportFunction;
using Microsoft.Win32;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// Photoshop CS3
    /// </summary>
    public class CBTTestTool_AdobePhotoshopCS3 : CBTTestToolBase
    {
        // app_code
        private string _CODE = "adpbephotoshopcs3";
        private string _CAPTION = "Photoshop CS3";
        // process_name
        private string _PROCESS_NAME = "Photoshop.exe";

        public CBTTestTool_AdobePhotoshopCS3()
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

        public override void Start(CBTTestToolParameter parameter = null)
        {
            string filePath_start = string.Empty;
            // The helper fills in the out path. A null, empty or nonexistent result is treated as
            // not installed.
            AdobeVersionHelper.GetOffice(AdobeVersionHelper.AdobeAppType.Photoshop, AdobeVersionHelper.AdobeVersion.CS3, out filePath_start);
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }
            ProcessHelper.ExecuteWithNotWait(filePath_start);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            string filePath = string.Empty;
            AdobeVersionHelper.GetOffice(AdobeVersionHelper.AdobeAppType.Photoshop, AdobeVersionHelper.AdobeVersion.CS3, out filePath);

            filePath_start = filePath;
            // Installed only when a path came back and a file exists there. The path is returned
            // either way, for use in the fault message.
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            string docPath = parameter.GetSingleDocPath();
            // A single direct write of the first document path. If the parameter has no document
            // path, null is passed to the write.
            WinRegistry.SetStringValue(@"HKEY_CURRENT_USER\Software\Adobe\Photoshop\10.0\VisitedDirs", "STARTUPIMAGEDIRECTORY", docPath);
        }
    }
}
