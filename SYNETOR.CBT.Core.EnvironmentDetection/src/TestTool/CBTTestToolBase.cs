/*
 * Defines the contract that each test-tool integration fills in, and runs the shared environment
 * check on top of it. Subclasses supply their code, caption, process names, start logic and
 * document-path logic. They may also override the install, compile and pre-scoring hooks; by
 * default the first two succeed and the last only ends the tool's processes. DetectEnvironment
 * runs the install check, then scoring, then compilation, each of the last two only when enabled.
 * It stops at the first failure with a DetEnvFaultException and resolves its files under
 * ClientPathDefine.EnvDetFilesPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.Infrastructure.SupportFunction;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext;
using SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    public abstract class CBTTestToolBase
    {
        /// <summary>
        /// 测试工具大分类代码
        /// </summary>
        /// <returns></returns>
        public abstract string GetCode();
        /// <summary>
        /// 测试工具大分类标题
        /// </summary>
        /// <returns></returns>
        public abstract string GetCaption();
        /// <summary>
        /// 测试工具内部的具体工具命令进程列表
        /// </summary>
        /// <returns></returns>
        public abstract List<string> GetProcessNames();

        #region >>> 核心实现方法

        /// <summary>
        /// 启动测试工具
        /// </summary>
        public abstract void Start(CBTTestToolParameter parameter = null);

        /// <summary>
        /// 检查是否安装必要的软件
        /// </summary>
        /// <param name="installed"></param>
        /// <param name="filePath_start"></param>
        protected internal virtual void VerifyInstall(out bool installed, out string filePath_start)
        {
            // The default reports installed with no start path, so a tool that does not override
            // this passes the install step.
            filePath_start = null;
            installed = true;
        }

        /// <summary>
        /// 更新文件路径
        /// </summary>
        public abstract void UpdateDocPath(CBTTestToolParameter parameter);

        /// <summary>
        /// 编译大分类检查文件（*.cpp）
        /// 编译结果需要判断是否编译成功
        /// </summary>
        protected internal virtual void Compile(string filePath, out bool result, out string detail)
        {
            // The default reports success with no detail, so a tool that does not override this
            // passes the compile step for any path.
            detail = null;
            result = true;
        }

        /// <summary>
        /// 评分
        /// </summary>
        /// <param name="replyPath"></param>
        /// <param name="markstandardPath"></param>
        /// <param name="fileOperationType"></param>
        /// <param name="progress"></param>
        /// <param name="cts"></param>
        /// <returns></returns>
        protected internal virtual FileOperationMarkResult Mark(string replyPath, string markstandardPath, FileOperationType fileOperationType, IProgress<string> progress, CancellationTokenSource cts)
        {
            // The answer path becomes the only document path of a fresh parameter, which is then
            // handed to the pre-scoring hook.
            CBTTestToolParameter parameter = new CBTTestToolParameter();
            parameter.SetSingleDocPath(replyPath);

            // Must run before scoring. By default it kills the tool's processes, so any open
            // instance is ended before the scorer runs.
            InitEnvironmentBeforeMark(parameter);
            List<ScoringPointGroupResult> groupScore;
            // The factory picks a scorer from the standard path and the operation type.
            // IgnoreErrors is set to 0, and the per-group breakdown is discarded so that only the
            // overall result is returned.
            return FileOperationMarkToolFactory.CreateMarkTool(markstandardPath, fileOperationType).Mark(replyPath, new FileOperationMarkOption() { IgnoreErrors = 0 }, progress, cts, out groupScore);
        }
        #endregion

        #region >>> 检测实现方法

        /// <summary>
        /// 检测测试工具环境
        /// </summary>
        /// <param name="options"></param>
        public void DetectEnvironment(EnvDetOptions options)
        {
            // 安装检测
            DetectEnvironment_Install(options);
            // 评分检测
            if (options.MarkEnabled) {DetectEnvironment_Mark(options);}
            // 编译检测
            if (options.CompileEnabled) {DetectEnvironment_Compile(options);}
        }

        /// <summary>
        /// Any exception from the hook becomes a fault that carries only its message. A normal
        /// return with a negative result becomes a separate fault carrying the checked start path,
        /// which may be null.
        /// </summary>
        private void DetectEnvironment_Install(EnvDetOptions options)
        {
            bool installed = false;
            string filePath_start = null;
            try
            {
                VerifyInstall(out installed, out filePath_start);
            }
            catch (System.Exception e)
            {
                throw new DetEnvFaultException("应用程序安装检测异常", e.Message);
            }

            if (!installed)
            {
                throw new DetEnvFaultException("应用程序安装检测未通过", filePath_start);
            }
        }

        private void DetectEnvironment_Mark(EnvDetOptions options)
        {
            // This stays null only if Mark throws, and every catch below rethrows, so r is set by
            // the time the result checks run.
            FileOperationMarkResult r = null;
            try
            {
                // Both paths are relative to the detection folder. For example, EnvDets plus
                // "mark\reply" gives ...\Resources\EnvDets\mark\reply.
                string replyPath = Path.Combine(ClientPathDefine.Instance.EnvDetFilesPath
                    , options.MarkResourceDirPath);
                string markstandardPath = Path.Combine(ClientPathDefine.Instance.EnvDetFilesPath
                    , options.MarkStandardDirPath);
                // The progress sink has no handler and the token source is never cancelled, so the
                // check runs to completion and reports nothing along the way.
                Progress<string> progress = new Progress<string>();
                var cts = new CancellationTokenSource();
                r = Mark(replyPath, markstandardPath, options.MarkFileOperationType, progress, cts);

            }
            catch (ScoringFileErrorException e)
            {
                // This exception is caught before the general case so that its ErrMsg, not a
                // generic message, goes into the fault.
                throw new DetEnvFaultException("应用程序评分检测异常", e.ErrMsg);
            }
            catch (System.Exception e)
            {
                throw new DetEnvFaultException("应用程序评分检测异常", e.Message);
            }

            // Any scorer status other than Normal fails before the score is looked at, and the
            // status name is put into the fault title.
            if (r.RcEnu != ReturnCodeEnum.Normal)
            {
                throw new DetEnvFaultException($"应用程序评分检测未通过({r.RcEnu})", r.MarkDetails);
            }

            // Even a normal run fails unless the score equals the configured full score exactly.
            if (r.RcEnu == ReturnCodeEnum.Normal && options.MarkFullScore != r.Score)
            {
                throw new DetEnvFaultException("应用程序评分检测未通过", r.MarkDetails);
            }
        }

        private void DetectEnvironment_Compile(EnvDetOptions options)
        {
            bool compiled = false;
            string compile_error = null;
            try
            {
                // Three parts are joined: the detection folder, the configured subfolder and the
                // file name.
                string filePath = Path.Combine(ClientPathDefine.Instance.EnvDetFilesPath
                    , options.CompileResourceDirPath, options.CompileResourceFileName);
                Compile(filePath, out compiled, out compile_error);

            }
            catch (System.Exception e)
            {
                throw new DetEnvFaultException("应用程序评分编译检测异常", e.Message);
            }

            // A hook that returns without throwing but reports false produces a fault with the
            // compiler's detail text.
            if (!compiled)
            {
                throw new DetEnvFaultException("应用程序评分编译检测未通过", compile_error);
            }
        }

        #endregion

        #region >>> 重载方法

        #region 更新Office类工具的最近文档

        /// <summary>
        /// The default does nothing, so ResPaths goes unused unless a subclass reads it.
        /// </summary>
        public virtual void UpdateResPath(CBTTestToolParameter parameter) { }

        /// <summary>
        /// 重置最近文档列表
        /// </summary>
        /// <param name="parameter"></param>
        public virtual void ResetRecentFiles(CBTTestToolParameter parameter) { }
        #endregion

        public virtual void InitExamEnvironment() { }

        /// <summary>
        /// This is the hook that Mark calls before scoring. An override that does not call the base
        /// skips the process kill.
        /// </summary>
        public virtual void InitEnvironmentBeforeMark(CBTTestToolParameter parameter)
        {
            this.Terminate();
        }

        /// <summary>
        /// The default returns null, not an empty list, so callers must check for null before
        /// enumerating.
        /// </summary>
        public virtual IList<CBTTestToolParameter> GetCommandInfos()
        {
            return null;
        }
        #endregion

        #region >>> 公用方法

        /// <summary>
        /// 中止进程
        /// </summary>
        public virtual void Terminate()
        {
            // process_kill
            ProcessHelper.KillProcesses(GetProcessNames(), true);
        }
        #endregion
    }
}
