using System;
using SYNETOR.Infrastructure.OS;

namespace SYNETOR.Tests
{
    /// <summary>
    /// Registry keys a test makes, removed with their subkeys on Dispose.
    /// </summary>
    public sealed class RegistryKeys : IDisposable
    {
        private readonly string[] keyPaths;

        public RegistryKeys(params string[] keyPaths)
        {
            this.keyPaths = keyPaths;
            Dispose();
        }

        public void Dispose()
        {
            foreach (var keyPath in keyPaths)
            {
                WinRegistry.DeleteRegistryKey(keyPath);
            }
        }
    }
}
