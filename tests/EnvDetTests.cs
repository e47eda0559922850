/*
 * Checks environment detection for the IE simulator tool and how that tool rewrites its config.
 * Options come from a generated app.config that is read through EnvDetConfigurationSection.
 * SimulatorEnvDet points the shared ClientPathDefine paths at the temp folder before pairing the
 * tool with those options, so detection looks only inside that folder. Each test first observes
 * the failure that LastError records, then adds the missing piece (the executable, the scoring
 * file or the right full score) and expects detection to pass.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using SYNETOR.CBT.Core.EnvironmentDetection;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.TestTool;
using Xunit;

namespace SYNETOR.Tests
{
    public class EnvDetTests
    {
        private const string Simulator = "NEEAMSIESimulator/TALVEVEX.IESimulator.exe";

        /// <summary>
        /// One options element of an application config, read through EnvDetConfigurationSection.
        /// </summary>
        public static EnvDetOptions LoadOptions(TempDir dir, string className, bool markEnabled = false, float markFullScore = 0, bool compileEnabled = false, string compileFile = "")
        {
            // The bool and float arguments are interpolated as their ToString text, so they appear
            // as True/False and as a number such as 7. markResourceDirPath and markStandardDirPath
            // are relative names (Answer, Standard), while compileResourceDirPath is the absolute
            // temp folder.
            var file = dir.Write("app.config", $@"<configuration>
  <configSections><section name=""envDet"" type=""SYNETOR.CBT.Core.EnvironmentDetection.EnvDetConfigurationSection, SYNETOR.CBT.Core.EnvironmentDetection"" /></configSections>
  <envDet><options>
    <add ClassName=""{className}"" markEnabled=""{markEnabled}"" markResourceDirPath=""Answer"" markStandardDirPath=""Standard"" markFileOperationType=""0"" markFullScore=""{markFullScore}""
         compileEnabled=""{compileEnabled}"" compileResourceDirPath=""{dir.Path}"" compileResourceFileName=""{compileFile}"" />
  </options></envDet>
</configuration>");
            // Opening the written file as a mapped exe configuration lets the test read the
            // section without touching the test host's own config.
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            // Single() needs exactly one options entry, and the template above writes exactly one
            // add element.
            return ((EnvDetConfigurationSection)config.GetSection("envDet")).EnvironmentDetectionOptions.Cast<EnvDetOptions>().Single();
        }

        private static TestToolEnvDet SimulatorEnvDet(TempDir dir, bool markEnabled = false, float markFullScore = 0)
        {
            // ClientPathDefine.Instance is shared, so each call re-points both paths at this
            // test's folder. The expected install path in the first test lies under that folder.
            ClientPathDefine.Instance.TestToolsPath = dir.Path;
            ClientPathDefine.Instance.EnvDetFilesPath = dir.Path;
            return new TestToolEnvDet { TestTool = new CBTTestTool_NEEAMSIESimulator(), EnvDetOptions = LoadOptions(dir, "CBTTestTool_NEEAMSIESimulator", markEnabled, markFullScore) };
        }

        [Fact]
        public void InstallCheckFailsWithThePathUntilTheToolIsThere()
        {
            using (var dir = new TempDir())
            {
                var envDet = SimulatorEnvDet(dir);
                // Nothing exists yet under the folder, so the install check fails.
                // DetectEnvironment throws and also keeps the failure in LastError, whose Detail
                // is the full executable path.
                Assert.Throws<DetEnvFaultException>(() => envDet.DetectEnvironment());
                Assert.Equal("应用程序安装检测未通过", envDet.LastError.Title);
                Assert.Equal(Path.Combine(dir.Path, "NEEAMSIESimulator", "TALVEVEX.IESimulator.exe"), envDet.LastError.Detail);

                // After the executable is placed at the simulator's relative path, a fresh
                // detector with marking off passes.
                dir.Exe(Simulator);
                SimulatorEnvDet(dir).DetectEnvironment();
            }
        }

        [Fact]
        public void MarkCheckNeedsTheConfiguredFullScore()
        {
            using (var dir = new TempDir())
            {
                dir.Exe(Simulator);
                // The answer holds A\b.txt but the Standard folder is still empty, so the mark
                // check fails with the file-missing message rather than with a score mismatch.
                dir.Write("Answer/A/b.txt", "b");
                var missing = SimulatorEnvDet(dir, true, 7);
                Assert.Throws<DetEnvFaultException>(() => missing.DetectEnvironment());
                Assert.Equal("应用程序评分检测异常", missing.LastError.Title);
                Assert.StartsWith("评分文件不存在", missing.LastError.Detail);

                // The encrypted scoring file has a full score of 7 (4 from the And group plus 3
                // from the best Or child). With it, a configured score of 7 passes and 6 fails
                // under a different title.
                MarkToolTests.WriteEncryptedScoring(dir, "Standard");
                SimulatorEnvDet(dir, true, 7).DetectEnvironment();
                var wrongScore = SimulatorEnvDet(dir, true, 6);
                Assert.Throws<DetEnvFaultException>(() => wrongScore.DetectEnvironment());
                Assert.Equal("应用程序评分检测未通过", wrongScore.LastError.Title);
            }
        }

        [Fact]
        public void SimulatorRewritesItsConfigAndStarts()
        {
            using (var dir = new TempDir())
            {
                // The config is written under this folder at the simulator's relative path plus
                // .config, which is where the tool is expected to find it.
                ClientPathDefine.Instance.TestToolsPath = dir.Path;
                var config = dir.Write(Simulator + ".config", "<configuration><appSettings><add key=\"CandidatePath\" value=\"\" /><add key=\"HtmBasePath\" value=\"\" /></appSettings></configuration>");
                var parameter = new CBTTestToolParameter();
                parameter.SetSingleDocPath(Path.Combine(dir.Path, "KS"));
                parameter.SetSingleResPath(Path.Combine(dir.Path, "htm"));
                var tool = new CBTTestTool_NEEAMSIESimulator();
                // UpdateDocPath and UpdateResPath set the CandidatePath and HtmBasePath values in
                // the file. The test checks this by reading the XML back with XPath.
                tool.UpdateDocPath(parameter);
                tool.UpdateResPath(parameter);

                var document = new XmlDocument();
                document.Load(config);
                Assert.Equal(parameter.GetSingleDocPath(), document.SelectSingleNode("configuration/appSettings/add[@key='CandidatePath']/@value").Value);
                Assert.Equal(parameter.GetSingleResPath(), document.SelectSingleNode("configuration/appSettings/add[@key='HtmBasePath']/@value").Value);

                // Start is called only after the executable exists.
                dir.Exe(Simulator);
                tool.Start();
                Assert.True(dir.Started());

                // A config whose appSettings lacks both keys makes UpdateDocPath throw
                // ArgumentOutOfRangeException.
                dir.Write(Simulator + ".config", "<configuration><appSettings /></configuration>");
                Assert.Throws<ArgumentOutOfRangeException>(() => tool.UpdateDocPath(parameter));
            }
        }
    }
}
