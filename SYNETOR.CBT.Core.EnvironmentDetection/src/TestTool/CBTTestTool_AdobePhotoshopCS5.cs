/*
 * Integrates another version of the same image-editing application, using the same helper-based
 * lookup for Start and VerifyInstall with the version enum this class targets. It differs in
 * UpdateDocPath. Instead of writing the startup folder once, it keeps a registry monitor on the
 * per-user visited-folders key and rewrites the value each time that key changes, so any change
 * made from elsewhere is followed by a rewrite of the configured folder.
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
    /// Photoshop CS5
    /// </summary>
    public class CBTTestTool_AdobePhotoshopCS5 : CBTTestToolBase
    {
        /// <summary>
        /// Kept across calls so that each UpdateDocPath can stop the previous monitor. It is null
        /// until the first call.
        /// </summary>
        private RegistryMonitor registryMonitor;
        // app_code
        private string _CODE = "adpbephotoshopcs5";
        private string _CAPTION = "Photoshop CS5";
        // process_name
        private string _PROCESS_NAME = "Photoshop.exe";

        public CBTTestTool_AdobePhotoshopCS5()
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
            // The same helper lookup as VerifyInstall. A missing or nonexistent result throws
            // before anything is launched.
            AdobeVersionHelper.GetOffice(AdobeVersionHelper.AdobeAppType.Photoshop, AdobeVersionHelper.AdobeVersion.CS5, out filePath_start);
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }

            ProcessHelper.ExecuteWithNotWait(filePath_start);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            string filePath = string.Empty;
            AdobeVersionHelper.GetOffice(AdobeVersionHelper.AdobeAppType.Photoshop, AdobeVersionHelper.AdobeVersion.CS5, out filePath);
            filePath_start = filePath;
            // Installed only when the helper returned a path and a file exists there. The path is
            // handed back either way.
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // The handler below captures this value, so each monitor keeps writing the folder from
            // the call that created it. It is null when the parameter has no document path.
            string dirPath = parameter.GetSingleDocPath();
            // The monitor from an earlier call stops, so only the latest folder is written back.
            registryMonitor?.Stop();
            // The key is opened for writing under the current user, and the monitor watches it for
            // changes.
            registryMonitor = new RegistryMonitor(WinRegistry.OpenSubKey(Microsoft.Win32.Registry.CurrentUser, @"Software\Adobe\Photoshop\12.0\VisitedDirs", true));
            registryMonitor.RegChanged += (s, e) =>
            {
                WinRegistry.SetStringValue(@"HKEY_CURRENT_USER\Software\Adobe\Photoshop\12.0\VisitedDirs", "STARTUPIMAGEDIRECTORY", dirPath);
            };
            // Monitoring starts only after the handler is attached, so every change the monitor
            // reports reaches the handler.
            registryMonitor.Start();
        }
    }
}
