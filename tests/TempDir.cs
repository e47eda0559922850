using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SYNETOR.Tests
{
    /// <summary>
    /// A fresh folder under the temp path, removed on Dispose.
    /// </summary>
    public sealed class TempDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "synetor-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public string Sub(params string[] parts)
        {
            var path = System.IO.Path.Combine(Path, System.IO.Path.Combine(parts));
            Directory.CreateDirectory(path);
            return path;
        }

        public string Write(string relative, string text)
        {
            var file = System.IO.Path.Combine(Path, relative);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// A stand-in executable: a script that fails when its first argument names nothing on disk,
        /// and else leaves the file "started" in this folder.
        /// </summary>
        public string Exe(string relative)
        {
            var file = Write(relative, "#!/bin/sh\necho \"$@\"\n[ $# -eq 0 ] || [ -e \"$1\" ] || exit 1\ntouch '" + System.IO.Path.Combine(Path, "started") + "'\n");
            Process.Start("chmod", "+x \"" + file + "\"").WaitForExit();
            return file;
        }

        public bool Started()
        {
            for (var i = 0; i < 100 && !File.Exists(System.IO.Path.Combine(Path, "started")); i++)
            {
                Thread.Sleep(100);
            }

            return File.Exists(System.IO.Path.Combine(Path, "started"));
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
