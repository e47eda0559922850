/*
 * Scores an answer folder either through a reflection-loaded PS scorer or through a Quest object
 * built by reflection from a scoring XML document. Subclasses decide where the scoring resources
 * come from by way of Initialize and the abstract XML accessors, and they can hook PrepHandleMkRes
 * and PostHandleMkRes around each Mark call. ScoringResPath, ScoringXml and FileOperType are
 * shared state that Initialize must set before Mark, GetFullScore or the determine-file queries
 * are used. For non-PS types, the root's subject-type and version attributes pick a parser
 * assembly beside this one, and its ParseXml returns the Quest that does the marking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext;
using TALVEVEX.NCRE12Scoring.Log;

namespace SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl
{
    public abstract class AbstractFileOperMarkToolImpl : IFileOperationMarkTool
    {
        private ILogger log = LoggerClient.GetLogger("SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl.AbstractFileOperMarkToolImpl");

        /// <summary>
        /// Directory that holds the scoring resources; it is passed to the quest's Mark, and for PS
        /// it is joined with ScoringXml to build the scoring file path.
        /// </summary>
        protected string ScoringResPath = string.Empty;

        /// <summary>
        /// Scoring file identifier set by Initialize: a file path in the file-based subclass, and a
        /// dictionary key in the byte-based one.
        /// </summary>
        protected string ScoringXml = string.Empty;

        /// <summary>
        /// Chooses between the PS branch and the XML-parser branch in Mark, GetDetFiles and
        /// GetFullScore.
        /// </summary>
        protected FileOperationType FileOperType;

        protected AbstractFileOperMarkToolImpl()
        {
        }

        public abstract void Initialize(string directory, FileOperationType fileOperationType);

        public abstract void Initialize(string directory, string xmlScoringFile, FileOperationType fileOperationType);

        public abstract void Initialize(string directory, FileOperationType fileOperationType, Dictionary<string, byte[]> dicMarkResources, MarkTypeEnum mkEnu = MarkTypeEnum.JustWriteLocal);

        public FileOperationMarkResult Mark(string replyPath, FileOperationMarkOption option, IProgress<string> progress, CancellationTokenSource cts, out List<ScoringPointGroupResult> markResult)
        {
            // The out value is cleared first so the early return below still leaves it defined; a
            // null progress or cts is replaced with a no-op reporter or a fresh source, so the
            // scorers never receive null.
            markResult = null;
            if (progress == null)
            {
                progress = new Progress<string>(e => { });
            }

            if (cts == null)
            {
                cts = new CancellationTokenSource();
            }

            // Runs before the folder check, so a subclass that writes resources here writes them
            // even when the method then returns IllegalMarkParam, and in that case PostHandleMkRes
            // is not reached.
            PrepHandleMkRes();

            log.Debug("考生文件夹路径为：'" + replyPath + "'");
            // A missing answer folder gives a zero-score result with IllegalMarkParam instead of
            // an exception.
            if (!Directory.Exists(replyPath))
            {
                return new FileOperationMarkResult
                {
                    Score = 0,
                    RcEnu = ReturnCodeEnum.IllegalMarkParam,
                    MarkDetails = "考生文件夹不存在！"
                };
            }

            SimulateMarking();

            // PS goes to CallPhotoshopScoring, which does not receive option, progress or cts;
            // every other type parses the XML and lets the resulting Quest mark.
            var fileOperationMarkResult = FileOperType == FileOperationType.PS ?
                CallPhotoshopScoring(replyPath, out markResult) :
                CallNcre12Scoring(replyPath, option, progress, cts, out markResult);

            // Reached only when scoring returns normally; an exception from either scorer
            // propagates past this step.
            PostHandleMkRes();

            return fileOperationMarkResult;
        }

        private void SimulateMarking()
        {
        }

        /// <summary>
        /// 评分前的准备活动
        /// </summary>
        protected virtual void PrepHandleMkRes()
        {
        }

        /// <summary>
        /// 评分后的收尾工作
        /// </summary>
        protected virtual void PostHandleMkRes()
        {
        }

        public List<DetermineFileEntry> GetReplyStateDetermineFiles()
        {
            return GetDetFiles();
        }

        public List<DetermineFileEntry> GetMarkDetermineFiles()
        {
            return GetDetFiles(1);
        }

        /// <summary>
        /// nType 0 selects the reply-state list and any other value the mark list; for PS, nType is
        /// ignored and the target file is read from the PS config.
        /// </summary>
        private List<DetermineFileEntry> GetDetFiles(int nType = 0)
        {
            if (FileOperType == FileOperationType.PS)
            {
                return GetPsDetFiles();
            }

            // The scoring XML is parsed again on every call; no Quest is kept between calls.
            var quest = ParseQuestFromMarkXmlFile(GetXmlDocFromMarkFileOnly());

            return nType == 0 ? quest.GetReplyStateDetermineFiles() : quest.GetMarkDetermineFiles();
        }

        /// <summary>
        /// The base version treats ScoringXml as a file path; the byte-based subclass overrides it
        /// to read from memory.
        /// </summary>
        protected virtual List<DetermineFileEntry> GetPsDetFiles()
        {
            return MarkImplUtils.GetPsTargetFile(ScoringXml);
        }

        private TALVEVEX.NCRE12Scoring.Ncre12Quest.Quest ParseQuestFromMarkXmlFile(XmlDocument xmlDoc)
        {
            // If the root node is absent, xmlNode is null and reading its attributes throws.
            var xmlNode = xmlDoc.SelectSingleNode(XmlScoringResource.RootNodeName);
            var subjectType = ((XmlElement)xmlNode).GetAttribute(XmlScoringResource.SubjectType);
            var version = ((XmlElement)xmlNode).GetAttribute(XmlScoringResource.Version);
            log.Debug("评分试题科目类型为：'" + subjectType + "'");

            log.Debug("开始解析资源文件：'" + ScoringXml + "'");

            // A null result means no parser produced a Quest, which is turned into
            // IllegalMarkParamException below.
            var quest = GetQuestBySubject(xmlDoc, subjectType, version);
            if (quest == null)
            {
                throw new IllegalMarkParamException("", "初始化试题对象时出错，详细信息请查看日志！");
            }

            return quest;
        }

        /// <summary>
        /// Maps the subject type, compared case-insensitively, to a parser assembly file and a type
        /// name; only the first subject branch also checks the version, with "2.0" selecting a
        /// different assembly.
        /// </summary>
        private TALVEVEX.NCRE12Scoring.Ncre12Quest.Quest GetQuestBySubject(XmlDocument xmlDoc, string subjectType, string version)
        {
            // Second argument to ParseXml, fixed at 0 for every subject.
            const int ignoreErrors = 0;

            // There is no default branch: an unmatched subject leaves both names empty.
            string fileName = "";
            string fullName = "";
            if ("MsOffice".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                if ("2.0".Equals(version, StringComparison.OrdinalIgnoreCase))
                {
                    fileName = "SYNETOR.QB.FileOperationItem.Mark.MsOfficeVer2.dll";
                    fullName = "TALVEVEX.NCRE12Scoring.MsOfficeVer2.QuestXmlParse.OfficeQuestParseXml";
                }
                else
                {
                    fileName = "SYNETOR.QB.FileOperationItem.Mark.MsOffice.Ext.dll";
                    fullName = "SYNETOR.QB.FileOperationItem.Mark.MsOffice.Ext.OfficeParseQuestScoreXml";
                }
            }
            else if ("KsOffice".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                fileName = "SYNETOR.QB.FileOperationItem.Mark.KsOffice.dll";
                fullName = "TALVEVEX.NCRE12Scoring.KsOffice.QuestXmlParse.KsOfficeParseQuestScoreXml";
            }
            else if (
                "C".Equals(subjectType, StringComparison.OrdinalIgnoreCase)
                || "Java".Equals(subjectType, StringComparison.OrdinalIgnoreCase)
                || "CPlus2".Equals(subjectType, StringComparison.OrdinalIgnoreCase)
                || "Web".Equals(subjectType, StringComparison.OrdinalIgnoreCase)
                || "VB".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                // The five programming subjects above share this one parser assembly.
                fileName = "SYNETOR.QB.FileOperationItem.Mark.Programming.dll";
                fullName = "TALVEVEX.NCRE12Scoring.Programming.XmlParseOfProg.ProgParseQuestScoreXml";
            }
            else if ("Access".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                fileName = "SYNETOR.QB.FileOperationItem.Mark.Access.dll";
                fullName = "TALVEVEX.NCRE12Scoring.Access.XmlParseOfAccess.AccessParseQuestScoreXml";
            }
            else if ("MySQL".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                fileName = "SYNETOR.QB.FileOperationItem.Mark.MySQL.dll";
                fullName = "TALVEVEX.NCRE12Scoring.MySQL.XmlParseOfMySQL.MySQLParseQuestScoreXml";
            }
            else if ("Vfp".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                fileName = "SYNETOR.QB.FileOperationItem.Mark.VisualFoxPro.dll";
                fullName = "TALVEVEX.NCRE12Scoring.VisualFoxPro.XmlParseOfVfp.VfpParseQuestScoreXml";
            }
            else if ("MsLevel1".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                fileName = "SYNETOR.QB.FileOperationItem.Mark.BasicOperAndNet.Ext.dll";
                fullName = "SYNETOR.QB.FileOperationItem.Mark.BasicOperAndNet.Ext.XmlParseOfOperNet.OperNetParseQuestScoreXml";
            }
            else if ("Python".Equals(subjectType, StringComparison.OrdinalIgnoreCase))
            {
                fileName = "SYNETOR.QB.FileOperationItem.Mark.Python.dll";
                fullName = "TALVEVEX.NCRE12Scoring.Python.XmlParseOfPython.PythonParseQuestScoreXml";
            }

            // Parser assemblies are looked up in the directory of this executing assembly; if the
            // directory name is null, InvalidOperationException is raised.
            var location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            var dllFile = Path.Combine(Path.GetDirectoryName(location) ?? throw new InvalidOperationException(), fileName);
            var asm = System.Reflection.Assembly.LoadFrom(dllFile);
            var instType = asm.GetType(fullName);
            // The parser type needs a public parameterless constructor.
            var instance = Activator.CreateInstance(instType);
            var method = instType.GetMethod("ParseXml");
            // If the type has no ParseXml method, or its result is not a Quest, the method returns
            // null and the caller throws.
            return method?.Invoke(instance, new object[] { xmlDoc, ignoreErrors }) as TALVEVEX.NCRE12Scoring.Ncre12Quest.Quest;
        }

        public void CheckData(FileData materialFile, List<FileData> markFiles,
            FileOperationType fileOperationType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// PS returns the fixed value -1 without reading any XML; other types sum the maxima of the
        /// scoring tree.
        /// </summary>
        public double GetFullScore()
        {
            if (FileOperType == FileOperationType.PS)
            {
                return -1;
            }
            
            return GetFullScoreByParsing();
        }

        /// <summary>
        /// Walks each score-point group and definition, takes only the first rule group of each
        /// definition and adds its maximum; for example, definitions worth 2.5 and 3.333 sum to
        /// 5.833, which rounds to 5.83. A definition with no rule group passes null to GetMaxScore.
        /// </summary>
        protected double GetFullScoreByParsing()
        {
            double fullSocre = 0;
            foreach (var spGroup in GetMarkFileXElement().Elements(XmlScoringResource.ScorePointGroup))
            {
                foreach (var spDef in spGroup.Elements(XmlScoringResource.ScorePointDefine))
                {
                    var ruleGroup = spDef.Elements(XmlScoringResource.MarkRuleGroup).FirstOrDefault();
                    fullSocre += GetMaxScore(ruleGroup);
                }
            }

            return Math.Round(fullSocre, 2);
        }

        /// <summary>
        /// Recursive maximum over a rule tree: a leaf rule gives its full-score attribute, a node
        /// with exactly one descendant rule gives that rule's score, an And node gives its own
        /// full-score attribute, and any other operator takes the largest child maximum; for
        /// example, an Or node with children worth 2 and 3 yields 3.
        /// </summary>
        protected double GetMaxScore(XElement xe)
        {
            double fullSocre;
            if (xe.Name == XmlScoringResource.MarkRule)
            {
                fullSocre = Convert.ToDouble(xe.Attribute(XmlScoringResource.FullScore).Value);
            }
            else
            if (xe.Descendants(XmlScoringResource.MarkRule).Count() == 1)
            {
                fullSocre = Convert.ToDouble(xe.Descendants(XmlScoringResource.MarkRule)
                    .FirstOrDefault().Attribute(XmlScoringResource.FullScore).Value);
            }
            else
            {
                // Nodes with zero or several descendant rules must carry the LogicOper attribute,
                // otherwise .Value is read on null.
                var logicOper = xe.Attribute(XmlScoringResource.LogicOper).Value;
                if ("And".Equals(logicOper, StringComparison.OrdinalIgnoreCase))
                {
                    fullSocre = Convert.ToDouble(xe.Attribute(XmlScoringResource.FullScore).Value);
                }
                else
                {
                    // With this starting value, a non-And node that has no element children
                    // returns -999.
                    double maxFullSocre = -999;
                    foreach (var item in xe.Elements())
                    {
                        var mxScore = GetMaxScore(item);
                        if (maxFullSocre < mxScore)
                        {
                            maxFullSocre = mxScore;
                        }
                    }

                    fullSocre = maxFullSocre;
                }
            }

            return fullSocre;
        }

        /// <summary>
        /// Loads the PS quest type by reflection from the assembly directory and marks with its own
        /// progress and cancellation source and IgnoreErrors = 1. The scoring file path is
        /// ScoringXml combined with ScoringResPath, so PS needs that file on disk.
        /// </summary>
        protected virtual FileOperationMarkResult CallPhotoshopScoring(string kswjj, out List<ScoringPointGroupResult> markResult)
        {
            markResult = null;
            var fileName = "SYNETOR.QB.FileOperationItem.Mark.AdbPhotoshop.dll";
            var fullName = "TALVEVEX.NCRE12Scoring.AdbPhotoshop.AdbPhotoshopCommon.AdbPhotoshopQuest";

            var questAdbP = System.Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(
                    Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), fileName))
                .GetType(fullName)) as TALVEVEX.NCRE12Scoring.Ncre12Quest.Quest;
            var progress = new Progress<string>();
            var cancellationToken = new CancellationTokenSource();
            var scoringXmlFile = Path.Combine(ScoringResPath, ScoringXml);
            return questAdbP.Mark(kswjj, scoringXmlFile, new FileOperationMarkOption { IgnoreErrors = 1 }, progress, cancellationToken, out markResult);
        }

        /// <summary>
        /// Builds a fresh Quest and lets it mark the answer folder against ScoringResPath, passing
        /// on the caller's option, progress and cancellation source.
        /// </summary>
        private FileOperationMarkResult CallNcre12Scoring(string kswjj, FileOperationMarkOption option, IProgress<string> progress, CancellationTokenSource cts, out List<ScoringPointGroupResult> markResult)
        {
            var quest = ParseQuestFromMarkXmlFile(GetXmlDocFromMarkFileOnly());
            
            log.Debug("开始评分......");
            var fileOperationMarkResult = quest.Mark(kswjj, ScoringResPath, option, progress, cts, out markResult);
            log.Debug("评分完成!");

            return fileOperationMarkResult;
        }

        /// <summary>
        /// Must return the scoring XML as a DOM; it is used for parsing the Quest and listing
        /// determine files.
        /// </summary>
        protected abstract XmlDocument GetXmlDocFromMarkFileOnly();

        /// <summary>
        /// Must return the scoring XML root as an XElement; it is used only for the full-score sum.
        /// </summary>
        protected abstract XElement GetMarkFileXElement();

        protected abstract XmlDocument GetXmlDocFromMarkFile();
    }
}
