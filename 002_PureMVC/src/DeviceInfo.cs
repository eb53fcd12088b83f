/*
 * Plain data holder: three public strings and an integer SDK field, with no behaviour.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class DeviceInfo
{ 
    public string CODENAME;
    public string INCREMENTAL;
    public string RELEASE;
    public int SDK;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DeviceInfo() { }
}
