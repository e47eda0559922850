// Stand-in for the maker's basic-operation grader (MsLevel1), which is not part of this repo.
// Each MarkRule checks one fact in the answer folder and reads these attributes:
//   Path       the file or folder, relative to the answer folder ('\' or '/' between parts)
//   EntryType  "File" or "Directory"
//   Exists     "true": it must be there; "false": it must not
//   FullScore  its score; Desc its description
// ScorePointGroup reads FileName and ScorePointDefine reads Name, for the result. Groups score
// as GetMaxScore counts them: an And group its FullScore when all its rules hold, another group
// its best child.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext;
using TALVEVEX.NCRE12Scoring.Ncre12Quest;

namespace SYNETOR.QB.FileOperationItem.Mark.BasicOperAndNet.Ext.XmlParseOfOperNet
{
    public class OperNetQuest : Quest
    {
        private readonly XElement root;

        public OperNetQuest(XElement root)
        {
            this.root = root;
        }

        public override FileOperationMarkResult Mark(string replyPath, string resPath, FileOperationMarkOption option,
            IProgress<string> progress, CancellationTokenSource cts, out List<ScoringPointGroupResult> markResult)
        {
            markResult = new List<ScoringPointGroupResult>();
            double score = 0;
            foreach (var spGroup in root.Elements(XmlScoringResource.ScorePointGroup))
            {
                var groupResult = new ScoringPointGroupResult
                {
                    FileName = (string)spGroup.Attribute("FileName"),
                    ScorePointResults = new List<ScorePointResult>()
                };
                foreach (var spDef in spGroup.Elements(XmlScoringResource.ScorePointDefine))
                {
                    cts.Token.ThrowIfCancellationRequested();
                    var ruleResults = new List<MarkRuleResult>();
                    score += MarkElement(spDef.Elements(XmlScoringResource.MarkRuleGroup).First(), replyPath, ruleResults);
                    groupResult.ScorePointResults.Add(new ScorePointResult { Name = (string)spDef.Attribute("Name"), MarkRuleResults = ruleResults });
                    progress.Report((string)spDef.Attribute("Name"));
                }
                markResult.Add(groupResult);
            }

            return new FileOperationMarkResult { Score = Math.Round(score, 2), RcEnu = ReturnCodeEnum.Normal, MarkDetails = "评分完成" };
        }

        private double MarkElement(XElement xe, string replyPath, List<MarkRuleResult> ruleResults)
        {
            var rules = xe.DescendantsAndSelf(XmlScoringResource.MarkRule).ToList();
            if (rules.Count == 1)
            {
                var fullScore = (double)rules[0].Attribute(XmlScoringResource.FullScore);
                var score = Holds(rules[0], replyPath) ? fullScore : 0;
                ruleResults.Add(new MarkRuleResult { Desc = (string)rules[0].Attribute("Desc"), FullScore = fullScore, Score = score });
                return score;
            }

            var childScores = xe.Elements().Select(child => MarkElement(child, replyPath, ruleResults)).ToList();
            if ("And".Equals((string)xe.Attribute(XmlScoringResource.LogicOper), StringComparison.OrdinalIgnoreCase))
            {
                return rules.All(rule => Holds(rule, replyPath)) ? (double)xe.Attribute(XmlScoringResource.FullScore) : 0;
            }

            return childScores.DefaultIfEmpty(0).Max();
        }

        private static bool Holds(XElement rule, string replyPath)
        {
            var path = Path.Combine(replyPath, ((string)rule.Attribute("Path")).Replace('\\', '/'));
            var exists = IsDirectory(rule) ? Directory.Exists(path) : File.Exists(path);
            return exists == (bool)rule.Attribute("Exists");
        }

        private static bool IsDirectory(XElement rule)
        {
            return "Directory".Equals((string)rule.Attribute("EntryType"), StringComparison.OrdinalIgnoreCase);
        }

        public override List<DetermineFileEntry> GetReplyStateDetermineFiles()
        {
            return GetRuleEntries();
        }

        public override List<DetermineFileEntry> GetMarkDetermineFiles()
        {
            return GetRuleEntries();
        }

        private List<DetermineFileEntry> GetRuleEntries()
        {
            return root.Descendants(XmlScoringResource.MarkRule).Select(rule => new DetermineFileEntry
            {
                FileEntryType = IsDirectory(rule) ? DetermineFileEntry.EntryType.Directory : DetermineFileEntry.EntryType.File,
                FullName = (string)rule.Attribute("Path")
            }).ToList();
        }
    }
}
