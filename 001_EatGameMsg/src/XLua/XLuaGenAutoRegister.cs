namespace XLua.CSObjectWrap
{
    /// <summary>
    /// 生成包装类的注册：每创建一个 LuaEnv，LuaEnv 都会调用 Init。
    /// The wrapper's __Register runs the first time Lua meets the type (CS.UILoading, or an
    /// SDKEventHandle pushed to Lua).
    /// </summary>
    public static class XLuaGenAutoRegister
    {
        public static void Init(LuaEnv luaEnv, ObjectTranslator translator)
        {
            translator.DelayWrapLoader(typeof(UILoading), UILoadingWrap.__Register);
            translator.DelayWrapLoader(typeof(SDKEventHandle), SDKEventHandleWrap.__Register);
        }
    }
}
