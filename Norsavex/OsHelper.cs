/*
 * Answers questions about the running Windows version by comparing Environment.OSVersion.Version
 * with the fixed Version constants below. The IsXxxOrLater properties use a full Version
 * comparison, while IsWinXp matches only major and minor.
 */
using System;

namespace Norsavex
{
    public static class OsHelper
    {
        public static readonly Version XpVersion = new Version(5, 1);
        public static readonly Version VistaVersion = new Version(6, 0);
        public static readonly Version Win7Version = new Version(6, 1);
        public static readonly Version Win8Version = new Version(6, 3);

        public static bool IsWin8OrLater { get { return VersionIsGreaterOrEqual(Win8Version); } }
        public static bool IsWin7OrLater { get { return VersionIsGreaterOrEqual(Win7Version); } }
        public static bool IsVistaOrLater { get { return VersionIsGreaterOrEqual(VistaVersion); } }
        /// <summary>
        /// Matching by major and minor ignores build and revision, so any build of that release
        /// counts.
        /// </summary>
        public static bool IsWinXp { get { return CompareByMajorMinor(XpVersion); } }

        public static bool VersionIsGreaterOrEqual(Version version)
        {
            // A non-negative CompareTo means the running version sorts at or after the given one,
            // comparing major, minor, build and then revision.
            return Environment.OSVersion.Version.CompareTo(version) >= 0;
        }

        public static bool VersionIsGreater(Version version)
        {
            return Environment.OSVersion.Version.CompareTo(version) > 0;
        }

        public static bool VersionIsEquals(Version version)
        {
            return Environment.OSVersion.Version.CompareTo(version) == 0;
        }

        public static bool CompareByMajorMinor(Version other)
        {
            var eq = Environment.OSVersion.Version;
            // Two nulls count as a match; one null alone counts as a mismatch.
            if (eq == null && other == null) { return true; }
            if (eq == null || other == null) { return false; }
            return eq.Major - other.Major == 0 &&
                eq.Minor - other.Minor == 0;
        }
    }
}
