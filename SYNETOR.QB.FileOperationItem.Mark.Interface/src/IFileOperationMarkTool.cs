/*
 * Declares the contract for a file-operation marking tool. Mark scores the answer at a path under
 * the given options, reports progress as strings, and receives a cancellation source. It returns
 * an overall result and passes per-group details out through markResult. The other members supply
 * the lists of files used to determine reply state and marks, check material and mark data, and
 * give the full score without reading file data.
 */
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SYNETOR.QB.FileOperationItem.Mark.Interface.Ext
{
    public interface IFileOperationMarkTool
    {
        /// <summary>
        /// The groups in markResult carry their own totals, computed from their scoring points and
        /// rounded to two decimals.
        /// </summary>
        FileOperationMarkResult Mark(string replyPath, FileOperationMarkOption option,
           IProgress<string> progress, CancellationTokenSource cts, out List<ScoringPointGroupResult> markResult);

        /// <summary>
        /// 获取作答状态文件列表
        /// </summary>
        /// <returns>作答状态文件列表</returns>
        List<DetermineFileEntry> GetReplyStateDetermineFiles();

        /// <summary>
        /// 获取判分文件列表
        /// </summary>
        /// <returns>判分文件列表</returns>
        List<DetermineFileEntry> GetMarkDetermineFiles();

        /// <summary>
        /// 检查数据(输出所有异常数据)
        /// </summary>
        /// <param name="materialFile">素材数据包中的文件(包括子数据包，即素材文件全集)</param>
        /// <param name="markFiles">用于判分的文件列表</param>
        /// <param name="fileOperationType">文件操作类型</param>
        void CheckData(FileData materialFile, List<FileData> markFiles, FileOperationType fileOperationType);

        /// <summary>
        /// 获取满分(无需文件数据)
        /// </summary>
        /// <returns></returns>
        double GetFullScore();
    }
}
