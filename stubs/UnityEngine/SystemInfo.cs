// Stand-in for UnityEngine.SystemInfo: the host's operating system name.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
    }
}
