/*
 * Plain package data holder: name, integer and string version, and long first-install and
 * last-update times.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class PackageInfo
{
    public long firstInstallTime;
    public long lastUpdateTime;
    public string packageName;
    public int versionCode;
    public string versionName;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PackageInfo() { }
}
