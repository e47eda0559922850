/*
 * Reads the envDetConfiguration section. For each option set it creates the named test tool by
 * reflection and runs its environment check. It then prints a pass line, or the recorded error's
 * title and detail.
 */
using System;
using System.Configuration;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.TestTool;

namespace SYNETOR.CBT.Core.EnvironmentDetection.Example
{
    /// <summary>
    /// The client's part of the environment check: creates each configured tool and checks it.
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            var section = (EnvDetConfigurationSection)ConfigurationManager.GetSection("envDetConfiguration");
            foreach (EnvDetOptions options in section.EnvironmentDetectionOptions)
            {
                // ClassName is looked up in CBTTestToolBase's assembly and namespace; an unknown
                // name throws and ends the run.
                var toolType = typeof(CBTTestToolBase).Assembly.GetType(typeof(CBTTestToolBase).Namespace + "." + options.ClassName, true);
                var envDet = new TestToolEnvDet { TestTool = (CBTTestToolBase)Activator.CreateInstance(toolType), EnvDetOptions = options };
                try
                {
                    envDet.DetectEnvironment();
                    Console.WriteLine($"{envDet.GetCaption()}：通过");
                }
                catch (DetEnvFaultException)
                {
                    // Only DetEnvFaultException is caught, and its details come from LastError;
                    // any other exception stops the loop.
                    Console.WriteLine($"{envDet.GetCaption()}：{envDet.LastError.Title}：{envDet.LastError.Detail}");
                }
            }
        }
    }
}
