// Replaces xLua's LuaEnv, LuaTable and LuaFunction over Debian's Lua 5.4: one real Lua state per
// LuaEnv; tables and functions are registry references; every call into Lua is protected (pcall)
// and its error comes back as a LuaException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public delegate byte[] CustomLoader(ref string filepath);

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public class LuaEnv : IDisposable
    {
        const int REG = LuaAPI.LUA_REGISTRYINDEX;
        public IntPtr L { get; private set; }
        public LuaTable Global { get; private set; }
        internal ObjectTranslator translator;
        internal readonly List<CustomLoader> m_Loaders = new List<CustomLoader>();
        readonly Queue<int> m_ReleaseRefs = new Queue<int>();

        /// <summary>Turns a Lua table/function handed to a C# parameter of type object or an interface into the caller's own wrapper.</summary>
        public Func<LuaBase, object> LuaToCS;
        /// <summary>Turns a caller's wrapper pushed to Lua back into the LuaTable/LuaFunction it holds (null: not a wrapper).</summary>
        public Func<object, LuaBase> CSToLua;

        public LuaEnv()
        {
            L = LuaAPI.luaL_newstate();
            LuaAPI.luaL_openlibs(L);
            translator = new ObjectTranslator(this, L);
            LuaAPI.lua_rawgeti(L, REG, 2); // LUA_RIDX_GLOBALS
            Global = new LuaTable(this, L, -1);
            LuaAPI.lua_pop(L, 1);
            // what xLua's generated XLuaGenAutoRegister does: the game's register class adds its wrappers
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type reg = asm.IsDynamic ? null : asm.GetType("XLua.CSObjectWrap.XLuaGenAutoRegister", false);
                MethodInfo init = reg == null ? null : reg.GetMethod("Init", BindingFlags.Public | BindingFlags.Static);
                if (init != null) init.Invoke(null, new object[] { this, translator });
            }
        }

        internal IntPtr CheckL()
        {
            if (L == IntPtr.Zero) throw new ObjectDisposedException("LuaEnv");
            return L;
        }

        /// <summary>
        /// xLua's DoString also takes an optional environment table to run the chunk in; this stub
        /// has no such parameter, so a loaded chunk gets the global table as its environment, as
        /// luaL_loadbufferx gives it.
        /// </summary>
        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            return DoString(Encoding.UTF8.GetBytes(chunk), chunkName);
        }

        public object[] DoString(byte[] chunk, string chunkName = "chunk")
        {
            IntPtr L = CheckL();
            int top = LuaAPI.lua_gettop(L);
            try
            {
                if (LuaAPI.luaL_loadbufferx(L, chunk, (UIntPtr)chunk.Length, chunkName, null) != 0)
                    throw new LuaException(ErrorText(L));
                PCall(L, 0);
                return Values(L, top);
            }
            finally { LuaAPI.lua_settop(L, top); }
        }

        public void AddLoader(CustomLoader loader)
        {
            m_Loaders.Add(loader);
        }

        /// <summary>Frees references dropped by the C# GC and lets Lua's collector take a step.</summary>
        public void Tick()
        {
            ReleaseRefs();
            LuaAPI.lua_gc(CheckL(), 5, 0); // LUA_GCSTEP
        }

        public void GC()
        {
            ReleaseRefs();
            LuaAPI.lua_gc(CheckL(), 2, 0); // LUA_GCCOLLECT
        }

        public void Dispose()
        {
            // This stub closes the state even while C# delegates still hold Lua functions, where
            // xLua's Dispose throws an InvalidOperationException in that case and leaves the state
            // open.
            if (L == IntPtr.Zero) return;
            IntPtr l = L;
            LuaAPI.lua_close(l); // runs the userdata finalizers, which still need the translator
            ObjectTranslatorPool.Instance.Remove(l);
            L = IntPtr.Zero;
        }

        internal void QueueRelease(int r)
        {
            lock (m_ReleaseRefs) m_ReleaseRefs.Enqueue(r);
        }

        void ReleaseRefs()
        {
            lock (m_ReleaseRefs)
                while (m_ReleaseRefs.Count > 0) LuaAPI.luaL_unref(CheckL(), REG, m_ReleaseRefs.Dequeue());
        }

        /// <summary>Calls the function below nargs arguments with all results; throws LuaException on error.</summary>
        internal void PCall(IntPtr L, int nargs)
        {
            if (LuaAPI.lua_pcall(L, nargs, LuaAPI.LUA_MULTRET, 0) != 0) throw new LuaException(ErrorText(L));
        }

        string ErrorText(IntPtr L)
        {
            object e = LuaAPI.lua_tostring(L, -1) ?? translator.ToObject(L, -1);
            return e == null ? "error object is nil" : e.ToString();
        }

        internal object[] Values(IntPtr L, int top)
        {
            object[] r = new object[LuaAPI.lua_gettop(L) - top];
            for (int i = 0; i < r.Length; i++) r[i] = translator.ToObject(L, top + 1 + i);
            return r;
        }
    }

    public abstract class LuaBase : IDisposable
    {
        protected const int REG = LuaAPI.LUA_REGISTRYINDEX;
        internal readonly LuaEnv m_Env;
        internal readonly int m_Ref;
        readonly IntPtr m_Ptr;
        bool m_Disposed;

        internal LuaBase(LuaEnv env, IntPtr L, int idx)
        {
            m_Env = env;
            m_Ptr = LuaAPI.lua_topointer(L, idx);
            LuaAPI.lua_pushvalue(L, idx);
            m_Ref = LuaAPI.luaL_ref(L, REG);
        }

        ~LuaBase()
        {
            if (!m_Disposed && m_Env.L != IntPtr.Zero) m_Env.QueueRelease(m_Ref);
        }

        internal IntPtr Push(out int top)
        {
            if (m_Disposed) throw new ObjectDisposedException(GetType().Name);
            IntPtr L = m_Env.CheckL();
            top = LuaAPI.lua_gettop(L);
            LuaAPI.lua_rawgeti(L, REG, m_Ref);
            return L;
        }

        public virtual void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            if (m_Env.L != IntPtr.Zero) LuaAPI.luaL_unref(m_Env.L, REG, m_Ref);
            System.GC.SuppressFinalize(this);
        }

        // same Lua value, same object (a table fetched twice compares equal)
        public override bool Equals(object o)
        {
            LuaBase b = o as LuaBase;
            return b != null && b.m_Env == m_Env && b.m_Ptr == m_Ptr;
        }

        public override int GetHashCode() { return m_Ptr.GetHashCode(); }
    }

    public class LuaTable : LuaBase
    {
        internal LuaTable(LuaEnv env, IntPtr L, int idx) : base(env, L, idx) { }

        /// <summary>t[key] (metamethods included) converted to T; nil gives default(T).</summary>
        public T Get<T>(string key)
        {
            ObjectTranslator tr = m_Env.translator;
            int top;
            IntPtr L = Push(out top);
            try
            {
                LuaAPI.lua_rawgeti(L, REG, tr.m_RefGet);
                LuaAPI.lua_rotate(L, top + 1, 1);
                LuaAPI.lua_pushstring(L, key);
                m_Env.PCall(L, 2);
                if (LuaAPI.lua_type(L, top + 1) <= LuaAPI.LUA_TNIL) return default(T);
                return (T)tr.GetObject(L, top + 1, typeof(T));
            }
            finally { LuaAPI.lua_settop(L, top); }
        }

        /// <summary>Sets t.a.b.c = val for path "a.b.c", making missing tables on the way.</summary>
        public void SetInPath<T>(string path, T val)
        {
            ObjectTranslator tr = m_Env.translator;
            int top;
            IntPtr L = Push(out top);
            try
            {
                LuaAPI.lua_rawgeti(L, REG, tr.m_RefSetPath);
                LuaAPI.lua_rotate(L, top + 1, 1);
                LuaAPI.lua_pushstring(L, path);
                tr.Push(L, val);
                m_Env.PCall(L, 3);
            }
            finally { LuaAPI.lua_settop(L, top); }
        }

        public override string ToString() { return "LuaTable :" + m_Ref; }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(LuaEnv env, IntPtr L, int idx) : base(env, L, idx) { }

        public object[] Call(params object[] args)
        {
            return Invoke(args, null);
        }

        /// <summary>For delegates: the first result converted to ret.</summary>
        internal object CallRet(Type ret, params object[] args)
        {
            return Invoke(args, ret)[0];
        }

        object[] Invoke(object[] args, Type ret)
        {
            ObjectTranslator tr = m_Env.translator;
            int top;
            IntPtr L = Push(out top);
            try
            {
                int n = args == null ? 0 : args.Length;
                for (int i = 0; i < n; i++) tr.Push(L, args[i]);
                m_Env.PCall(L, n);
                if (ret == null) return m_Env.Values(L, top);
                bool none = LuaAPI.lua_type(L, top + 1) <= LuaAPI.LUA_TNIL;
                return new object[] { none ? (ret.IsValueType ? Activator.CreateInstance(ret) : null) : tr.GetObject(L, top + 1, ret) };
            }
            finally { LuaAPI.lua_settop(L, top); }
        }

        public override string ToString() { return "LuaFunction :" + m_Ref; }
    }

    /// <summary>Target of the delegates made from Lua functions (the shapes of the project's delegate types).</summary>
    class LuaDelegateBridge
    {
        internal readonly LuaFunction m_Func;
        internal LuaDelegateBridge(LuaFunction f) { m_Func = f; }

        internal static Delegate Make(Type dt, LuaFunction f)
        {
            MethodInfo inv = dt.GetMethod("Invoke");
            Type[] ps = inv.GetParameters().Select(p => p.ParameterType).ToArray();
            bool isVoid = inv.ReturnType == typeof(void);
            Type[] gen = isVoid ? ps : ps.Concat(new[] { inv.ReturnType }).ToArray();
            MethodInfo mi = typeof(LuaDelegateBridge).GetMethod((isVoid ? "A" : "F") + ps.Length);
            // Only the shapes with a method below can be made: void with zero to two parameters,
            // or a return value with one or two, none by reference. Action<string> gives "A1" made
            // generic on string, and Func<int, bool> gives F1<int, bool>, but Func<int> looks up
            // "F0", finds nothing and throws here. xLua instead builds bridges for whatever
            // delegate types its code generation was given.
            if (mi == null || ps.Any(p => p.IsByRef)) throw new InvalidCastException("can not make a " + dt + " from a Lua function");
            if (gen.Length > 0) mi = mi.MakeGenericMethod(gen);
            return Delegate.CreateDelegate(dt, new LuaDelegateBridge(f), mi);
        }

        public void A0() { m_Func.Call(); }
        public void A1<T1>(T1 a) { m_Func.Call(a); }
        public void A2<T1, T2>(T1 a, T2 b) { m_Func.Call(a, b); }
        public R F1<T1, R>(T1 a) { return (R)m_Func.CallRet(typeof(R), a); }
        public R F2<T1, T2, R>(T1 a, T2 b) { return (R)m_Func.CallRet(typeof(R), a, b); }
    }
}
