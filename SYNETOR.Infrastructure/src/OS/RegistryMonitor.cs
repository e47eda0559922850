/*
 * Watches one registry key by polling. Start snapshots every value as text, then a timer rereads
 * the key every 200 ms and raises RegChanged when a value was added, removed or changed. The
 * snapshot is shared by Start and the timer callback. Stop only disposes the timer and leaves the
 * key open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace SYNETOR.Infrastructure.OS
{
    /// <summary>
    /// 监视一个注册表键，其值有变化时触发 RegChanged。
    /// 以后台定时器比较键的各值，不依赖 Win32 变更通知。
    /// </summary>
    public class RegistryMonitor
    {
        private const int PollMilliseconds = 200;

        private readonly RegistryKey key;

        private Timer timer;

        private Dictionary<string, string> lastValues;

        public event EventHandler RegChanged;

        public RegistryMonitor(RegistryKey key)
        {
            this.key = key;
        }

        public void Start()
        {
            // Taken before the timer exists, so the first Poll always has a baseline.
            lastValues = ReadValues();
            timer = new Timer(_ => Poll(), null, PollMilliseconds, PollMilliseconds);
        }

        /// <summary>
        /// 停止监视；键不关闭，因 Mono 下关闭会使同一键的其他句柄失效
        /// </summary>
        public void Stop()
        {
            timer?.Dispose();
        }

        private void Poll()
        {
            Dictionary<string, string> values;
            try
            {
                values = ReadValues();
            }
            catch (IOException)
            {
                // 键已删除，停止监视
                Stop();
                return;
            }

            // Equal counts plus every new name present with equal text means identical sets; e.g.
            // deleting one value lowers the count, and the event fires.
            if (values.Count == lastValues.Count && values.All(v => lastValues.TryGetValue(v.Key, out var last) && last == v.Value))
            {
                return;
            }

            // A handler's own write shows as one more change at the next poll.
            lastValues = values;
            RegChanged?.Invoke(this, EventArgs.Empty);
        }

        private Dictionary<string, string> ReadValues()
        {
            // Values are compared as text, so a DWORD 5 and a string "5" look the same.
            return key.GetValueNames().ToDictionary(name => name, name => Convert.ToString(key.GetValue(name)));
        }
    }
}
