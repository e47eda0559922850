/*
 * Carries what a tool needs to open the right files: a command id, a caption, and lists of
 * document and resource paths. The Set methods replace a list with a single entry, and the Get
 * methods read that list's first entry.
 */
using System.Collections.Generic;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// 测试工具启动参数
    /// </summary>
    public class CBTTestToolParameter
    {
        /// <summary>
        /// 测试工具分小类下命令代码
        /// </summary>
        public string CommandID { get; set; }
        /// <summary>
        /// 测试工具分小类下命令名称
        /// </summary>
        public string CommandCaption { get; set; }
        /// <summary>
        /// Office工具等的作答文档绝对路径
        /// </summary>
        public List<string> DocPaths = new List<string>();
        /// <summary>
        /// ACCESS工具的mdb文件绝对路径
        /// </summary>
        public List<string> ResPaths = new List<string>();

        public CBTTestToolParameter() { }

        public void SetSingleDocPath(string docPath)
        {
            // Clearing first leaves the list holding exactly this one path.
            DocPaths.Clear();
            DocPaths.Add(docPath);
        }

        /// <summary>
        /// mdb 文件绝对路径
        /// </summary>
        public void SetSingleResPath(string resPath)
        {
            ResPaths.Clear();
            ResPaths.Add(resPath);
        }


        public string GetSingleDocPath()
        {
            // An empty list yields null instead of an exception. The tool overrides of
            // UpdateDocPath pass that value on without checking it.
            if (DocPaths.Count <= 0) return null;
            return DocPaths[0];
        }

        public string GetSingleResPath()
        {
            if (ResPaths.Count <= 0) return null;
            return ResPaths[0];
        }
    }
}
