/*
 * Checks the file-operation marking tool that FileOperationMarkToolFactory builds from an
 * encrypted, plain or in-memory scoring XML. The tests cover the full-score rules, the list of
 * paths the rules examine, and how bad input is reported. ScoringXml is the shared question: an
 * And group worth its own FullScore of 4 and an Or group worth its best child, 3, so a complete
 * answer scores 7. WriteEncryptedScoring also supplies the scoring file for the environment
 * detection tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext;
using TALVEVEX.NCRE12Scoring.CommonUtils;
using Xunit;

namespace SYNETOR.Tests
{
    public class MarkToolTests
    {
        // An And group worth 4 (folder A and A\b.txt) and an Or group whose best child is worth 3.
        public const string ScoringXml = @"<Scoring SubjectType=""MsLevel1"" Version=""1.0"">
  <ScorePointGroup FileName=""KS"">
    <ScorePointDefine Name=""建立"">
      <MarkRuleGroup LogicOper=""And"" FullScore=""4"">
        <MarkRule Desc=""A"" FullScore=""2"" Path=""A"" EntryType=""Directory"" Exists=""true"" />
        <MarkRule Desc=""b"" FullScore=""2"" Path=""A\b.txt"" EntryType=""File"" Exists=""true"" />
      </MarkRuleGroup>
    </ScorePointDefine>
    <ScorePointDefine Name=""删除"">
      <MarkRuleGroup LogicOper=""Or"">
        <MarkRule Desc=""c deleted"" FullScore=""3"" Path=""c.txt"" EntryType=""File"" Exists=""false"" />
        <MarkRule Desc=""bak"" FullScore=""1"" Path=""bak"" EntryType=""Directory"" Exists=""true"" />
      </MarkRuleGroup>
    </ScorePointDefine>
  </ScorePointGroup>
</Scoring>";

        /// <summary>
        /// Writes the encrypted scoring file into standard\ and returns the standard folder.
        /// </summary>
        public static string WriteEncryptedScoring(TempDir dir, string folder = "standard")
        {
            // The plain XML goes under plain/ so that only the encrypted copy lands in the target
            // folder, where EncryptOfNcreScoringXmlFile writes it as q.xml.
            var plain = dir.Write("plain/q.xml", ScoringXml);
            SysUtils.EncryptOfNcreScoringXmlFile(plain, dir.Sub(folder), "q.xml");
            return Path.Combine(dir.Path, folder);
        }

        private static string CompleteAnswer(TempDir dir)
        {
            // Writing A\b.txt creates folder A too, and c.txt is absent. Both rules of the And
            // group and the 3-point Or rule therefore hold: 4 + 3 = 7.
            dir.Write("answer/A/b.txt", "b");
            return Path.Combine(dir.Path, "answer");
        }

        private static FileOperationMarkResult Mark(IFileOperationMarkTool tool, string answer, out List<ScoringPointGroupResult> groups)
        {
            // Default options and the two nulls are all these markings pass. The per-group results
            // come back through the out parameter.
            return tool.Mark(answer, new FileOperationMarkOption(), null, null, out groups);
        }

        [Fact]
        public void EncryptedScoringFileMarksCompleteAndPartialAnswers()
        {
            using (var dir = new TempDir())
            {
                var tool = FileOperationMarkToolFactory.CreateMarkTool(WriteEncryptedScoring(dir), FileOperationType.Common);

                var full = Mark(tool, CompleteAnswer(dir), out var groups);
                Assert.Equal(ReturnCodeEnum.Normal, full.RcEnu);
                Assert.Equal(7, full.Score);
                Assert.Equal("KS", groups.Single().FileName);
                Assert.Equal(new[] { "A", "b", "c deleted", "bak" }, groups.Single().ScorePointResults.SelectMany(p => p.MarkRuleResults).Select(r => r.Desc));

                // The partial answer keeps c.txt and has folder A without b.txt. The And group
                // scores nothing and the Or group falls back to bak, so the score is 1.
                dir.Write("partial/c.txt", "c");
                Directory.CreateDirectory(Path.Combine(dir.Path, "partial", "A"));
                Directory.CreateDirectory(Path.Combine(dir.Path, "partial", "bak"));
                Assert.Equal(1, Mark(tool, Path.Combine(dir.Path, "partial"), out _).Score);
            }
        }

        [Fact]
        public void PlainScoringFileIsEncryptedThenMarked()
        {
            using (var dir = new TempDir())
            {
                // The plain file is named after the temp folder. This factory overload takes a
                // resource folder and the plain path, marks after encrypting, and leaves a file by
                // that name in the system temp folder, which the test deletes.
                var plain = dir.Write("plain/" + Path.GetFileName(dir.Path) + ".xml", ScoringXml);
                var tool = FileOperationMarkToolFactory.CreateMarkTool(dir.Sub("res"), plain, FileOperationType.Common);
                Assert.Equal(7, Mark(tool, CompleteAnswer(dir), out _).Score);
                File.Delete(Path.Combine(Path.GetTempPath(), Path.GetFileName(plain)));
            }
        }

        [Theory]
        [InlineData(MarkTypeEnum.JustWriteLocal)]
        [InlineData(MarkTypeEnum.WriteLocalOnInit)]
        public void MemoryResourcesAreInTheFolderWhileMarkingAndStayAsTheModeSays(MarkTypeEnum mode)
        {
            using (var dir = new TempDir())
            {
                var res = Path.Combine(dir.Path, "res");
                var material = Path.Combine(res, "material.txt");
                // The rule's Path is absolute and points at material.txt inside the resource
                // folder, so the score shows whether that file existed at marking time.
                var xml = $"<Scoring SubjectType='MsLevel1'><ScorePointGroup><ScorePointDefine><MarkRuleGroup><MarkRule FullScore='1' Path='{material}' Exists='true' /></MarkRuleGroup></ScorePointDefine></ScorePointGroup></Scoring>";
                var tool = FileOperationMarkToolFactory.CreateMarkTool(res, FileOperationType.Common, new Dictionary<string, byte[]>
                {
                    { "q.xml", Encoding.UTF8.GetBytes(xml) },
                    { "material.txt", Encoding.UTF8.GetBytes("m") }
                }, mode);
                // Read right after creation and before any marking, to show when the resources
                // were written.
                var writtenAtInitialize = File.Exists(material);

                Assert.Equal(1, Mark(tool, dir.Sub("answer"), out _).Score);
                // JustWriteLocal writes the resources only during Mark and removes them
                // afterwards. WriteLocalOnInit writes them at creation and keeps them, q.xml
                // included.
                Assert.Equal(mode == MarkTypeEnum.WriteLocalOnInit, writtenAtInitialize);
                Assert.Equal(mode == MarkTypeEnum.WriteLocalOnInit, File.Exists(material));
                Assert.Equal(mode == MarkTypeEnum.WriteLocalOnInit, File.Exists(Path.Combine(res, "q.xml")));
            }
        }

        [Fact]
        public void MemoryResourcesAreRefusedWhenEmptyOrOutsideTheFolder()
        {
            using (var dir = new TempDir())
            {
                // An empty dictionary is refused with the message 评分资源为空！.
                var empty = Assert.Throws<IllegalMarkParamException>(() => FileOperationMarkToolFactory.CreateMarkTool(dir.Path, FileOperationType.Common, new Dictionary<string, byte[]>()));
                Assert.Equal("评分资源为空！", empty.Message);
                // A name that climbs out of the folder with ../ is refused, and the File.Exists
                // check shows nothing was written outside.
                var outside = Assert.Throws<IllegalMarkParamException>(() => FileOperationMarkToolFactory.CreateMarkTool(dir.Sub("res"), FileOperationType.Common, new Dictionary<string, byte[]>
                {
                    { "q.xml", Encoding.UTF8.GetBytes(ScoringXml) },
                    { "../x", new byte[1] }
                }, MarkTypeEnum.WriteLocalOnInit));
                Assert.Equal("评分资源文件名非法！", outside.Message);
                Assert.False(File.Exists(Path.Combine(dir.Path, "x")));
                // A set holding only a.txt is refused as well.
                Assert.Throws<IllegalMarkParamException>(() => FileOperationMarkToolFactory.CreateMarkTool(dir.Path, FileOperationType.Common, new Dictionary<string, byte[]> { { "a.txt", new byte[1] } }));
            }
        }

        [Fact]
        public void DetermineFilesAreThePathsTheRulesLookAt()
        {
            using (var dir = new TempDir())
            {
                var tool = FileOperationMarkToolFactory.CreateMarkTool(WriteEncryptedScoring(dir), FileOperationType.Common);
                // Paths come back as the rules write them, relative and in document order, in both
                // the mark list and the reply-state list.
                var expected = new[] { @"A", @"A\b.txt", "c.txt", "bak" };
                Assert.Equal(expected, tool.GetMarkDetermineFiles().Select(f => f.FullName));
                Assert.Equal(expected, tool.GetReplyStateDetermineFiles().Select(f => f.FullName));
                // The first entry keeps the Directory type from its rule's EntryType.
                Assert.Equal(DetermineFileEntry.EntryType.Directory, tool.GetMarkDetermineFiles()[0].FileEntryType);
            }
        }

        [Fact]
        public void FullScoreCountsAndGroupsWholeAndOtherGroupsByTheirBestChild()
        {
            using (var dir = new TempDir())
            {
                Assert.Equal(7, FileOperationMarkToolFactory.CreateMarkTool(WriteEncryptedScoring(dir), FileOperationType.Common).GetFullScore());

                // A nested And group with FullScore 5 is inserted as the Or group's first child,
                // which raises the Or's best child from 3 to 5. The total becomes 4 + 5 = 9, so an
                // And group counts its own FullScore, not its children's 1 + 1.
                var nested = ScoringXml.Replace(@"<MarkRule Desc=""bak"" FullScore=""1""", @"<MarkRuleGroup LogicOper=""And"" FullScore=""5""><MarkRule FullScore=""1"" /><MarkRule FullScore=""1"" /></MarkRuleGroup><MarkRule Desc=""bak"" FullScore=""1""");
                var tool = FileOperationMarkToolFactory.CreateMarkTool(dir.Path, FileOperationType.Common, new Dictionary<string, byte[]> { { "q.xml", Encoding.UTF8.GetBytes(nested) } });
                Assert.Equal(9, tool.GetFullScore());

                // An Or whose only child is an Or of one 3-point rule totals 3.
                var onlyNested = @"<Scoring SubjectType=""MsLevel1""><ScorePointGroup><ScorePointDefine><MarkRuleGroup LogicOper=""Or""><MarkRuleGroup LogicOper=""Or""><MarkRule FullScore=""3"" /></MarkRuleGroup></MarkRuleGroup></ScorePointDefine></ScorePointGroup></Scoring>";
                tool = FileOperationMarkToolFactory.CreateMarkTool(dir.Path, FileOperationType.Common, new Dictionary<string, byte[]> { { "q.xml", Encoding.UTF8.GetBytes(onlyNested) } });
                Assert.Equal(3, tool.GetFullScore());
            }
        }

        [Fact]
        public void MissingAnswerFolderIsReportedNotThrown()
        {
            using (var dir = new TempDir())
            {
                var tool = FileOperationMarkToolFactory.CreateMarkTool(WriteEncryptedScoring(dir), FileOperationType.Common);
                // A missing answer folder gives score 0, IllegalMarkParam and a message in
                // MarkDetails, and leaves groups null instead of throwing.
                var result = Mark(tool, Path.Combine(dir.Path, "none"), out var groups);
                Assert.Equal(0, result.Score);
                Assert.Equal(ReturnCodeEnum.IllegalMarkParam, result.RcEnu);
                Assert.Equal("考生文件夹不存在！", result.MarkDetails);
                Assert.Null(groups);
            }
        }

        [Fact]
        public void MissingOrUnreadableScoringFileThrowsScoringFileError()
        {
            using (var dir = new TempDir())
            {
                // Creation fails when the folder holds no scoring file.
                Assert.Throws<ScoringFileErrorException>(() => FileOperationMarkToolFactory.CreateMarkTool(dir.Sub("none"), FileOperationType.Common));
                // An unencrypted q.xml is accepted at creation. The error appears only when the
                // file is read, here by GetFullScore.
                dir.Write("bad/q.xml", ScoringXml);
                var tool = FileOperationMarkToolFactory.CreateMarkTool(Path.Combine(dir.Path, "bad"), FileOperationType.Common);
                Assert.Throws<ScoringFileErrorException>(() => tool.GetFullScore());
            }
        }
    }
}
