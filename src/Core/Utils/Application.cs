/*
 * Returns a fixed dotted version string, optionally cut down or padded with zeros to a chosen
 * number of parts, and compares two dotted version strings part by part as integers.
 */
namespace Core.Utils
{
    public class Application
    {
        public static string GetApplicationVersion()
        {
            return "1.1.8.3542";
        }

        /// <summary>
        /// Rebuilds the version part by part and returns as soon as depth parts are joined, so
        /// depth 2 gives "1.1"; a depth above four pads with ".0", so 6 gives "1.1.8.3542.0.0", and
        /// a depth of 0 or below still returns "1".
        /// </summary>
        public static string GetApplicationVersion(int depth)
        {
            string version = "1.1.8.3542";
            string[] splitVersion = version.Split('.');

            int currentDepth = 0;
            version = string.Empty;
            for(int i = 0; i < splitVersion.Length; ++i)
            {
                version += i <= 0 ? string.Empty : ".";
                version += splitVersion[i];
                ++currentDepth;
                if (currentDepth >= depth)
                {
                    return version;
                }
            }

            for(int i = currentDepth; i < depth; ++i)
            {
                version += ".0";
            }

            return version;
        }

        /// <summary>
        /// Returns true only when versionToCompare is numerically later than version, so "1.2"
        /// against "1.10" is true because 10 &gt; 2; equal versions return false.
        /// </summary>
        public static bool PrecedesVersion(string version, string versionToCompare)
        {
            string[] splitVersionCompare = versionToCompare.Split('.');
            int splitSize = splitVersionCompare.Length;

            string[] splitVersion = version.Split('.');

            // Only versionToCompare's part count is compared; a part that version lacks counts as 0.
            // int.Parse throws on non-numeric parts.
            for (int i = 0; i < splitSize; ++i)
            {
                int current = int.Parse(splitVersionCompare[i]);
                int newVer = i < splitVersion.Length ? int.Parse(splitVersion[i]) : 0;

                if (current != newVer)
                {
                    return current > newVer;
                }
            }

            return false;
        }
    }
}
