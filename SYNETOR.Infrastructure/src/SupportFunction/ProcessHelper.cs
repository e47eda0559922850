/*
 * Starts processes without the shell, optionally feeding standard input and collecting output. It
 * also finds or kills running processes by a name that may carry an extension. ExecuteEx returns
 * at once unless WaitForExit is set. With it, ExecuteEx drains both output streams, waits, and
 * reports Success as exit code 0.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SYNETOR.Infrastructure.SupportFunction
{
    /// <summary>
    /// 进程的启动、查找与结束；进程名按工具给出的形式（"notepad.exe"）
    /// </summary>
    public static class ProcessHelper
    {
        public static void ExecuteWithNotWait(string file)
        {
            ExecuteWithNotWait(file, null);
        }

        public static void ExecuteWithNotWait(string file, string args)
        {
            Process.Start(new ProcessStartInfo(file, args ?? string.Empty) { UseShellExecute = false });
        }

        /// <summary>
        /// 执行 file；workingDirectory 为 null 时用当前目录，input 为 null 时不写标准输入。
        /// 带 WaitForExit 时等待结束，Info 为其标准输出与错误输出。
        /// </summary>
        public static ProcessResult ExecuteEx(string file, string args, string workingDirectory, string input, ProcessOption option)
        {
            var startInfo = new ProcessStartInfo(file, args ?? string.Empty)
            {
                UseShellExecute = false,
                WorkingDirectory = workingDirectory ?? string.Empty,
                RedirectStandardInput = input != null,
                RedirectStandardOutput = option.HasFlag(ProcessOption.WaitForExit),
                RedirectStandardError = option.HasFlag(ProcessOption.WaitForExit)
            };
            using (var process = Process.Start(startInfo))
            {
                if (input != null)
                {
                    process.StandardInput.Write(input);
                    // Closing stdin sends end-of-file, so a child that reads until EOF can finish.
                    process.StandardInput.Close();
                }

                if (!option.HasFlag(ProcessOption.WaitForExit))
                {
                    // Here Success only means the process started; no output was redirected.
                    return new ProcessResult { Success = true, Info = string.Empty };
                }

                // Stderr drains asynchronously while stdout is read; reading them one after the
                // other could hang if the child fills the unread pipe.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Info is stdout followed directly by stderr, with no separator.
                return new ProcessResult { Success = process.ExitCode == 0, Info = output + error.Result };
            }
        }

        public static bool ExitsProcess(string name)
        {
            return GetProcesses(name).Length > 0;
        }

        /// <summary>
        /// 结束各名称的全部进程；waitForExit 为 true 时等到它们退出
        /// </summary>
        public static void KillProcesses(List<string> names, bool waitForExit)
        {
            foreach (var name in names)
            {
                foreach (var process in GetProcesses(name))
                {
                    try
                    {
                        // Kill or WaitForExit throws InvalidOperationException for a process that
                        // exited after listing; catching it keeps the loop going.
                        process.Kill();
                        if (waitForExit)
                        {
                            process.WaitForExit();
                        }
                    }
                    catch (System.InvalidOperationException)
                    {
                        // 进程已退出
                    }
                }
            }
        }

        private static Process[] GetProcesses(string name)
        {
            // GetProcessesByName wants no extension, so "notepad.exe" becomes "notepad".
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name));
        }
    }
}
