/*
 * Abstract base for one question's grader. Mark grades the answer folder against a scoring
 * resource, reports progress, and can be cancelled through cts. It returns the overall result and
 * fills markResult with per-group details. The other two methods list the files and folders that
 * matter for answer state and for grading.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext;

namespace TALVEVEX.NCRE12Scoring.Ncre12Quest
{
    /// <summary>
    /// 一道试题的评分对象，由各科目的评分程序集解析评分文件得到
    /// </summary>
    public abstract class Quest
    {
        public abstract FileOperationMarkResult Mark(string replyPath, string resPath, FileOperationMarkOption option,
            IProgress<string> progress, CancellationTokenSource cts, out List<ScoringPointGroupResult> markResult);

        public abstract List<DetermineFileEntry> GetReplyStateDetermineFiles();

        public abstract List<DetermineFileEntry> GetMarkDetermineFiles();
    }
}
