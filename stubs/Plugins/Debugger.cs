// Stand-in for ToLua's LuaInterface.Debugger: its warnings go to the engine's log.
namespace LuaInterface
{
    public static class Debugger
    {
        public static void LogWarning(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(string.Format(format, args));
        }
    }
}
