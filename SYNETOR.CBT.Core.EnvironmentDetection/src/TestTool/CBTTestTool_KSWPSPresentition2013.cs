/*
 * Sets up the WPS 2013 presentation program, wpp.exe, as an exam tool. VerifyInstall and Start
 * share one KSOfficeVersionHelper lookup for the PowerPoint type, so the install check and the
 * launch agree on the path. Through the base class, detection checks the install, then marks after
 * Terminate ends wpp.exe. The compile step passes because Compile is not overridden.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.Software;
using SYNETOR.Infrastructure.OS;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    public class CBTTestTool_KSWPSPresentition2013 : CBTTestToolBase
    {
        // app_code
        private string _CODE = "kswpspresentition2013";
        private string _CAPTION = "WPS演示 2013";
        // process_name
        private string _PROCESS_NAME = "wpp.exe";
        public CBTTestTool_KSWPSPresentition2013()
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
        /// <summary>
        /// A new list is built on each call; the base Terminate kills processes by this name before
        /// marking.
        /// </summary>
        public override List<string> GetProcessNames()
        {
            return new List<string>
            {
                _PROCESS_NAME
            };
        }
        /// <summary>
        /// The parameter is not used: the program starts with no arguments, and the call does not
        /// wait for it to exit.
        /// </summary>
        public override void Start(CBTTestToolParameter parameter = null)
        {
            string filePath_start = string.Empty;
            KSOfficeVersionHelper.GetOffice(KSOfficeVersionHelper.OfficeAppType.PowerPoint, KSOfficeVersionHelper.KSOfficeVersion.WPS2013, out filePath_start);
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }

            System.Diagnostics.Process.Start(filePath_start);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            string filePath = string.Empty;
            KSOfficeVersionHelper.GetOffice(KSOfficeVersionHelper.OfficeAppType.PowerPoint, KSOfficeVersionHelper.KSOfficeVersion.WPS2013, out filePath);
            filePath_start = filePath;
            // Both tests must pass; when installed is false, the base install check raises a fault
            // whose detail is this path.
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        /// <summary>
        /// Sets the default file folder that the presentation program uses, from the single
        /// document path.
        /// </summary>
        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            string regPath = @"HKEY_CURRENT_USER\Software\Kingsoft\Office\6.0\wpp\Application Settings";
            string regPathKey = "DefaultFileLocation";
            string path = parameter.GetSingleDocPath();
            // The value is overwritten with the path as given; nothing here checks that the folder
            // exists.
            WinRegistry.SetStringValue(regPath, regPathKey, path);
        }

        /// <summary>
        /// Passes the single document path to the helper for the PowerPoint type.
        /// </summary>
        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            KSOfficeVersionHelper.ResetRecentFiles(parameter.GetSingleDocPath(), KSOfficeVersionHelper.OfficeAppType.PowerPoint);
        }
    }
}
