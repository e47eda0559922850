/*
 * Tests the PS marking tool from the factory, built either from an ini on disk or from in-memory
 * ini bytes, plus the rule that picks the target psd out of ini text. Both factory tests share one
 * helper, which checks the score before and after the target file exists and the file names the
 * tool reports.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext;
using Xunit;

namespace SYNETOR.Tests
{
    public class PsMarkToolTests
    {
        /// <summary>
        /// A slash line naming result.psd as the target, and a FullScore of 10.
        /// </summary>
        private const string Ini = "[ps]\n/save result.psd\nFullScore=10\n";

        private static void AssertMarksPsd(IFileOperationMarkTool tool, TempDir dir)
        {
            var answer = dir.Sub("answer");
            // The answer folder is still empty here, so the score is 0.
            Assert.Equal(0, tool.Mark(answer, null, null, null, out _).Score);
            File.WriteAllText(Path.Combine(answer, "result.psd"), "8BPS-layers");
            var result = tool.Mark(answer, null, null, null, out var groups);
            Assert.Equal(10, result.Score);
            Assert.Equal("result.psd", groups.Single().FileName);
            Assert.Equal("result.psd", tool.GetMarkDetermineFiles().Single().FullName);
            Assert.Equal("result.psd", tool.GetReplyStateDetermineFiles().Single().FullName);
            // The tool reports -1 even though the ini sets FullScore=10.
            Assert.Equal(-1, tool.GetFullScore());
        }

        [Fact]
        public void DiskToolMarksTheTargetPsd()
        {
            using (var dir = new TempDir())
            {
                dir.Write("standard/q.ini", Ini);
                // The ini lives in a "standard" folder, apart from the answer folder the helper
                // makes.
                AssertMarksPsd(FileOperationMarkToolFactory.CreateMarkTool(Path.Combine(dir.Path, "standard"), FileOperationType.PS), dir);
            }
        }

        [Fact]
        public void MemoryToolWritesTheIniAtInitializeAndMarksTheTargetPsd()
        {
            using (var dir = new TempDir())
            {
                var res = Path.Combine(dir.Path, "res");
                var tool = FileOperationMarkToolFactory.CreateMarkTool(res, FileOperationType.PS, new Dictionary<string, byte[]> { { "x.ini", Encoding.UTF8.GetBytes(Ini) } });
                // The ini bytes are already on disk right after creation, before any Mark call.
                Assert.True(File.Exists(Path.Combine(res, "x.ini")));
                AssertMarksPsd(tool, dir);
            }
        }

        /// <summary>
        /// A line without a leading slash, a non-psd extension or a bare ".psd" yields nothing. The
        /// match ignores case, and b.psd on a later indented line is not returned.
        /// </summary>
        [Theory]
        [InlineData("save result.psd\n", null)]
        [InlineData("/save result.txt\n", null)]
        [InlineData("/save .psd\n", null)]
        [InlineData("\n/save .psd a.PSD\n  /b.psd\n", "a.PSD")]
        public void TargetIsTheFirstPsdTokenOfASlashLine(string ini, string expected)
        {
            var found = MarkImplUtils.GetPsTargetBytes(Encoding.UTF8.GetBytes(ini)).Select(f => f.FullName).ToList();
            Assert.Equal(expected == null ? new string[0] : new[] { expected }, found);
        }
    }
}
