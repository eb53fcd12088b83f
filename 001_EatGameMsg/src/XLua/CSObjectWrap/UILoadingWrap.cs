/*
 * Exposes UILoading to Lua through xLua: the register method builds a class table with no instance
 * members, a constructor callback and one static LoadNewScene function. Lua calls reach these
 * callbacks through the state pointer L, and each callback turns a C# exception into a Lua error.
 */
namespace XLua.CSObjectWrap
{
    using System;

    public class UILoadingWrap
    {
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // All counts are zero and no metamethods are given, so Lua objects of this type expose
            // no instance methods or fields.
            Utils.BeginObjectRegister(typeof(UILoading), L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(typeof(UILoading), L, translator, null, null, null, null, null);
            // The 2 matches the two class entries registered below.
            Utils.BeginClassRegister(typeof(UILoading), L, new XLua.LuaDLL.lua_CSFunction(UILoadingWrap.__CreateInstance), 2, 0, 0);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "LoadNewScene", new XLua.LuaDLL.lua_CSFunction(UILoadingWrap._m_LoadNewScene_xlua_st_));
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UILoading));
            Utils.EndClassRegister(typeof(UILoading), L, translator);
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try
            {
                // A stack top of 1 means only the class table was passed, i.e. a call with no
                // arguments; any other count falls through to the invalid-arguments error.
                if (XLua.LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    UILoading obj2 = new UILoading();
                    translator.Push(L, obj2);
                    return 1;
                }
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UILoading constructor!");
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_LoadNewScene_xlua_st_(IntPtr L)
        {
            try
            {
                // The first Lua argument is read as the scene name, and the second LoadNewScene
                // parameter is always passed as null.
                string str = XLua.LuaDLL.Lua.lua_tostring(L, 1);
                UILoading.LoadNewScene(str, null);
                // Returns 0 because nothing is pushed back to Lua.
                return 0;
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
        }
    }
}
