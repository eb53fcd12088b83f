// Replaces xLua's registration helpers (Utils) and its generation attributes over Debian's Lua 5.4.
// A generated __Register fills tables on the Lua stack between Begin*/End*; End* turns them into
// the type's object metatable or its class table (see ObjectTranslator.FinishObject/FinishClass).
using System;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    /// <summary>
    /// Begin*Register only push empty tables sized by the counts, RegisterFunc and RegisterObject
    /// fill them by absolute index, and End*Register hands the stack to the translator.
    /// </summary>
    public enum GenFlag { No = 0 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class CSharpCallLuaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class BlackListAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class ReflectionUseAttribute : Attribute { }

    public static class Utils
    {
        // stack during object registration: meta, methods, getters, setters
        public const int METHOD_IDX = -3, GETTER_IDX = -2, SETTER_IDX = -1;
        // stack during class registration: class table, static getters, static setters
        public const int CLS_IDX = -3, CLS_GETTER_IDX = -2;

        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count,
            int method_count, int getter_count, int setter_count, int type_id = -1)
        {
            LuaAPI.lua_createtable(L, 0, meta_count + 6);
            LuaAPI.lua_createtable(L, 0, method_count);
            LuaAPI.lua_createtable(L, 0, getter_count);
            LuaAPI.lua_createtable(L, 0, setter_count);
        }

        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer,
            lua_CSFunction csNewIndexer, Type base_type, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer)
        {
            // xLua's EndObjectRegister builds the indexers from csIndexer, base_type and the array
            // indexers; this stub ignores all of them.
            translator.FinishObject(L, type);
        }

        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int class_field_count,
            int static_getter_count, int static_setter_count)
        {
            ObjectTranslatorPool.Instance.Find(L).m_Creator = creator;
            LuaAPI.lua_createtable(L, 0, class_field_count);
            LuaAPI.lua_createtable(L, 0, static_getter_count);
            LuaAPI.lua_createtable(L, 0, static_setter_count);
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            translator.FinishClass(L, type);
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, lua_CSFunction func)
        {
            idx = LuaAPI.lua_absindex(L, idx);
            LuaAPI.lua_pushstring(L, name);
            ObjectTranslatorPool.Instance.Find(L).PushCSFunction(L, func);
            LuaAPI.lua_rawset(L, idx);
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj)
        {
            idx = LuaAPI.lua_absindex(L, idx);
            LuaAPI.lua_pushstring(L, name);
            translator.Push(L, obj);
            LuaAPI.lua_rawset(L, idx);
        }
    }
}
