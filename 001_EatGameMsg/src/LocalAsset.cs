/*
 * Asset loader backed by Unity's Resources folders: LoadRes loads an asset by path and type, and
 * LoadInstance clones a loaded prefab into the scene.
 */
using System;
using UnityEngine;


/// <summary>
/// LocalAsset.LoadInstance 或者 Resources.LoadInstance 获得的对象 都需要 Destroy 否则 内存泄漏.
/// 目前LoadInstance所有的游戏对象都有不一样的加载他们的方式，这些地方需要使用者自己Destroy
/// </summary>
public class LocalAsset : ILoadAsset
{
    public LocalAsset()
    {

    }
    public void Init()
    {

    }
    public UnityEngine.Object LoadRes(string assetPath, Type type)
    {
        return Resources.Load(assetPath, type);
    }

    public void LoadResAsync(string assetPath, Type type, Action<string, UnityEngine.Object> loaded, Action<float> progress)
    {
        
    }

    public GameObject LoadInstance(string assetPath)
    {
        UnityEngine.Object res = LoadRes(assetPath, typeof(GameObject));
        // Each call makes a new copy of the prefab; the loaded asset itself is not placed in the
        // scene.
        GameObject gameObj = UnityEngine.Object.Instantiate(res) as GameObject;

        return gameObj;
    }

    public void LoadInstanceAsync(string assetPath, Action<string, UnityEngine.Object> loaded, Action<float> progress)
    {
    }

    /// <summary>
    /// Unload Asset resource or bundle
    /// </summary>
    public void ReleaseUnusedAssets()
    {
        // Unity frees the assets nothing references anymore, and this work runs asynchronously.
        Resources.UnloadUnusedAssets();
    } 
} 
