using System;
using System.Text;
using System.Runtime.CompilerServices;

// StringBuilder is more expensive then string concat if the string doesn't usually require formatting
// restrict its use to cases where it is used extensively or proven to be a benefit
public static class StringBuilderCache
{
    const int MAX_BUILDER_SIZE = 512;

    /// <summary>
    /// The initializer runs only on the thread that first touches this class, so other threads
    /// start with null here.
    /// </summary>
    [ThreadStatic]
    static StringBuilder CachedInstance = new StringBuilder();

    /// <summary>Get a StringBuilder for the specified capacity.</summary>
    /// <remarks>If a StringBuilder of an adequate size is cached, it will be returned and the cache emptied.</remarks>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static StringBuilder Acquire(int capacity = 256)
    {
        StringBuilder sb = CachedInstance;
        if (sb != null && capacity <= sb.Capacity)
        {
            // Emptying the cache means a nested Acquire before Release gets a new builder, not
            // this one.
            CachedInstance = null;
            sb.Clear();
            return sb;
        }
        return new StringBuilder(capacity);
    }

    /// <summary>ToString() the stringbuilder, Release it to the cache and return the resulting string</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetStringAndRelease(StringBuilder sb)
    {
        // Read the text before Release, since the next Acquire clears the builder.
        string result = sb.ToString();
        Release(sb);
        return result;
    }
        
    /// <summary>Releases the StringBuilder to the cache. It is not cached if it is larger than the max buffer size</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Release(StringBuilder sb)
    {
        // Builders grown past 512 are dropped, which caps what each thread keeps.
        if (sb.Capacity <= MAX_BUILDER_SIZE)
        {
            CachedInstance = sb;
        }
    }
}
