/*
 * Static entry points that build and initialize a mark tool in one call: the two path-based
 * overloads return the file-based tool, and the dictionary overload returns the in-memory tool.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext;
using TALVEVEX.NCRE12Scoring.CommonUtils;

namespace SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl
{
    public class FileOperationMarkToolFactory
    {
        public static IFileOperationMarkTool CreateMarkTool(string directory, FileOperationType fileOperationType)
        {
            var fomt = new FileOperMarkToolForTestImpl();
            fomt.Initialize(directory, fileOperationType);
            return fomt;
        }

        /// <summary>
        /// Encrypts the given plain scoring file into the system temp folder under the same file
        /// name and hands that full path to the file-based tool, which decrypts it on each read;
        /// directory still serves as ScoringResPath.
        /// </summary>
        public static IFileOperationMarkTool CreateMarkTool(string directory, string file, FileOperationType fileOperationType)
        {
            var tempDir = Path.GetTempPath();
            var nfile = Path.Combine(tempDir, Path.GetFileName(file));
            SysUtils.EncryptOfNcreScoringXmlFile(file, tempDir, Path.GetFileName(file));
            var fomt = new FileOperMarkToolForTestImpl();
            fomt.Initialize(directory, nfile, fileOperationType);
            return fomt;
        }

        public static IFileOperationMarkTool CreateMarkTool(string directory, FileOperationType fileOperationType, Dictionary<string, byte[]> dicMarkResources, MarkTypeEnum mkEnu = MarkTypeEnum.JustWriteLocal)
        {
            var fomt = new FileOperMarkToolImpl();
            fomt.Initialize(directory, fileOperationType, dicMarkResources, mkEnu);
            return fomt;
        }
    }
}
