using System;
using System.Collections.Generic;

/// <summary>
/// Lua虚拟机类
/// </summary>
public interface ILuaEnv
{
    /// <summary>
    /// 释放虚拟机
    /// </summary>
    void Dispose();

    /// <summary>
    /// 执行lua字符串，并返回lua的返回值
    /// </summary>
    /// <param name="chunk">lua字符串</param>
    /// <param name="chunkName">lua字符串表示的名字，方便代码追溯</param>
    /// <returns>lua返回值</returns>
    object[] DoString(string chunk, string chunkName);

    /// <summary>
    /// 每帧调用虚拟机的接口
    /// </summary>
    void Tick();

    /// <summary>
    /// lua gc
    /// </summary>
    void GC();

    /// <summary>
    /// 执行某个lua文件
    /// </summary>
    /// <param name="fileName">文件名</param>
    void DoFile(string fileName);

    /// <summary>
    /// LuaDLL.lua_gettop
    /// </summary>
    int GetTop();

    /// <summary>
    /// 获得Lua的_G
    /// </summary>
    /// <returns>_G对应的LuaTable</returns>
    ILuaTable GetGlobal();

    /// <summary>
    /// 增加可执行lua代码的loader
    /// </summary>
    /// <param name="loader">lua代码加载器</param>
    void AddLoader(Func<string, byte[]> loader);

    /// <summary>
    /// 清除历史加载记录并重设查找路径
    /// </summary>
    /// <param name="path">绝对查找路径列表</param> 
    void SetSearchPath(List<string> path);
}

/// <summary>
/// Lua表格类
/// </summary>
public interface ILuaTable
{
    /// <summary>
    /// 获取索引key的值，并尝试转换成TValue类型
    /// </summary>
    /// <param name="key">索引</param>
    TValue Get<TValue>(string key);
    /// <summary>
    /// 设置val到索引path中
    /// </summary>
    /// <param name="path">路径，.分割，比如a.b.c</param>
    void SetInPath<T>(string path, T val);

    /// <summary>
    /// 释放表格
    /// </summary>
    void Dispose();
}

/// <summary>
/// Lua函数类
/// </summary>
public interface ILuaFunction
{
    /// <summary>
    /// 执行一个Lua函数
    /// </summary>
    /// <param name="args">调用参数</param>
    /// <returns>lua返回值</returns>
    object[] Call(params object[] args);

    /// <summary>
    /// 释放函数
    /// </summary>
    void Dispose();
}
