/// <summary>
/// 适配辅助: exported to Lua by MyLuaGenConfig; it holds nothing the C# side calls.
/// </summary>
public static class AdapterHelper
{
}
