/*
 * Exercises the exam client's tool wrappers against the real registry and file system: finding
 * each installed tool, starting it, pointing its default folders and recent-file lists at the exam
 * folder, and ending its processes. Each test hands the registry keys it writes to RegistryKeys
 * for cleanup and creates executables inside a TempDir. RegisterCom changes the process working
 * folder, so the class is IDisposable and restores the folder it captured at construction. The
 * not-installed case is checked before the install step, because detection and Start both depend
 * on what the registry holds at call time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using SYNETOR.CBT.Core.EnvironmentDetection;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.Software;
using SYNETOR.CBT.Core.EnvironmentDetection.TestTool;
using SYNETOR.Infrastructure.OS;
using Xunit;

namespace SYNETOR.Tests
{
    public class ExamToolTests : IDisposable
    {
        /// <summary>
        /// Captured when xUnit creates the instance for a test, so Dispose can undo the
        /// working-folder change that RegisterCom makes.
        /// </summary>
        private readonly string workingFolder = Environment.CurrentDirectory;
        private const string HKCU = "HKEY_CURRENT_USER";
        private const string HKLM = "HKEY_LOCAL_MACHINE";
        private const string HKCR = "HKEY_CLASSES_ROOT";
        /// <summary>
        /// App Paths entries map an executable name to its full path through the key's default
        /// value.
        /// </summary>
        private const string AppPaths = HKLM + @"\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
        private const string VS6Root = HKLM + @"\SOFTWARE\Microsoft\VisualStudio";
        private const string VS6 = VS6Root + @"\6.0";
        private const string VCExpress = HKCU + @"\Software\Microsoft\VCExpress";

        /// <summary>
        /// A default-constructed options object. With it, the fault these tests expect is the
        /// install check's.
        /// </summary>
        private static readonly EnvDetOptions InstallOnly = new EnvDetOptions();

        /// <summary>
        /// Tools whose folder is a registry value: the key, the value, the executable below it, the key to remove.
        /// </summary>
        public static IEnumerable<object[]> FolderTools => new[]
        {
            new object[] { new CBTTestTool_AutoCAD2007(), HKLM + @"\SOFTWARE\Autodesk\AutoCAD\R19.0\ACAD-B001:804", "Location", "acad.exe", HKLM + @"\SOFTWARE\Autodesk" },
            new object[] { new CBTTestTool_AdobeDreamweaverCS6(), AppPaths + "dreamweaver.exe", "InstallPath", "Dreamweaver.exe", AppPaths + "dreamweaver.exe" },
            new object[] { new CBTTestTool_MSVSVB6(), VS6 + @"\Setup\Microsoft Visual Basic", "ProductDir", "VB6.EXE", VS6Root },
            new object[] { new CBTTestTool_MSVSVC6(), VS6 + @"\Setup", "VsCommonDir", "MSDev98/Bin/MSDev.EXE", VS6Root },
            new object[] { new CBTTestTool_MSVSVF6(), VS6 + @"\Setup\Microsoft Visual FoxPro", "ProductDir", "VFP6.EXE", VS6Root },
            new object[] { new CBTTestTool_AdobePhotoshopCS3(), HKLM + @"\SOFTWARE\Adobe\Photoshop\10.0", "ApplicationPath", "Photoshop.exe", HKLM + @"\SOFTWARE\Adobe" },
            new object[] { new CBTTestTool_AdobePhotoshopCS5(), HKLM + @"\SOFTWARE\Adobe\Photoshop\12.0", "ApplicationPath", "Photoshop.exe", HKLM + @"\SOFTWARE\Adobe" },
        };

        /// <summary>
        /// Office and WPS tools, found through their versioned ProgID's CLSID and LocalServer32.
        /// </summary>
        public static IEnumerable<object[]> ComTools => new[]
        {
            new object[] { new CBTTestTool_MSOfficeWord2010(), "Word.Application.14", "WINWORD.EXE" },
            new object[] { new CBTTestTool_MSOfficeExcel2010(), "Excel.Application.14", "EXCEL.EXE" },
            new object[] { new CBTTestTool_MSOfficePowerPoint2010(), "Powerpoint.Application.14", "POWERPNT.EXE" },
            new object[] { new CBTTestTool_MSOfficeAccess2010(), "Access.Application.14", "MSACCESS.EXE" },
            new object[] { new CBTTestTool_KSWPSWriter2013(), "KWPS.Application.9", "wps.exe" },
            new object[] { new CBTTestTool_KSWPSSpreadsheets2013(), "KET.Application.9", "et.exe" },
            new object[] { new CBTTestTool_KSWPSPresentition2013(), "KWPP.Application.9", "wpp.exe" },
        };

        /// <summary>
        /// xUnit calls Dispose after each test, which puts the working folder back.
        /// </summary>
        public void Dispose()
        {
            Environment.CurrentDirectory = workingFolder;
        }

        /// <summary>
        /// Registers progId with a LocalServer32 command that names exe relative to the working
        /// folder, as the helpers split the value at '/'. Returns the keys to remove.
        /// </summary>
        private static RegistryKeys RegisterCom(string progId, string exe, string command = "{0}")
        {
            // A fresh CLSID per call keeps registrations from different tests apart. It is
            // upper-cased inside braces, the usual registry form.
            var clsid = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            // The keys list is built before anything is written, so both the ProgID key and its
            // CLSID key are queued for removal.
            var keys = new RegistryKeys(HKCR + "\\" + progId, HKCR + @"\CLSID\" + clsid);
            // Only the file name goes into LocalServer32, so the working folder becomes the
            // executable's folder. A bare name then resolves relative to it.
            Environment.CurrentDirectory = Path.GetDirectoryName(exe);
            WinRegistry.SetStringValue(HKCR + "\\" + progId + @"\CLSID", "", clsid);
            // command is a format string with {0} for the file name. The default gives the bare
            // name, while the helper test passes "{0}" /automation, producing for example
            // "WINWORD.EXE" /automation.
            WinRegistry.SetStringValue(HKCR + @"\CLSID\" + clsid + @"\LocalServer32", "", string.Format(command, Path.GetFileName(exe)));
            return keys;
        }

        private static void AssertNotInstalledThenStarts(CBTTestToolBase tool, TempDir dir, Func<IDisposable> install)
        {
            // Before install, detection must fail with the install title and Start must throw
            // CBTTestToolNotFoundException. Record.Exception lets any other exception show up in
            // the assertion message.
            var fault = Assert.Throws<DetEnvFaultException>(() => tool.DetectEnvironment(InstallOnly));
            Assert.Equal("应用程序安装检测未通过", fault.Title);
            var notFound = Record.Exception(() => tool.Start());
            Assert.True(notFound is CBTTestToolNotFoundException, notFound?.ToString());

            // install returns the disposable that removes its keys, so the registration lasts only
            // for the positive checks.
            using (install())
            {
                tool.DetectEnvironment(InstallOnly);
                tool.Start();
                Assert.True(dir.Started());
            }
        }

        [Theory]
        [MemberData(nameof(FolderTools))]
        public void FolderToolIsFoundAndStartedFromItsRegistryValue(CBTTestToolBase tool, string keyPath, string valueName, string exe, string cleanupKey)
        {
            using (var dir = new TempDir())
            {
                // The executable exists from the start, so the first failure comes only from the
                // missing registry value.
                dir.Exe(exe);
                AssertNotInstalledThenStarts(tool, dir, () =>
                {
                    // The cleanup key is often a parent, such as the vendor or VisualStudio key.
                    // It is handed over before the value is written, so everything written below
                    // it is removed too.
                    var keys = new RegistryKeys(cleanupKey);
                    // The value holds the folder, and the tool is expected to join it with the
                    // executable's relative path, for example the folder plus
                    // MSDev98/Bin/MSDev.EXE for VC6.
                    WinRegistry.SetStringValue(keyPath, valueName, dir.Path);
                    return keys;
                });
            }
        }

        [Theory]
        [MemberData(nameof(ComTools))]
        public void OfficeToolIsFoundAndStartedFromItsProgId(CBTTestToolBase tool, string progId, string exe)
        {
            using (var dir = new TempDir())
            {
                // dir.Exe returns the executable's path, which RegisterCom splits into folder and
                // file name.
                AssertNotInstalledThenStarts(tool, dir, () => RegisterCom(progId, dir.Exe(exe)));
            }
        }

        [Fact]
        public void OfficeHelpersReadTheDefaultVersionAndPath()
        {
            using (var dir = new TempDir())
            using (RegisterCom("Word.Application", dir.Exe("WINWORD.EXE"), "\"{0}\" /automation"))
            using (RegisterCom("KWPS.Application", dir.Exe("wps.exe"), "\"{0}\" /automation"))
            {
                // With no CurVer key, the default Word version is Unknown even though
                // Word.Application is registered.
                Assert.Equal(MSOfficeVersionHelper.MSOfficeVersion.Unknown, MSOfficeVersionHelper.GetOfficeDefaultVersion(MSOfficeVersionHelper.OfficeAppType.Word));
                // CurVer names the versioned ProgID. The helpers map Word.Application.14 to
                // Office2010 and KWPS.Application.9 to WPS2013, and return the executable path
                // from the registration.
                WinRegistry.SetStringValue(HKCR + @"\Word.Application\CurVer", "", "Word.Application.14");
                WinRegistry.SetStringValue(HKCR + @"\KWPS.Application\CurVer", "", "KWPS.Application.9");

                Assert.Equal(MSOfficeVersionHelper.MSOfficeVersion.Office2010, MSOfficeVersionHelper.GetOfficeDefaultVersion(MSOfficeVersionHelper.OfficeAppType.Word, out var wordPath));
                // The quotes and /automation are gone from the returned path, leaving the folder
                // joined with the file name.
                Assert.Equal(Path.Combine(dir.Path, "WINWORD.EXE"), wordPath);
                Assert.Equal(KSOfficeVersionHelper.KSOfficeVersion.WPS2013, KSOfficeVersionHelper.GetOfficeDefaultVersion(KSOfficeVersionHelper.OfficeAppType.Word, out var wpsPath));
                Assert.Equal(Path.Combine(dir.Path, "wps.exe"), wpsPath);
                // No spreadsheet ProgID is registered, so the WPS spreadsheet lookup returns
                // Unknown.
                Assert.Equal(KSOfficeVersionHelper.KSOfficeVersion.Unknown, KSOfficeVersionHelper.GetOfficeDefaultVersion(KSOfficeVersionHelper.OfficeAppType.Excel));
            }
        }

        [Fact]
        public void UpdateDocPathPointsEachToolAtTheExamFolder()
        {
            // Removing these whole HKCU trees afterwards clears every setting that the five
            // UpdateDocPath calls write.
            using (var dir = new TempDir())
            using (new RegistryKeys(HKCU + @"\Software\Microsoft\Office", HKCU + @"\Software\Kingsoft", VCExpress, HKCU + @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32"))
            {
                var parameter = new CBTTestToolParameter();
                parameter.SetSingleDocPath(dir.Path);
                new CBTTestTool_MSOfficeWord2010().UpdateDocPath(parameter);
                new CBTTestTool_KSWPSSpreadsheets2013().UpdateDocPath(parameter);
                new CBTTestTool_MSVSVC2010EP().UpdateDocPath(parameter);
                new CBTTestTool_MSNotepad().UpdateDocPath(parameter);
                new CBTTestTool_MSVSVC6().UpdateDocPath(parameter);

                // Word writes DOC-PATH under its 14.0 options key, and the WPS spreadsheet writes
                // DefaultDir under Kingsoft 6.0\et. VC 2010 Express sets both its default solution
                // folder and the first new-project MRU entry.
                Assert.Equal(dir.Path, WinRegistryHive.GetStringValue(HKCU + @"\Software\Microsoft\Office\14.0\Word\Options", "DOC-PATH"));
                Assert.Equal(dir.Path, WinRegistryHive.GetStringValue(HKCU + @"\Software\Kingsoft\Office\6.0\et\Application Settings", "DefaultDir"));
                Assert.Equal(dir.Path, WinRegistryHive.GetStringValue(VCExpress + @"\10.0", "DefaultOpenSolutionLocation"));
                Assert.Equal(dir.Path, WinRegistryHive.GetStringValue(VCExpress + @"\10.0\NewProjectDialog\MRUSettingsLocalProjectLocationEntries", "Value0"));

                // The expected pidl is rebuilt by hand. Each path segment becomes a record whose
                // ushort prefix counts itself plus the UTF-16 name and terminator; for the segment
                // tmp the name takes 8 bytes and the prefix is 10. Two zero bytes close the list.
                var pidl = new List<byte>();
                foreach (var part in dir.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var name = Encoding.Unicode.GetBytes(part + "\0");
                    pidl.AddRange(BitConverter.GetBytes((ushort)(name.Length + 2)));
                    pidl.AddRange(name);
                }
                pidl.AddRange(new byte[2]);
                // Notepad uses LastVisitedPidlMRU and VC6 (MSDEV.EXE) uses the legacy key. Each
                // value named 0 is the UTF-16 executable name with its terminator, followed by the
                // path records.
                foreach (var mru in new[] { Tuple.Create("LastVisitedPidlMRU", "notepad.exe"), Tuple.Create("LastVisitedPidlMRULegacy", "MSDEV.EXE") })
                {
                    var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\" + mru.Item1);
                    Assert.Equal(Encoding.Unicode.GetBytes(mru.Item2 + "\0").Concat(pidl), (byte[])key.GetValue("0"));
                    // MRUListEx lists entry 0 as a little-endian int, followed by -1 as the end
                    // marker.
                    Assert.Equal(new byte[] { 0, 0, 0, 0, 255, 255, 255, 255 }, (byte[])key.GetValue("MRUListEx"));
                }
            }
        }

        [Fact]
        public void PhotoshopCS5WritesTheStartupFolderBackWhenItChanges()
        {
            const string visitedDirs = HKCU + @"\Software\Adobe\Photoshop\12.0\VisitedDirs";
            using (var dir = new TempDir())
            using (new RegistryKeys(HKCU + @"\Software\Adobe"))
            {
                // An existing value is set first so that UpdateDocPath has something to overwrite.
                WinRegistry.SetStringValue(visitedDirs, "STARTUPIMAGEDIRECTORY", "old");
                var parameter = new CBTTestToolParameter();
                parameter.SetSingleDocPath(dir.Path);
                new CBTTestTool_AdobePhotoshopCS5().UpdateDocPath(parameter);

                // The value is changed after UpdateDocPath returns to show that the tool keeps
                // watching the key. The loop polls every 100 ms, up to 50 times (about five
                // seconds), until the exam folder is written back.
                WinRegistry.SetStringValue(visitedDirs, "STARTUPIMAGEDIRECTORY", "elsewhere");
                for (var i = 0; i < 50 && WinRegistryHive.GetStringValue(visitedDirs, "STARTUPIMAGEDIRECTORY") != dir.Path; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(dir.Path, WinRegistryHive.GetStringValue(visitedDirs, "STARTUPIMAGEDIRECTORY"));
            }
        }

        [Fact]
        public void ResetRecentFilesListsTheExamFoldersDocuments()
        {
            using (var dir = new TempDir())
            using (new RegistryKeys(HKCU + @"\Software\Microsoft\Office", HKCU + @"\Software\Kingsoft", VCExpress))
            {
                // Files with several extensions are spread over subfolders. The assertions show
                // each tool lists only its own document type, including files in subfolders, and
                // that c.txt appears in none of the lists.
                var doc = dir.Write("sub/a.docx", "");
                var wps = dir.Write("b.wps", "");
                var sln = dir.Write("p/p.sln", "");
                dir.Write("c.txt", "");
                // A stale Item 9 must be gone afterwards, which shows that Word's File MRU is
                // cleared rather than appended to.
                WinRegistry.SetStringValue(HKCU + @"\Software\Microsoft\Office\14.0\Word\File MRU", "Item 9", "stale");
                var parameter = new CBTTestToolParameter();
                parameter.SetSingleDocPath(dir.Path);
                new CBTTestTool_MSOfficeWord2010().ResetRecentFiles(parameter);
                new CBTTestTool_KSWPSWriter2013().ResetRecentFiles(parameter);
                new CBTTestTool_MSVSVC2010EP().ResetRecentFiles(parameter);

                var fileMru = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\14.0\Word\File MRU");
                // Only Item 1 remains. Its text ends with ]* followed by the full document path,
                // and Place MRU's Item 1 ends with ]* followed by the exam folder.
                Assert.Equal(new[] { "Item 1" }, fileMru.GetValueNames());
                Assert.EndsWith("]*" + doc, (string)fileMru.GetValue("Item 1"));
                Assert.EndsWith("]*" + dir.Path, WinRegistryHive.GetStringValue(HKCU + @"\Software\Microsoft\Office\14.0\Word\Place MRU", "Item 1"));
                // WPS keeps a count plus numbered subkeys, and VC 2010 stores the solution path
                // followed by ||False.
                Assert.Equal("1", WinRegistryHive.GetStringValue(HKCU + @"\Software\Kingsoft\Office\6.0\wps\RecentFiles", "count"));
                Assert.Equal(wps, WinRegistryHive.GetStringValue(HKCU + @"\Software\Kingsoft\Office\6.0\wps\RecentFiles\files\1", "path"));
                Assert.Equal(sln + "||False", WinRegistryHive.GetStringValue(VCExpress + @"\10.0\ProjectMRUList", "File1"));
            }
        }

        [Fact]
        public void CollectionFindsNamesAndEndsTheToolsProcesses()
        {
            using (var dir = new TempDir())
            {
                // The sleep binary is copied under the name notepad.exe so that a real process
                // with that image name runs for 30 seconds.
                var exe = Path.Combine(dir.Path, "notepad.exe");
                File.Copy("/bin/sleep", exe);
                var process = Process.Start(exe, "30");
                var tools = new List<CBTTestToolBase> { new CBTTestTool_MSNotepad(), new CBTTestTool_AutoCAD2007() };
                try
                {
                    // GetExecutingProcessNames pairs each tool with its running names and leaves
                    // out tools with none, which is why the result is empty after the kill.
                    var running = tools.GetExecutingProcessNames();
                    Assert.Equal(new[] { "notepad.exe" }, running.Single(t => t.Key is CBTTestTool_MSNotepad).Value);
                    // GetAllProcessName returns names without the extension, in the list's tool
                    // order.
                    Assert.Equal(new[] { "notepad", "acad" }, tools.GetAllProcessName());

                    tools.KillAllProcess();
                    Assert.True(process.WaitForExit(5000));
                    Assert.Empty(tools.GetExecutingProcessNames());
                }
                finally
                {
                    // If the process is still running, for example because an assertion above
                    // threw, it is killed here so that it does not outlive the test.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }
        }

        [Fact]
        public void VC2010RenamesCvtresAndCompilesWithTheRegisteredVCExpress()
        {
            using (var dir = new TempDir())
            using (new RegistryKeys(AppPaths + "VCExpress.exe", VCExpress))
            {
                var tool = new CBTTestTool_MSVSVC2010EP();
                // Compile checking is on, with a relative solution path that contains a space.
                // Before VCExpress is registered, detection fails on the install check.
                var env = new TestToolEnvDet { TestTool = tool, EnvDetOptions = EnvDetTests.LoadOptions(dir, "CBTTestTool_MSVSVC2010EP", compileEnabled: true, compileFile: "my exam/t.sln") };
                Assert.Equal("应用程序安装检测未通过", Assert.Throws<DetEnvFaultException>(() => env.DetectEnvironment()).Title);

                // The App Paths default value is the IDE executable. cvtres.exe is placed under
                // VC/bin of the same root, where InitExamEnvironment finds it from that value.
                WinRegistry.SetStringValue(AppPaths + "VCExpress.exe", "", dir.Exe("IDE/VCExpress.exe"));
                dir.Write("VC/bin/cvtres.exe", "");
                // InitExamEnvironment renames cvtres.exe to cvtres_temp.exe.
                tool.InitExamEnvironment();
                Assert.True(File.Exists(Path.Combine(dir.Path, "VC", "bin", "cvtres_temp.exe")));
                Assert.False(File.Exists(Path.Combine(dir.Path, "VC", "bin", "cvtres.exe")));

                // The compile file is joined to compileResourceDirPath. While it is absent,
                // detection fails with the full path in Detail.
                var missing = Path.Combine(dir.Path, "my exam/t.sln");
                Assert.Equal("未找到文件：" + missing, Assert.Throws<DetEnvFaultException>(() => env.DetectEnvironment()).Detail);
                // With compiling off, the same missing file does not make detection fail.
                new TestToolEnvDet { TestTool = tool, EnvDetOptions = EnvDetTests.LoadOptions(dir, "CBTTestTool_MSVSVC2010EP", compileFile: "t.sln") }.DetectEnvironment();
                dir.Write("my exam/t.sln", "");
                // Once the solution exists, detection passes and starts the tool.
                env.DetectEnvironment();
                Assert.True(dir.Started());
            }
        }
    }
}
