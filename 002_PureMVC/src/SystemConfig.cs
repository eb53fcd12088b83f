/*
 * Holds three process-wide boolean flags in static fields, exposed through public read-only
 * properties whose setters are private, so outside code can read them but not change them.
 * Defaults are release mode on, resource destruction off and file system use on.
 */
using System.Runtime.CompilerServices;

public class SystemConfig
{
    /// <summary>
    /// The values come from these initializers; only the private setters below could change them
    /// afterwards.
    /// </summary>
    private static bool releaseMode = true;

    private static bool destroyResource = false;

    private static bool useFileSystem = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Init() { }

    public static bool ReleaseMode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return releaseMode; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private set { releaseMode = value; }
    }

    public static bool DestroyResource
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return destroyResource; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private set { destroyResource = value; }
    }

    public static bool UseFileSystem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return useFileSystem; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private set { useFileSystem = value; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SystemConfig() { }

    /// <summary>
    /// These return fixed constants and do not read any of the flags above.
    /// </summary>
    internal static bool AlwaysTrue() { return true; }

    internal static bool AlwaysFalse() { return false; }
}
