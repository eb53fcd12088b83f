// Replaces xLua's ObjectTranslator over Debian's Lua 5.4. C# objects go to Lua as full userdata
// holding an id into this translator's object table; a type with a generated wrapper gets the
// metatable its __Register built, any other object is reached by reflection. Every C# function is
// one C closure over Dispatch (upvalue: its id), wrapped in a Lua closure that raises the error a
// C# function reports (luaL_error pushes a marker and the message), so no Lua error ever longjmps
// through managed frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    /// <summary>
    /// The pool maps each Lua state to its translator, and a coroutine's state to its main thread's
    /// translator, so the static callbacks can find theirs. The constructor runs the helper chunk
    /// with the error marker and the raw functions, then keeps its eight results as registry
    /// references, taking them from the last one back. Wrapped types get their metatables and class
    /// tables lazily from their loaders. A type with no wrapped base shares the reflection
    /// metatable; its members are looked up by name, cached per type across all translators, and
    /// called through Caller, which takes the first overload (fewest parameters first) whose
    /// arguments convert.
    /// </summary>
    public class ObjectTranslatorPool
    {
        public static readonly ObjectTranslatorPool Instance = new ObjectTranslatorPool();
        readonly Dictionary<IntPtr, ObjectTranslator> m_Map = new Dictionary<IntPtr, ObjectTranslator>();

        internal void Add(IntPtr L, ObjectTranslator t) { lock (m_Map) m_Map[L] = t; }
        internal void Remove(IntPtr L) { lock (m_Map) m_Map.Remove(L); }

        public ObjectTranslator Find(IntPtr L)
        {
            ObjectTranslator t;
            lock (m_Map) if (m_Map.TryGetValue(L, out t)) return t;
            LuaAPI.lua_rawgeti(L, LuaAPI.LUA_REGISTRYINDEX, 1); // a coroutine: look up its main thread
            IntPtr main = LuaAPI.lua_tothread(L, -1);
            LuaAPI.lua_pop(L, 1);
            lock (m_Map) m_Map.TryGetValue(main, out t);
            return t;
        }
    }

    public class ObjectTranslator
    {
        const int REG = LuaAPI.LUA_REGISTRYINDEX, MAGIC = 0x58534F42;

        static readonly List<lua_CSFunction> s_Funcs = new List<lua_CSFunction>();
        static readonly Dictionary<Delegate, int> s_FuncIds = new Dictionary<Delegate, int>();
        static readonly lua_CSFunction s_Dispatch = Dispatch; // kept alive: Lua holds its pointer
        static readonly IntPtr s_DispatchPtr = Marshal.GetFunctionPointerForDelegate(s_Dispatch);
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly Dictionary<(Type, string, bool), Member> s_Members = new Dictionary<(Type, string, bool), Member>();
        static MethodInfo[] s_Extensions;

        class Member { public FieldInfo F; public PropertyInfo P; public Type Nested; public int Fn = -1; }

        class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        readonly LuaEnv m_Env;
        readonly Dictionary<int, object> m_Objects = new Dictionary<int, object>();
        readonly Dictionary<object, int> m_Ids = new Dictionary<object, int>(new RefEq());
        int m_NextId = 1;
        readonly Dictionary<Type, Action<IntPtr>> m_Loaders = new Dictionary<Type, Action<IntPtr>>();
        readonly HashSet<Type> m_Registered = new HashSet<Type>();
        readonly Dictionary<Type, int> m_MetaRefs = new Dictionary<Type, int>();
        readonly Dictionary<Type, int> m_ClsRefs = new Dictionary<Type, int>();
        internal lua_CSFunction m_Creator;
        internal int m_RefWrap, m_RefObjMeta, m_RefClsMeta, m_RefGet, m_RefSetPath, m_RefCache, m_RefFCache, m_RefReflMeta;

        const string HelperLua = @"
local ERR, raw = ...
local error, select, rawequal, rawset, setmetatable, type, tostring = error, select, rawequal, rawset, setmetatable, type, tostring
local function chk(...)
  if rawequal((...), ERR) then error((select(2, ...)), 2) end
  return ...
end
local function wrap(f) return function(...) return chk(f(...)) end end
local rget, rset, sget, sset, rnew, tostr, eq, cls, out =
  wrap(raw.get), wrap(raw.set), wrap(raw.sget), wrap(raw.sset), wrap(raw.new), wrap(raw.str), wrap(raw.eq), wrap(raw.cls), wrap(raw.print)
-- a method fetched from o works with both o:M(x) and o.M(x)
local function bind(o, m, s)
  return function(a, ...) if rawequal(a, o) then return m(s, ...) end return m(s, a, ...) end
end
local function objmeta(mt, methods, getters, setters)
  mt.__index = function(o, k)
    local m = methods[k]
    if m ~= nil then return bind(o, m, o) end
    local g = getters[k]
    if g ~= nil then return g(o) end
    local kind, v = rget(o, k)
    if kind == 2 then return bind(o, v, o) end
    return v
  end
  mt.__newindex = function(o, k, v)
    local s = setters[k]
    if s ~= nil then return s(o, v) end
    return rset(o, k, v)
  end
  mt.__call = function(o, ...)
    local kind, m = rget(o, 'Invoke')
    if kind ~= 2 then error('attempt to call a C# object', 2) end
    return m(o, ...)
  end
  mt.__gc, mt.__tostring, mt.__eq = raw.gc, tostr, eq
  return mt
end
local function clsmeta(c, getters, setters, ctor, t)
  return setmetatable(c, {
    __index = function(_, k)
      local g = getters[k]
      if g ~= nil then return g() end
      local kind, v = sget(t, k)
      if kind == 2 then return bind(c, v, nil) end
      return v
    end,
    __newindex = function(_, k, v)
      local s = setters[k]
      if s ~= nil then return s(v) end
      return sset(t, k, v)
    end,
    __call = ctor or function(_, ...) return rnew(t, ...) end,
  })
end
local function ns(prefix)
  return setmetatable({}, { __index = function(t, k)
    if type(k) ~= 'string' then return nil end
    local full = prefix and prefix .. '.' .. k or k
    local c = cls(full) or ns(full)
    rawset(t, k, c)
    return c
  end })
end
CS = ns(nil)
print = function(...)
  local s = {}
  for i = 1, select('#', ...) do s[i] = tostring((select(i, ...))) end
  out(table.concat(s, '\t'))
end
table.insert(package.searchers, 2, wrap(raw.search))
local function get(t, k) return t[k] end
local function setpath(t, path, v)
  for part, dot in path:gmatch('([^%.]+)(%.?)') do
    if dot == '' then t[part] = v return end
    local n = t[part]
    if n == nil then n = {} t[part] = n end
    t = n
  end
end
return wrap, objmeta, clsmeta, get, setpath, setmetatable({}, { __mode = 'v' }), {}, objmeta({}, {}, {}, {})
";

        internal ObjectTranslator(LuaEnv env, IntPtr L)
        {
            m_Env = env;
            ObjectTranslatorPool.Instance.Add(L, this);
            byte[] code = System.Text.Encoding.UTF8.GetBytes(HelperLua);
            LuaAPI.luaL_loadbufferx(L, code, (UIntPtr)code.Length, "=(xlua)", null);
            LuaAPI.lua_pushlightuserdata(L, LuaAPI.ErrorMarker);
            LuaAPI.lua_createtable(L, 0, 12);
            SetRaw(L, "get", RawGet); SetRaw(L, "set", RawSet); SetRaw(L, "sget", RawSGet); SetRaw(L, "sset", RawSSet);
            SetRaw(L, "new", RawNew); SetRaw(L, "gc", RawGc); SetRaw(L, "str", RawStr); SetRaw(L, "eq", RawEq);
            SetRaw(L, "cls", RawCls); SetRaw(L, "search", RawSearch); SetRaw(L, "print", RawPrint);
            if (LuaAPI.lua_pcall(L, 2, 8, 0) != 0) throw new LuaException(LuaAPI.lua_tostring(L, -1));
            m_RefReflMeta = LuaAPI.luaL_ref(L, REG); m_RefFCache = LuaAPI.luaL_ref(L, REG);
            m_RefCache = LuaAPI.luaL_ref(L, REG); m_RefSetPath = LuaAPI.luaL_ref(L, REG);
            m_RefGet = LuaAPI.luaL_ref(L, REG); m_RefClsMeta = LuaAPI.luaL_ref(L, REG);
            m_RefObjMeta = LuaAPI.luaL_ref(L, REG); m_RefWrap = LuaAPI.luaL_ref(L, REG);
        }

        #region C# functions
        static int FuncId(lua_CSFunction f)
        {
            lock (s_Funcs)
            {
                int id;
                if (!s_FuncIds.TryGetValue(f, out id)) { id = s_Funcs.Count; s_Funcs.Add(f); s_FuncIds[f] = id; }
                return id;
            }
        }

        static void PushRaw(IntPtr L, int id)
        {
            LuaAPI.lua_pushinteger(L, id);
            LuaAPI.lua_pushcclosure(L, s_DispatchPtr, 1);
        }

        static void SetRaw(IntPtr L, string name, lua_CSFunction f)
        {
            LuaAPI.lua_pushstring(L, name);
            PushRaw(L, FuncId(f));
            LuaAPI.lua_rawset(L, -3);
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int Dispatch(IntPtr L)
        {
            lua_CSFunction f;
            lock (s_Funcs) f = s_Funcs[(int)LuaAPI.lua_tointegerx(L, LuaAPI.lua_upvalueindex(1), IntPtr.Zero)];
            LuaAPI.s_bError = false;
            try
            {
                int n = f(L);
                if (!LuaAPI.s_bError) return n;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            LuaAPI.s_bError = false;
            return 2; // error marker + message: the Lua closure raises it
        }

        /// <summary>Pushes f as a Lua function (wrapped so that its luaL_error raises in Lua).</summary>
        public void PushCSFunction(IntPtr L, lua_CSFunction f) { PushFn(L, FuncId(f)); }

        void PushFn(IntPtr L, int id)
        {
            LuaAPI.lua_rawgeti(L, REG, m_RefFCache);
            int c = LuaAPI.lua_gettop(L);
            if (LuaAPI.lua_rawgeti(L, c, id) == LuaAPI.LUA_TNIL)
            {
                LuaAPI.lua_pop(L, 1);
                LuaAPI.lua_rawgeti(L, REG, m_RefWrap);
                PushRaw(L, id);
                LuaAPI.lua_pcall(L, 1, 1, 0);
                LuaAPI.lua_pushvalue(L, -1);
                LuaAPI.lua_rawseti(L, c, id);
            }
            LuaAPI.lua_remove(L, c);
        }
        #endregion

        #region wrapper registration
        /// <summary>Registers a generated wrapper's __Register, run the first time Lua meets the type.</summary>
        public void DelayWrapLoader(Type type, Action<IntPtr> loader) { m_Loaders[type] = loader; }

        void EnsureRegistered(IntPtr L, Type t)
        {
            Action<IntPtr> loader;
            if (m_Loaders.TryGetValue(t, out loader) && m_Registered.Add(t)) loader(L);
        }

        /// <summary>Stack: meta, methods, getters, setters -> the type's object metatable.</summary>
        internal void FinishObject(IntPtr L, Type type)
        {
            int b = LuaAPI.lua_gettop(L) - 3;
            LuaAPI.lua_rawgeti(L, REG, m_RefObjMeta);
            for (int i = 0; i < 4; i++) LuaAPI.lua_pushvalue(L, b + i);
            LuaAPI.lua_pcall(L, 4, 1, 0);
            m_MetaRefs[type] = LuaAPI.luaL_ref(L, REG);
            LuaAPI.lua_settop(L, b - 1);
        }

        /// <summary>Stack: class table, static getters, static setters -> the type's class table.</summary>
        internal void FinishClass(IntPtr L, Type type)
        {
            int b = LuaAPI.lua_gettop(L) - 2;
            LuaAPI.lua_rawgeti(L, REG, m_RefClsMeta);
            for (int i = 0; i < 3; i++) LuaAPI.lua_pushvalue(L, b + i);
            if (m_Creator != null) PushCSFunction(L, m_Creator); else LuaAPI.lua_pushnil(L);
            m_Creator = null;
            Push(L, type);
            LuaAPI.lua_pcall(L, 5, 1, 0);
            m_ClsRefs[type] = LuaAPI.luaL_ref(L, REG);
            LuaAPI.lua_settop(L, b - 1);
        }

        int GetMetaRef(IntPtr L, Type t)
        {
            int r;
            if (m_MetaRefs.TryGetValue(t, out r)) return r;
            r = m_RefReflMeta;
            for (Type b = t; b != null; b = b.BaseType)
            {
                EnsureRegistered(L, b);
                if (m_MetaRefs.TryGetValue(b, out r)) break;
                r = m_RefReflMeta;
            }
            return m_MetaRefs[t] = r;
        }

        int GetClassRef(IntPtr L, Type t)
        {
            int r;
            EnsureRegistered(L, t);
            if (m_ClsRefs.TryGetValue(t, out r)) return r;
            for (int i = 0; i < 3; i++) LuaAPI.lua_createtable(L, 0, 0);
            FinishClass(L, t); // no wrapper: a class table reached by reflection
            return m_ClsRefs[t];
        }

        Type FindType(string name)
        {
            foreach (Type k in m_Loaders.Keys) if (k.FullName == name) return k;
            Type t;
            lock (s_Types) if (s_Types.TryGetValue(name, out t)) return t;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(name, false);
                if (t != null) { lock (s_Types) s_Types[name] = t; return t; }
            }
            return null;
        }
        #endregion

        #region values
        public void Push(IntPtr L, object o)
        {
            if (o == null) { LuaAPI.lua_pushnil(L); return; }
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.String: LuaAPI.lua_pushstring(L, (string)o); return;
                case TypeCode.Boolean: LuaAPI.lua_pushboolean(L, (bool)o ? 1 : 0); return;
                case TypeCode.Char: case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64:
                    LuaAPI.lua_pushinteger(L, Convert.ToInt64(o)); return;
                case TypeCode.UInt64: LuaAPI.lua_pushinteger(L, (long)(ulong)o); return;
                // Decimal becomes a Lua float here and loses any digits a double cannot hold; xLua
                // keeps a decimal as a packed userdata instead.
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    LuaAPI.lua_pushnumber(L, Convert.ToDouble(o)); return;
            }
            LuaBase b = o as LuaBase;
            Delegate d = o as Delegate;
            if (b == null && d != null && d.Target is LuaDelegateBridge) b = ((LuaDelegateBridge)d.Target).m_Func;
            if (b == null && m_Env.CSToLua != null) b = m_Env.CSToLua(o);
            if (b != null) { LuaAPI.lua_rawgeti(L, REG, b.m_Ref); return; }
            PushObject(L, o);
        }

        void PushObject(IntPtr L, object o)
        {
            bool byRef = !o.GetType().IsValueType;
            LuaAPI.lua_rawgeti(L, REG, m_RefCache);
            int cache = LuaAPI.lua_gettop(L), id;
            if (byRef && m_Ids.TryGetValue(o, out id))
            {
                if (LuaAPI.lua_rawgeti(L, cache, id) == LuaAPI.LUA_TUSERDATA) { LuaAPI.lua_remove(L, cache); return; }
                LuaAPI.lua_pop(L, 1);
            }
            int meta = GetMetaRef(L, o.GetType());
            id = m_NextId++; // a fresh id: the old userdata's finalizer may still be pending
            m_Objects[id] = o;
            if (byRef) m_Ids[o] = id;
            IntPtr p = LuaAPI.lua_newuserdatauv(L, (UIntPtr)8, 0);
            Marshal.WriteInt32(p, MAGIC);
            Marshal.WriteInt32(p, 4, id);
            LuaAPI.lua_rawgeti(L, REG, meta);
            LuaAPI.lua_setmetatable(L, -2);
            LuaAPI.lua_pushvalue(L, -1);
            LuaAPI.lua_rawseti(L, cache, id);
            LuaAPI.lua_remove(L, cache);
        }

        int UserDataId(IntPtr L, int idx)
        {
            if (LuaAPI.lua_type(L, idx) != LuaAPI.LUA_TUSERDATA || LuaAPI.lua_rawlen(L, idx) != 8) return 0;
            IntPtr p = LuaAPI.lua_touserdata(L, idx);
            return Marshal.ReadInt32(p) == MAGIC ? Marshal.ReadInt32(p, 4) : 0;
        }

        public object FastGetCSObj(IntPtr L, int index)
        {
            object o;
            m_Objects.TryGetValue(UserDataId(L, index), out o);
            return o;
        }

        /// <summary>The Lua value as C#: long/double, string, bool, LuaTable, LuaFunction or the C# object.</summary>
        internal object ToObject(IntPtr L, int idx)
        {
            switch (LuaAPI.lua_type(L, idx))
            {
                case LuaAPI.LUA_TBOOLEAN: return LuaAPI.lua_toboolean(L, idx) != 0;
                case LuaAPI.LUA_TNUMBER:
                    return LuaAPI.lua_isinteger(L, idx) != 0 ? (object)LuaAPI.lua_tointegerx(L, idx, IntPtr.Zero) : LuaAPI.lua_tonumberx(L, idx, IntPtr.Zero);
                case LuaAPI.LUA_TSTRING: return LuaAPI.lua_tostring(L, idx);
                case LuaAPI.LUA_TTABLE: return new LuaTable(m_Env, L, idx);
                case LuaAPI.LUA_TFUNCTION: return new LuaFunction(m_Env, L, idx);
                case LuaAPI.LUA_TUSERDATA: return FastGetCSObj(L, idx);
                case LuaAPI.LUA_TLIGHTUSERDATA: return LuaAPI.lua_touserdata(L, idx);
            }
            return null;
        }

        public object GetObject(IntPtr L, int index, Type type)
        {
            object v;
            if (TryGet(L, index, type, false, out v)) return v;
            throw new InvalidCastException("can not convert a Lua " + LuaType(L, index) + " to " + type);
        }

        public T GetDelegate<T>(IntPtr L, int index) where T : class
        {
            return (T)GetObject(L, index, typeof(T));
        }

        static string LuaType(IntPtr L, int idx)
        {
            string[] names = { "nil", "boolean", "lightuserdata", "number", "string", "table", "function", "userdata", "thread" };
            int t = LuaAPI.lua_type(L, idx);
            return t < 0 ? "none" : names[t];
        }

        /// <summary>Converts the Lua value to type t; hook: Lua tables/functions may become the caller's wrappers.</summary>
        bool TryGet(IntPtr L, int idx, Type t, bool hook, out object v)
        {
            v = null;
            int lt = LuaAPI.lua_type(L, idx);
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            if (lt <= LuaAPI.LUA_TNIL) return !t.IsValueType || u != t;
            if (lt == LuaAPI.LUA_TTABLE || lt == LuaAPI.LUA_TFUNCTION)
            {
                if (lt == LuaAPI.LUA_TFUNCTION && typeof(Delegate).IsAssignableFrom(t) && t != typeof(Delegate) && t != typeof(MulticastDelegate))
                {
                    v = LuaDelegateBridge.Make(t, new LuaFunction(m_Env, L, idx));
                    return true;
                }
                LuaBase b = (LuaBase)ToObject(L, idx);
                if (hook && m_Env.LuaToCS != null && (t == typeof(object) || !t.IsInstanceOfType(b)))
                {
                    object w = m_Env.LuaToCS(b);
                    if (w != null && t.IsInstanceOfType(w)) { v = w; return true; }
                }
                v = b;
                if (t.IsInstanceOfType(b)) return true;
                b.Dispose();
                return false;
            }
            object o = ToObject(L, idx);
            if (t.IsInstanceOfType(o)) { v = o; return true; }
            if (lt == LuaAPI.LUA_TNUMBER)
            {
                if (u.IsEnum) { v = Enum.ToObject(u, Convert.ToInt64(o)); return true; }
                if ((u.IsPrimitive && u != typeof(bool) && u != typeof(IntPtr) && u != typeof(UIntPtr)) || u == typeof(decimal))
                {
                    v = Convert.ChangeType(o, u);
                    return true;
                }
                if (u == typeof(string)) { v = LuaAPI.lua_tostring(L, idx); return true; }
            }
            if (lt == LuaAPI.LUA_TSTRING && u == typeof(char) && ((string)o).Length == 1) { v = ((string)o)[0]; return true; }
            return false;
        }
        #endregion

        #region reflection
        Member GetMember(Type t, string name, bool isStatic)
        {
            Member m;
            lock (s_Members)
            {
                if (s_Members.TryGetValue((t, name, isStatic), out m)) return m;
                m = new Member();
                BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
                if (name == ".ctor")
                    m.Fn = FuncId(Caller(t.GetConstructors(), false, t.Name + " constructor"));
                else
                {
                    m.F = t.GetFields(flags).FirstOrDefault(f => f.Name == name);
                    m.P = m.F != null ? null : t.GetProperties(flags).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                    MethodBase[] ms = m.F != null || m.P != null ? new MethodBase[0]
                        : t.GetMethods(flags).Where(x => x.Name == name && !x.ContainsGenericParameters).ToArray();
                    bool ext = ms.Length == 0 && !isStatic;
                    if (ext) ms = Extensions().Where(x => x.Name == name && x.GetParameters()[0].ParameterType.IsAssignableFrom(t)).ToArray();
                    if (ms.Length > 0) m.Fn = FuncId(Caller(ms, ext, t.Name + "." + name));
                    else if (isStatic) m.Nested = t.GetNestedType(name);
                }
                return s_Members[(t, name, isStatic)] = m;
            }
        }

        /// <summary>Extension methods of the static classes marked [LuaCallCSharp] or [ReflectionUse].</summary>
        static MethodInfo[] Extensions()
        {
            if (s_Extensions != null) return s_Extensions;
            List<MethodInfo> r = new List<MethodInfo>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || asm.GlobalAssemblyCache) continue;
                Type[] ts;
                try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                foreach (Type t in ts)
                    if (t.IsAbstract && t.IsSealed && (t.IsDefined(typeof(LuaCallCSharpAttribute), false) || t.IsDefined(typeof(ReflectionUseAttribute), false)))
                        r.AddRange(t.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(x => x.IsDefined(typeof(ExtensionAttribute), false)));
            }
            return s_Extensions = r.ToArray();
        }

        /// <summary>A C# function calling one of the overloads: target at index 1 (ignored for statics), arguments after it.</summary>
        static lua_CSFunction Caller(MethodBase[] ms, bool ext, string name)
        {
            ms = ms.OrderBy(x => x.GetParameters().Length).ToArray();
            return L =>
            {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                int top = LuaAPI.lua_gettop(L);
                object target = tr.FastGetCSObj(L, 1);
                foreach (MethodBase m in ms)
                {
                    object[] args;
                    if (!tr.TryArgs(L, top, m.GetParameters(), ext ? 1 : 0, out args)) continue;
                    if (ext) args[0] = target;
                    else if (!m.IsStatic && !m.IsConstructor && target == null) return LuaAPI.luaL_error(L, name + " needs an object: call it with ':'");
                    object r = m.IsConstructor ? ((ConstructorInfo)m).Invoke(args) : m.Invoke(m.IsStatic ? null : target, args);
                    if (m is MethodInfo && ((MethodInfo)m).ReturnType == typeof(void)) return 0;
                    tr.Push(L, r);
                    return 1;
                }
                return LuaAPI.luaL_error(L, "invalid arguments to " + name);
            };
        }

        bool TryArgs(IntPtr L, int top, ParameterInfo[] ps, int skip, out object[] args)
        {
            args = new object[ps.Length];
            int idx = 2;
            for (int i = skip; i < ps.Length; i++)
            {
                ParameterInfo p = ps[i];
                // A ref or out parameter rules the overload out here, whereas xLua's reflection
                // calls accept them and return their values as extra results.
                if (p.ParameterType.IsByRef) return false;
                if (i == ps.Length - 1 && p.IsDefined(typeof(ParamArrayAttribute), false) && !(idx == top && p.ParameterType.IsInstanceOfType(FastGetCSObj(L, idx))))
                {
                    Type et = p.ParameterType.GetElementType();
                    Array arr = Array.CreateInstance(et, Math.Max(0, top - idx + 1));
                    for (int j = 0; idx <= top; j++, idx++)
                    {
                        object e;
                        if (!TryGet(L, idx, et, true, out e)) return false;
                        arr.SetValue(e, j);
                    }
                    args[i] = arr;
                }
                else if (idx > top)
                {
                    if (!p.IsOptional) return false;
                    args[i] = p.HasDefaultValue ? p.DefaultValue : Type.Missing;
                }
                else if (!TryGet(L, idx++, p.ParameterType, true, out args[i])) return false;
            }
            return idx > top;
        }

        int PushMember(IntPtr L, Member m, object target)
        {
            if (m.Fn >= 0) { LuaAPI.lua_pushinteger(L, 2); PushFn(L, m.Fn); return 2; }
            LuaAPI.lua_pushinteger(L, 1);
            if (m.F != null) Push(L, m.F.GetValue(target));
            else if (m.P != null) Push(L, m.P.GetValue(target, null));
            else if (m.Nested != null) LuaAPI.lua_rawgeti(L, REG, GetClassRef(L, m.Nested));
            else return 0;
            return 2;
        }

        int SetMember(IntPtr L, Member m, object target, string name)
        {
            Type t = m.F != null ? m.F.FieldType : m.P != null && m.P.CanWrite ? m.P.PropertyType : null;
            object v;
            if (t == null) return LuaAPI.luaL_error(L, "no writable field or property '" + name + "'");
            if (!TryGet(L, 3, t, true, out v)) return LuaAPI.luaL_error(L, "can not set " + name + ": a Lua " + LuaType(L, 3) + " is not a " + t);
            if (m.F != null) m.F.SetValue(target, v); else m.P.SetValue(target, v, null);
            return 0;
        }

        // raw C# functions used by the helper chunk
        static int RawGet(IntPtr L) { return Access(L, false, false); }
        static int RawSet(IntPtr L) { return Access(L, false, true); }
        static int RawSGet(IntPtr L) { return Access(L, true, false); }
        static int RawSSet(IntPtr L) { return Access(L, true, true); }

        // o[k] / o[k] = v (index 1: the object, or the Type for statics); a get answers kind, value
        static int Access(IntPtr L, bool isStatic, bool set)
        {
            ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
            object o = tr.FastGetCSObj(L, 1);
            if (o == null) return LuaAPI.luaL_error(L, "attempt to index a released C# object");
            IList list = isStatic ? null : o as IList;
            if (list != null && LuaAPI.lua_type(L, 2) == LuaAPI.LUA_TNUMBER)
            {
                int i = (int)LuaAPI.lua_tointegerx(L, 2, IntPtr.Zero);
                Type et = o.GetType().IsArray ? o.GetType().GetElementType() : o.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(object);
                if (set) { list[i] = tr.GetObject(L, 3, et); return 0; }
                LuaAPI.lua_pushinteger(L, 1);
                tr.Push(L, list[i]);
                return 2;
            }
            string k = LuaAPI.lua_type(L, 2) == LuaAPI.LUA_TSTRING ? LuaAPI.lua_tostring(L, 2) : null;
            if (k == null) return set ? LuaAPI.luaL_error(L, "C# members are named by strings") : 0;
            Member m = tr.GetMember(isStatic ? (Type)o : o.GetType(), k, isStatic);
            return set ? tr.SetMember(L, m, isStatic ? null : o, k) : tr.PushMember(L, m, isStatic ? null : o);
        }

        static int RawNew(IntPtr L)
        {
            ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
            Type t = (Type)tr.FastGetCSObj(L, 1);
            if (t.IsValueType && LuaAPI.lua_gettop(L) == 1) { tr.Push(L, Activator.CreateInstance(t)); return 1; }
            lua_CSFunction f;
            int id = tr.GetMember(t, ".ctor", true).Fn;
            lock (s_Funcs) f = s_Funcs[id];
            return f(L);
        }

        static int RawGc(IntPtr L)
        {
            ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
            int cur;
            object o;
            if (tr == null || !tr.m_Objects.TryGetValue(tr.UserDataId(L, 1), out o)) return 0;
            int id = tr.UserDataId(L, 1);
            tr.m_Objects.Remove(id);
            if (tr.m_Ids.TryGetValue(o, out cur) && cur == id) tr.m_Ids.Remove(o);
            return 0;
        }

        static int RawStr(IntPtr L)
        {
            object o = ObjectTranslatorPool.Instance.Find(L).FastGetCSObj(L, 1);
            LuaAPI.lua_pushstring(L, o == null ? "released C# object" : o.ToString());
            return 1;
        }

        static int RawEq(IntPtr L)
        {
            ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
            LuaAPI.lua_pushboolean(L, Equals(tr.FastGetCSObj(L, 1), tr.FastGetCSObj(L, 2)) ? 1 : 0);
            return 1;
        }

        static int RawCls(IntPtr L)
        {
            ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
            Type t = tr.FindType(LuaAPI.lua_tostring(L, 1));
            if (t == null) return 0;
            LuaAPI.lua_rawgeti(L, REG, tr.GetClassRef(L, t));
            return 1;
        }

        /// <summary>package.searchers[2]: the loaders given to LuaEnv.AddLoader, in order.</summary>
        static int RawSearch(IntPtr L)
        {
            ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
            string name = LuaAPI.lua_tostring(L, 1);
            foreach (CustomLoader loader in tr.m_Env.m_Loaders.ToArray())
            {
                string path = name;
                byte[] code = loader(ref path);
                if (code == null) continue;
                if (LuaAPI.luaL_loadbufferx(L, code, (UIntPtr)code.Length, "@" + path, null) != 0)
                    return LuaAPI.luaL_error(L, "error loading module '" + name + "' from '" + path + "':\n\t" + LuaAPI.lua_tostring(L, -1));
                LuaAPI.lua_pushstring(L, path);
                return 2;
            }
            LuaAPI.lua_pushstring(L, "no custom loader found '" + name + "'");
            return 1;
        }

        static int RawPrint(IntPtr L)
        {
            // Output goes to the console with a "LUA: " prefix; xLua's print logs through
            // UnityEngine.Debug.Log instead.
            Console.WriteLine("LUA: " + LuaAPI.lua_tostring(L, 1));
            return 0;
        }
        #endregion
    }
}
