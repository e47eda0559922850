/*
 * Extension methods over a list of test tools that query or end the processes those tools declare.
 * Each method walks the list in order and calls GetProcessNames or Terminate on every tool.
 * Nothing is cached, so each call reflects the processes running at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNETOR.Infrastructure;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    public static class CBTTestToolCollection
    {
        /// <summary>
        /// 获得处于执行状态的测试工具（的进程集合）
        /// </summary>
        public static Dictionary<CBTTestToolBase, List<string>> GetExecutingProcessNames(this List<CBTTestToolBase> list)
        {
            var processNamesByTool = new Dictionary<CBTTestToolBase, List<string>>();
            foreach (var toolBase in list)
            {
                // Keeps only the names for which a process currently exists. A tool with nothing
                // running is left out of the result rather than mapped to an empty list.
                List<string> processNames = (from processName in toolBase.GetProcessNames()
                                             where ProcessHelper.ExitsProcess(processName)
                                             select processName).ToList();
                if (processNames.Count > 0)
                {
                    // Dictionary.Add throws if the same tool object appears twice in the input
                    // list.
                    processNamesByTool.Add(toolBase, processNames);
                }
            }

            return processNamesByTool;
        }

        /// <summary>
        /// 获得过滤后处于执行状态的测试工具（的进程名）
        /// </summary>
        public static List<string> GetAllProcessName(this List<CBTTestToolBase> list)
        {
            var processes = new List<string>();
            list.ForEach(x =>
            {
                x.GetProcessNames().ForEach(processName =>
                {
                    // Strips the last extension, so "acad.exe" becomes "acad". A name with no dot,
                    // or whose only dot is its first character, is kept whole. Duplicate names
                    // across tools are not removed.
                    var index = processName.LastIndexOf(".", StringComparison.Ordinal);
                    if (index > 0)
                    {
                        processes.Add(processName.Substring(0, index));
                    }
                    else
                    {
                        processes.Add(processName);
                    }
                });
            });

            return processes;
        }

        /// <summary>
        /// 关闭当前打开的测试工具列表中自己管理的进程
        /// </summary>
        public static void KillAllProcess(this List<CBTTestToolBase> list)
        {
            list.ForEach(x =>
            {
                x.Terminate();
            });
        }
    }
}
