/*
 * Mark tool backed by a scoring file on disk: every read decrypts that file through SysUtils into
 * a new XmlDocument, so nothing is cached between calls. Only the two path-based Initialize
 * overloads work; the dictionary overload throws NotSupportedException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext;
using TALVEVEX.NCRE12Scoring.CommonUtils;
using TALVEVEX.NCRE12Scoring.Log;

namespace SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl
{
    public class FileOperMarkToolForTestImpl : AbstractFileOperMarkToolImpl
    {
        private ILogger log = LoggerClient.GetLogger("FileOperMarkToolForTestImpl");

        public static IFileOperationMarkTool CreateMarkTool()
        {
            return new FileOperMarkToolForTestImpl();
        }

        public override void Initialize(string directory, FileOperationType fileOperationType)
        {
            ScoringResPath = directory;
            FileOperType = fileOperationType;

            // The file name comes from ScoringXmlFileUtils for this directory and type; unlike the
            // next overload, its existence is not checked here.
            ScoringXml = ScoringXmlFileUtils.GetScoringXml(directory, fileOperationType);
            log.Debug($"评分资源文件为：'{ScoringXml}'");
        }

        public override void Initialize(string directory, string xmlScoringFile, FileOperationType fileOperationType)
        {
            ScoringResPath = directory;
            FileOperType = fileOperationType;
            // If xmlScoringFile is rooted, Path.Combine returns it unchanged and ignores
            // directory, which is how the factory's temp-folder path gets through.
            ScoringXml = Path.Combine(directory, xmlScoringFile);
            if (!File.Exists(ScoringXml))
            {
                throw new IllegalMarkParamException("", "指定的评分文件不存在！");
            }
            log.Debug($"评分资源文件为：'{ScoringXml}'");
        }

        public override void Initialize(string directory, FileOperationType fileOperationType, System.Collections.Generic.Dictionary<string, byte[]> dicMarkResources,
            MarkTypeEnum mkEnu = MarkTypeEnum.JustWriteLocal)
        {
            throw new NotSupportedException();
        }

        protected override XmlDocument GetXmlDocFromMarkFileOnly()
        {
            return GetXmlDocFromFile();
        }

        protected override XElement GetMarkFileXElement()
        {
            // Reads the decrypted root's subtree into an XElement, so the full-score walk starts
            // at the root element itself.
            return XElement.Load(GetXmlDocFromFile().DocumentElement.CreateNavigator().ReadSubtree());
        }

        protected override XmlDocument GetXmlDocFromMarkFile()
        {
            return GetXmlDocFromFile();
        }

        private XmlDocument GetXmlDocFromFile()
        {
            return SysUtils.DecryptOfNcreScoringXmlFile(ScoringXml, 0);
        }
    }
}
