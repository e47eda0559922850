/*
 * Mark tool whose scoring resources arrive in memory as a name-to-bytes dictionary. Initialize
 * picks the scoring file key, then, depending on MarkTypeEnum and the PS type, either writes the
 * resources to the directory once at setup or writes them before every Mark and deletes the
 * directory's files afterwards. For non-PS types the XML is always read straight from the bytes,
 * so in per-mark mode the XML resources are never written to disk. Only the dictionary overload of
 * Initialize is supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext;
using TALVEVEX.NCRE12Scoring.CommonUtils;
using TALVEVEX.NCRE12Scoring.Log;

namespace SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl
{
    public class FileOperMarkToolImpl : AbstractFileOperMarkToolImpl
    {
        private ILogger log = LoggerClient.GetLogger("SYNETOR.QB.FileOperationItem.Mark.MarkInfImpl.FileOperMarkToolImpl");

        /// <summary>
        /// Keys are file names relative to ScoringResPath; values are the file contents.
        /// </summary>
        private Dictionary<string, byte[]> DicMarkResources;

        /// <summary>
        /// JustWriteLocal means write before each Mark and clear afterwards; any other value writes
        /// once during Initialize.
        /// </summary>
        private MarkTypeEnum MkTypeEnum = MarkTypeEnum.JustWriteLocal;

        public static IFileOperationMarkTool CreateMarkTool()
        {
            return new FileOperMarkToolImpl();
        }

        public override void Initialize(string directory, FileOperationType fileOperationType)
        {
            throw new NotSupportedException();
        }

        public override void Initialize(string directory, string xmlScoringFile, FileOperationType fileOperationType)
        {
            throw new NotSupportedException();
        }

        public override void Initialize(string directory, FileOperationType fileOperationType, System.Collections.Generic.Dictionary<string, byte[]> dicMarkResources,
            MarkTypeEnum mkEnu = MarkTypeEnum.JustWriteLocal)
        {
            // The directory is created before any validation, so it exists even if Initialize then
            // throws.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            ScoringResPath = directory;
            FileOperType = fileOperationType;
            DicMarkResources = dicMarkResources;
            MkTypeEnum = mkEnu;

            // A null dictionary makes Count() throw ArgumentNullException instead of
            // IllegalMarkParam.
            if (DicMarkResources.Count() < 1)
            {
                throw new IllegalMarkParamException("", "评分资源为空！");
            }

            // Takes the first key in dictionary enumeration order that ends in .ini for PS or .xml
            // otherwise; when there are several candidates, that order decides which one wins.
            foreach (var key in DicMarkResources.Keys)
            {
                if ((FileOperType == FileOperationType.PS) && (key.EndsWith(".ini", StringComparison.OrdinalIgnoreCase)))
                {
                    ScoringXml = key;
                    break;
                }

                if ((FileOperType != FileOperationType.PS) && (key.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
                {
                    ScoringXml = key;
                    break;
                }
            }

            // No matching key leaves ScoringXml blank and raises IllegalMarkParam.
            if (string.IsNullOrWhiteSpace(ScoringXml))
            {
                throw new IllegalMarkParamException("", "评分文件未找到!");
            }

            // PS resources are always written at setup because the PS scorer reads its config from
            // disk; other types are written now only in the non-JustWriteLocal modes.
            if ((mkEnu != MarkTypeEnum.JustWriteLocal) || (FileOperType == FileOperationType.PS))
            {
                SaveMarkRes();
            }

            log.Debug($"评分资源文件名为：'{ScoringXml}'");
        }

        protected override XmlDocument GetXmlDocFromMarkFileOnly()
        {
            return GetXmlDocFromBytes();
        }

        protected override XElement GetMarkFileXElement()
        {
            return XElement.Load(GetXmlDocFromBytes().DocumentElement.CreateNavigator().ReadSubtree());
        }

        protected override XmlDocument GetXmlDocFromMarkFile()
        {
            return GetXmlDocFromBytes();
        }

        private XmlDocument GetXmlDocFromBytes()
        {
            // Throws KeyNotFoundException if ScoringXml is not a key; a null XmlResolver keeps the
            // load from resolving external resources.
            var bytes = DicMarkResources[ScoringXml];
            var xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.Load(new MemoryStream(bytes));
            return xmlDoc;
        }

        protected override void PrepHandleMkRes()
        {
            if (MkTypeEnum == MarkTypeEnum.JustWriteLocal)
            {
                SaveMarkRes();
            }
        }

        protected override void PostHandleMkRes()
        {
            if (MkTypeEnum == MarkTypeEnum.JustWriteLocal)
            {
                ClearLocalRes();
            }
        }

        protected override List<DetermineFileEntry> GetPsDetFiles()
        {
            // Reads the PS config from memory, so it still works after ClearLocalRes has removed
            // the files.
            return MarkImplUtils.GetPsTargetBytes(DicMarkResources[ScoringXml]);
        }

        /// <summary>
        /// In JustWriteLocal mode, non-PS .xml entries are skipped because they are parsed from
        /// memory; every other entry is written under ScoringResPath.
        /// </summary>
        private void SaveMarkRes()
        {
            foreach (KeyValuePair<string, byte[]> entry in DicMarkResources)
            {
                if (MkTypeEnum == MarkTypeEnum.JustWriteLocal)
                {
                    if (FileOperType != FileOperationType.PS && entry.Key.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }
                var fullName = GetResFullName(entry.Key);
                SaveFileToLocal(fullName, entry.Value);
            }
        }

        /// <summary>
        /// Resolves the key against ScoringResPath, or the current directory if that is empty, and
        /// rejects any result outside that base; for example, base C:\res with key ..\x.ini
        /// resolves to C:\x.ini and throws.
        /// </summary>
        private string GetResFullName(string key)
        {
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(ScoringResPath) ? "." : ScoringResPath);
            var basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            var fullName = Path.GetFullPath(Path.Combine(baseDir, key));
            if (!fullName.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new IllegalMarkParamException("", "评分资源文件名非法！");
            }

            return fullName;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file; any subdirectory named in the key must
        /// already exist.
        /// </summary>
        private void SaveFileToLocal(string fileFullName, byte[] fileBytes)
        {
            using (var fileStream = new FileStream(fileFullName, FileMode.Create, System.IO.FileAccess.Write))
            {
                fileStream.Write(fileBytes, 0, fileBytes.Length);
            }
        }

        /// <summary>
        /// Deletes only the top-level files of ScoringResPath, including files that did not come
        /// from the dictionary; subdirectories stay, and the first failed delete ends the loop and
        /// is only logged.
        /// </summary>
        private void ClearLocalRes()
        {
            if (Directory.Exists(ScoringResPath))
            {
                try
                {
                    var di = new DirectoryInfo(ScoringResPath);
                    foreach (var fi in di.GetFiles())
                    {
                        fi.Delete();
                    }
                }
                catch (Exception e)
                {
                    log.Debug("删除评分资源出错：" + e.Message);
                }
            }
        }
    }
}
