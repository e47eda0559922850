/*
 * Launches a bundled Internet Explorer simulator and edits its .NET configuration file so that it
 * opens on the exam's folders. The executable and its .config sit together in a NEEAMSIESimulator
 * folder under ClientPathDefine.Instance.TestToolsPath, so Start and VerifyInstall check the same
 * path. UpdateDocPath and UpdateResPath each rewrite one appSettings entry in that config.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// QB考生端工具里的IE简易版，加上候选人菜单栏的效果。
    /// </summary>
    public class CBTTestTool_NEEAMSIESimulator : CBTTestToolBase
    {
        private string _CODE = "neeamsie";
        private string _CAPTION = "Internet Explorer";
        private string _PROCESS_NAME = "TALVEVEX.IESimulator.exe";

        protected string GetExePath()
        {
            return Path.Combine(ClientPathDefine.Instance.TestToolsPath, "NEEAMSIESimulator", "TALVEVEX.IESimulator.exe");
        }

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
        /// Throws CBTTestToolNotFoundException when the bundled executable is missing; the
        /// parameter is not passed on, and null goes as the second argument.
        /// </summary>
        public override void Start(CBTTestToolParameter parameter = null)
        {
            var filePath = GetExePath();
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new CBTTestToolNotFoundException(filePath);
            }
            ProcessHelper.ExecuteWithNotWait(filePath, null);
        }

        internal protected override void VerifyInstall(out bool installed, out string filePath_start)
        {
            filePath_start = GetExePath();
            installed = !string.IsNullOrEmpty(filePath_start) && File.Exists(filePath_start);
        }

        protected string GetConfigPath()
        {
            return Path.Combine(ClientPathDefine.Instance.TestToolsPath, "NEEAMSIESimulator", "TALVEVEX.IESimulator.exe.config");
        }

        /// <summary>
        /// Loads and saves the config within this one call, so a later UpdateResPath reads this
        /// change back and both values persist. A missing CandidatePath entry throws
        /// ArgumentOutOfRangeException, named by the XPath, before anything is saved.
        /// </summary>
        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            var docPath = parameter.GetSingleDocPath();
            var configPath = GetConfigPath();
            var document = new XmlDocument();
            document.Load(configPath);
            var node = document.SelectSingleNode("configuration/appSettings/add[@key='CandidatePath']");
            if (node == null)
            {
                throw new System.ArgumentOutOfRangeException("configuration/appSettings/add[@key='CandidatePath']");
            }
            node.Attributes["value"].Value = docPath;
            document.Save(configPath);
        }

        /// <summary>
        /// Follows the same steps as UpdateDocPath, but writes the single resource path into the
        /// HtmBasePath entry.
        /// </summary>
        public override void UpdateResPath(CBTTestToolParameter parameter)
        {
            var resPath = parameter.GetSingleResPath();
            var configPath = GetConfigPath();
            var document = new XmlDocument();
            document.Load(configPath);
            var node = document.SelectSingleNode("configuration/appSettings/add[@key='HtmBasePath']");
            if (node == null)
            {
                throw new System.ArgumentOutOfRangeException("configuration/appSettings/add[@key='HtmBasePath']");
            }
            node.Attributes["value"].Value = resPath;
            document.Save(configPath);
        }
    }
}
