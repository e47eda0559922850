// Stand-in for the maker's Photoshop grader, which compares Photoshop documents and is not part
// of this repo. It reads the scoring .ini: the first line that starts with "/" and holds a .psd
// token names the target (read as MarkImplUtils reads it, e.g. "/save result.psd"), and the line
// "FullScore=<number>" gives the full score. The answer gets the full score when the target is in
// the answer folder and starts with the PSD signature "8BPS", else 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext;
using TALVEVEX.NCRE12Scoring.CommonUtils;
using TALVEVEX.NCRE12Scoring.Ncre12Quest;

namespace TALVEVEX.NCRE12Scoring.AdbPhotoshop.AdbPhotoshopCommon
{
    public class AdbPhotoshopQuest : Quest
    {
        private const string FullScoreKey = "FullScore=";

        public override FileOperationMarkResult Mark(string replyPath, string resPath, FileOperationMarkOption option,
            IProgress<string> progress, CancellationTokenSource cts, out List<ScoringPointGroupResult> markResult)
        {
            var target = MarkImplUtils.GetPsTargetFile(resPath).First().FullName;
            var fullScore = double.Parse(ReadFileUtils.ReadFileStringList(resPath)
                .First(line => line.Trim().StartsWith(FullScoreKey)).Trim().Substring(FullScoreKey.Length), CultureInfo.InvariantCulture);
            var score = IsPsd(Path.Combine(replyPath, target)) ? fullScore : 0;

            markResult = new List<ScoringPointGroupResult>
            {
                new ScoringPointGroupResult
                {
                    FileName = target,
                    ScorePointResults = new List<ScorePointResult>
                    {
                        new ScorePointResult
                        {
                            Name = target,
                            MarkRuleResults = new List<MarkRuleResult> { new MarkRuleResult { Desc = target, FullScore = fullScore, Score = score } }
                        }
                    }
                }
            };
            return new FileOperationMarkResult { Score = score, RcEnu = ReturnCodeEnum.Normal, MarkDetails = "评分完成" };
        }

        private static bool IsPsd(string file)
        {
            if (!File.Exists(file))
            {
                return false;
            }

            var signature = new byte[4];
            using (var stream = File.OpenRead(file))
            {
                return stream.Read(signature, 0, 4) == 4 && Encoding.ASCII.GetString(signature) == "8BPS";
            }
        }

        public override List<DetermineFileEntry> GetReplyStateDetermineFiles()
        {
            throw new NotSupportedException();
        }

        public override List<DetermineFileEntry> GetMarkDetermineFiles()
        {
            throw new NotSupportedException();
        }
    }
}
