using Microsoft.Win32;
using SYNETOR.Infrastructure.OS;

namespace SYNETOR.CBT.Core.EnvironmentDetection.Software
{
    /// <summary>
    /// Reads the path of an installed Adobe program from its own entry under
    /// HKEY_LOCAL_MACHINE\SOFTWARE\Adobe.
    /// </summary>
    public class AdobeVersionHelper
    {
        public enum AdobeAppType
        {
            Photoshop,
        }

        public enum AdobeVersion
        {
            CS3,
            CS5,
        }

        /// <summary>
        /// The registry number of each version, e.g. CS3 is 10.0 and CS5 is 12.0.
        /// </summary>
        private static string VersionToString(AdobeVersion appVersion)
        {
            return appVersion == AdobeVersion.CS3 ? "10.0" : "12.0";
        }

        /// <summary>
        /// appPath is ApplicationPath joined with the program's executable, or empty when the entry
        /// is absent.
        /// </summary>
        public static void GetOffice(AdobeAppType appType, AdobeVersion appVersion, out string appPath)
        {
            appPath = string.Empty;
            WinSoftware.TryGetSoftwarePath(Registry.LocalMachine, string.Format("SOFTWARE\\Adobe\\{0}\\{1}", appType, VersionToString(appVersion)), appType + ".exe", ref appPath, "ApplicationPath");
        }
    }
}
