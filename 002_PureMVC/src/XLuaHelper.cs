/*
 * Adapts xLua to the project's ILuaEnv, ILuaTable and ILuaFunction interfaces. XLuaEnv sets
 * LuaEnv's LuaToCS converter to wrap raw tables and functions with Wrap, and its CSToLua converter
 * to unwrap them back to the xLua objects they hold. It also registers its own require loader over
 * a search-path list. DoFile and that loader share FindInSearchPath. The names of modules loaded
 * through the loader are recorded so SetSearchPath can clear them from package.loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using XLua;

/// <summary>
/// ILuaEnv over xLua's LuaEnv. Lua tables and functions reach the project as XLuaTable /
/// XLuaFunction, and go back to Lua as the table / function they hold.
/// </summary>
public class XLuaEnv : ILuaEnv
{
    public LuaEnv m_pLuaEnv;
    private XLuaTable m_pGlobal;
    //绝对查找路径
    private List<string> m_pSearchPaths = new List<string>();
    //从查找路径加载过的模块，重设路径时清除
    private List<string> m_pLoadedNames = new List<string>();
    /// <summary>
    /// Kept here as well as given to xLua so that DoFile can try them itself, in the order they
    /// were added.
    /// </summary>
    private List<Func<string, byte[]>> m_pLoaders = new List<Func<string, byte[]>>();

    public XLuaEnv() : this(new LuaEnv())
    {
    }

    public XLuaEnv(LuaEnv pLuaEnv)
    {
        m_pLuaEnv = pLuaEnv;
        m_pLuaEnv.LuaToCS = b => Wrap(b);
        // Any value other than the two wrapper types converts to null.
        m_pLuaEnv.CSToLua = o => o is XLuaTable ? ((XLuaTable)o).m_pTable : o is XLuaFunction ? (LuaBase)((XLuaFunction)o).m_pFunc : null;
        m_pGlobal = new XLuaTable(m_pLuaEnv.Global, false);
        // Registered in the constructor, so the search-path loader is added before any loader from
        // AddLoader.
        m_pLuaEnv.AddLoader(LoadFromSearchPath);
    }

    /// <summary>LuaTable / LuaFunction 包装成 ILuaTable / ILuaFunction，其他值原样返回</summary>
    public static object Wrap(object obj)
    {
        // Each call makes a new owned wrapper, so disposing that wrapper disposes the LuaTable or
        // LuaFunction it holds.
        if (obj is LuaTable) return new XLuaTable((LuaTable)obj);
        if (obj is LuaFunction) return new XLuaFunction((LuaFunction)obj);
        return obj;
    }

    public static object[] Wrap(object[] arrObj)
    {
        if (arrObj == null) return null;
        // Converts in place and returns the same array; a null array stays null.
        for (int i = 0; i < arrObj.Length; i++) arrObj[i] = Wrap(arrObj[i]);
        return arrObj;
    }

    public void Dispose()
    {
        m_pLuaEnv.Dispose();
    }

    public object[] DoString(string chunk, string chunkName)
    {
        return Wrap(m_pLuaEnv.DoString(chunk, chunkName));
    }

    public void Tick()
    {
        m_pLuaEnv.Tick();
    }

    public void GC()
    {
        m_pLuaEnv.GC();
    }

    /// <summary>
    /// Runs the file each time: an existing path as it is, else name or name.lua in the search
    /// paths, else the added loaders.
    /// </summary>
    public void DoFile(string fileName)
    {
        // An existing file path is used as given. Otherwise the name goes through the search
        // paths, for example "a.b" becomes "a/b.lua".
        string path = File.Exists(fileName) ? fileName : FindInSearchPath(fileName);
        if (path != null)
        {
            // The "@" prefix marks the chunk name as a file name, which Lua uses in error messages
            // and tracebacks.
            m_pLuaEnv.DoString(File.ReadAllBytes(path), "@" + path);
            return;
        }
        foreach (Func<string, byte[]> loader in m_pLoaders)
        {
            byte[] bytes = loader(fileName);
            if (bytes != null)
            {
                m_pLuaEnv.DoString(bytes, "@" + fileName);
                return;
            }
        }
        throw new FileNotFoundException("lua file not found: " + fileName, fileName);
    }

    public int GetTop()
    {
        // A zero state pointer is treated as disposed and throws, rather than reaching lua_gettop.
        if (m_pLuaEnv.L == IntPtr.Zero) throw new ObjectDisposedException("XLuaEnv");
        return XLua.LuaDLL.Lua.lua_gettop(m_pLuaEnv.L);
    }

    public ILuaTable GetGlobal()
    {
        return m_pGlobal;
    }

    public void AddLoader(Func<string, byte[]> loader)
    {
        m_pLoaders.Add(loader);
        // The xLua loader gets the path by ref, but this wrapper never changes it, unlike
        // LoadFromSearchPath.
        m_pLuaEnv.AddLoader((ref string filepath) => loader(filepath));
    }

    public void SetSearchPath(List<string> path)
    {
        // Copies the caller's list, so later changes to it do not affect lookups.
        m_pSearchPaths = new List<string>(path);
        if (m_pLoadedNames.Count == 0) return;
        // A throwaway Lua function sets package.loaded[name] to nil for each recorded module, so
        // the next require reloads it from the new paths. The function is disposed afterwards.
        LuaFunction pUnload = (LuaFunction)m_pLuaEnv.DoString("return function(n) package.loaded[n] = nil end", "unload")[0];
        foreach (string name in m_pLoadedNames) pUnload.Call(name);
        pUnload.Dispose();
        m_pLoadedNames.Clear();
    }

    //require 的加载器：在查找路径里找 name.lua (a.b -> a/b.lua)
    private byte[] LoadFromSearchPath(ref string filepath)
    {
        string path = FindInSearchPath(filepath);
        if (path == null) return null;
        // The module name is recorded before filepath is overwritten with the found path. The same
        // name can be recorded more than once.
        m_pLoadedNames.Add(filepath);
        filepath = path;
        return File.ReadAllBytes(path);
    }

    private string FindInSearchPath(string name)
    {
        // Example: "ui.main" gives "ui/main.lua", while "ui.main.lua" is kept as it is. The first
        // directory in list order that has the file wins, and null means not found.
        string rel = name.EndsWith(".lua") ? name : name.Replace('.', '/') + ".lua";
        foreach (string dir in m_pSearchPaths)
        {
            string path = Path.Combine(dir, rel);
            if (File.Exists(path)) return path;
        }
        return null;
    }
}

/// <summary>
/// ILuaTable over xLua's LuaTable. Two wrappers of the same Lua table are equal, so the table can
/// key a dictionary (UIMgr).
/// </summary>
public class XLuaTable : ILuaTable
{
    public LuaTable m_pTable;
    //_G 的包装不释放
    private bool m_bOwned;

    public XLuaTable(LuaTable pTable) : this(pTable, true)
    {
    }

    public XLuaTable(LuaTable pTable, bool bOwned)
    {
        m_pTable = pTable;
        m_bOwned = bOwned;
    }

    /// <summary>表格、函数取成 ILuaTable / ILuaFunction；没有这个键时为 null</summary>
    public TValue Get<TValue>(string key)
    {
        Type t = typeof(TValue);
        // Tables and functions are read as object and wrapped, so the caller gets an owned
        // wrapper. Other values of an object request come back as they are. Any other TValue goes
        // to xLua's own conversion.
        if (t == typeof(ILuaTable) || t == typeof(ILuaFunction) || t == typeof(object))
            return (TValue)XLuaEnv.Wrap(m_pTable.Get<object>(key));
        return m_pTable.Get<TValue>(key);
    }

    public void SetInPath<T>(string path, T val)
    {
        m_pTable.SetInPath(path, val);
    }

    public void Dispose()
    {
        // Disposing an unowned wrapper, such as the _G one, does nothing.
        if (m_bOwned) m_pTable.Dispose();
    }

    public override bool Equals(object obj)
    {
        XLuaTable other = obj as XLuaTable;
        return other != null && m_pTable.Equals(other.m_pTable);
    }

    public override int GetHashCode()
    {
        // The hash comes from the held table, so it agrees with Equals for two wrappers of the
        // same table.
        return m_pTable.GetHashCode();
    }
}

/// <summary>
/// ILuaFunction over xLua's LuaFunction; results come back wrapped like XLuaEnv.DoString's.
/// </summary>
public class XLuaFunction : ILuaFunction
{
    public LuaFunction m_pFunc;

    public XLuaFunction(LuaFunction pFunc)
    {
        m_pFunc = pFunc;
    }

    public object[] Call(params object[] args)
    {
        return XLuaEnv.Wrap(m_pFunc.Call(args));
    }

    public void Dispose()
    {
        // Releases the held function; this wrapper cannot be called after that.
        m_pFunc.Dispose();
    }

    public override bool Equals(object obj)
    {
        XLuaFunction other = obj as XLuaFunction;
        return other != null && m_pFunc.Equals(other.m_pFunc);
    }

    public override int GetHashCode()
    {
        return m_pFunc.GetHashCode();
    }
}
