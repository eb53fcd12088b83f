// Replaces xLua's native binding (LuaDLL.Lua) over Debian's Lua 5.4 (liblua5.4.so.0): the C API
// functions this replacement and the generated wrappers call, by P/Invoke, plus the helpers xLua
// exposes under the same names (lua_tostring, luaL_error, xlua_tointeger).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace XLua
{
    /// <summary>Marks a static method Lua calls back (kept for the generated wrappers).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        /// <summary>
        /// The type argument is ignored and the attribute does nothing in this stub. IL2CPP looks
        /// for an attribute of this name to let native code call the method.
        /// </summary>
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}

namespace XLua.LuaDLL
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        const string DLL = "liblua5.4.so.0";
        public const int LUA_REGISTRYINDEX = -1001000;
        public const int LUA_TNIL = 0, LUA_TBOOLEAN = 1, LUA_TLIGHTUSERDATA = 2, LUA_TNUMBER = 3,
            LUA_TSTRING = 4, LUA_TTABLE = 5, LUA_TFUNCTION = 6, LUA_TUSERDATA = 7;
        public const int LUA_MULTRET = -1;

        /// <summary>Pushed below the message by luaL_error; the Lua side of each C# function raises on it.</summary>
        internal static readonly IntPtr ErrorMarker = new IntPtr(0x5EE0);
        [ThreadStatic] internal static bool s_bError;

        [DllImport(DLL)] public static extern IntPtr luaL_newstate();
        [DllImport(DLL)] public static extern void luaL_openlibs(IntPtr L);
        [DllImport(DLL)] public static extern void lua_close(IntPtr L);
        [DllImport(DLL)] public static extern int lua_gettop(IntPtr L);
        [DllImport(DLL)] public static extern void lua_settop(IntPtr L, int idx);
        [DllImport(DLL)] public static extern int lua_absindex(IntPtr L, int idx);
        [DllImport(DLL)] public static extern void lua_pushvalue(IntPtr L, int idx);
        [DllImport(DLL)] public static extern void lua_rotate(IntPtr L, int idx, int n);
        [DllImport(DLL)] public static extern int lua_type(IntPtr L, int idx);
        [DllImport(DLL)] public static extern int lua_toboolean(IntPtr L, int idx);
        [DllImport(DLL)] public static extern IntPtr lua_tolstring(IntPtr L, int idx, out UIntPtr len);
        [DllImport(DLL)] public static extern double lua_tonumberx(IntPtr L, int idx, IntPtr isnum);
        [DllImport(DLL)] public static extern long lua_tointegerx(IntPtr L, int idx, IntPtr isnum);
        [DllImport(DLL)] public static extern int lua_isinteger(IntPtr L, int idx);
        [DllImport(DLL)] public static extern IntPtr lua_touserdata(IntPtr L, int idx);
        [DllImport(DLL)] public static extern IntPtr lua_tothread(IntPtr L, int idx);
        [DllImport(DLL)] public static extern IntPtr lua_topointer(IntPtr L, int idx);
        [DllImport(DLL)] public static extern ulong lua_rawlen(IntPtr L, int idx);
        [DllImport(DLL)] public static extern void lua_pushnil(IntPtr L);
        [DllImport(DLL)] public static extern void lua_pushnumber(IntPtr L, double n);
        [DllImport(DLL)] public static extern void lua_pushinteger(IntPtr L, long n);
        [DllImport(DLL)] public static extern IntPtr lua_pushlstring(IntPtr L, byte[] s, UIntPtr len);
        [DllImport(DLL)] public static extern void lua_pushboolean(IntPtr L, int b);
        [DllImport(DLL)] public static extern void lua_pushlightuserdata(IntPtr L, IntPtr p);
        [DllImport(DLL)] public static extern void lua_pushcclosure(IntPtr L, IntPtr fn, int n);
        [DllImport(DLL)] public static extern void lua_createtable(IntPtr L, int narr, int nrec);
        [DllImport(DLL)] public static extern IntPtr lua_newuserdatauv(IntPtr L, UIntPtr size, int nuvalue);
        [DllImport(DLL)] public static extern int lua_setmetatable(IntPtr L, int idx);
        [DllImport(DLL)] public static extern int lua_rawgeti(IntPtr L, int idx, long n);
        [DllImport(DLL)] public static extern void lua_rawset(IntPtr L, int idx);
        [DllImport(DLL)] public static extern void lua_rawseti(IntPtr L, int idx, long n);
        [DllImport(DLL)] public static extern int luaL_ref(IntPtr L, int t);
        [DllImport(DLL)] public static extern void luaL_unref(IntPtr L, int t, int r);
        [DllImport(DLL)] public static extern int luaL_loadbufferx(IntPtr L, byte[] buff, UIntPtr sz, string name, string mode);
        [DllImport(DLL)] public static extern int lua_pcallk(IntPtr L, int nargs, int nresults, int errfunc, IntPtr ctx, IntPtr k);
        [DllImport(DLL)] public static extern int lua_gc(IntPtr L, int what, int arg);

        public static int lua_upvalueindex(int i) { return LUA_REGISTRYINDEX - i; }
        public static void lua_pop(IntPtr L, int n) { lua_settop(L, -n - 1); }
        public static void lua_remove(IntPtr L, int idx) { lua_rotate(L, idx, -1); lua_pop(L, 1); }
        public static int lua_pcall(IntPtr L, int nargs, int nresults, int errfunc) { return lua_pcallk(L, nargs, nresults, errfunc, IntPtr.Zero, IntPtr.Zero); }
        public static int xlua_tointeger(IntPtr L, int idx) { return (int)lua_tointegerx(L, idx, IntPtr.Zero); }

        public static void lua_pushstring(IntPtr L, string s)
        {
            if (s == null) { lua_pushnil(L); return; }
            byte[] b = Encoding.UTF8.GetBytes(s);
            lua_pushlstring(L, b, (UIntPtr)b.Length);
        }

        /// <summary>The string (or number as string) at idx, null for other values.</summary>
        public static string lua_tostring(IntPtr L, int idx)
        {
            int t = lua_type(L, idx);
            if (t != LUA_TSTRING && t != LUA_TNUMBER) return null;
            UIntPtr len;
            IntPtr p = lua_tolstring(L, idx, out len);
            byte[] b = new byte[(int)len];
            Marshal.Copy(p, b, 0, b.Length);
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>
        /// Does not longjmp: pushes the error marker and the message and flags the error; the C#
        /// function returns this value, and its Lua closure then calls error(message).
        /// </summary>
        public static int luaL_error(IntPtr L, string message)
        {
            lua_pushlightuserdata(L, ErrorMarker);
            lua_pushstring(L, message);
            s_bError = true;
            return -1;
        }
    }
}
