using System;
using UnityEngine;

/// <summary>
/// 接 资源加载接口
/// </summary>
public interface ILoadAsset
{
    /// <summary>
    /// 初始化
    /// </summary>
    void Init();
    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="assetPath"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    UnityEngine.Object LoadRes(String assetPath, Type type);
    /// <summary>
    /// 异步加载资源
    /// </summary>
    /// <param name="assetPath"></param>
    /// <param name="type"></param>
    /// <param name="loaded"></param>
    /// <param name="progress"></param>
    void LoadResAsync(String assetPath, Type type, Action<String, UnityEngine.Object> loaded, Action<float> progress);
    /// <summary>
    /// 加载prefab
    /// </summary>
    /// <param name="assetPath"></param>
    /// <returns></returns>
    GameObject LoadInstance(String assetPath);
    /// <summary>
    /// 异步加载Prefab
    /// </summary>
    /// <param name="assetPath"></param>
    /// <param name="loaded"></param>
    /// <param name="progress"></param>
    void LoadInstanceAsync(string assetPath, Action<String, UnityEngine.Object> loaded, Action<float> progress);
    /// <summary>
    /// 释放无用资源
    /// </summary>
    void ReleaseUnusedAssets();
}
