/*
 * Loads assets from Resources by path and parses JSON config files with LitJson. It can also
 * unload unused assets or held asset bundles, and then force a garbage collection.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleAssetMgr : MySingleton<SimpleAssetMgr>
{
    private float m_fLastUnloadTime;
    private Dictionary<string, GameObject> m_ObjCacheList = new Dictionary<string, GameObject>();
    /// <summary>
    /// This field is static, so every instance shares the held bundles; null means none are held.
    /// </summary>
    static private Dictionary<string, AssetBundle> m_AssetBundleList = null;

    public void ReleaseUnused()
    {
        // Records the time of the latest call.
        this.m_fLastUnloadTime = Time.time;
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public void ReleaseRes()
    {
        if (m_AssetBundleList != null)
        {
            foreach (KeyValuePair<string, AssetBundle> bundle in SimpleAssetMgr.m_AssetBundleList)
            {
                // Unload(true) also destroys the objects that were loaded from each bundle.
                bundle.Value.Unload(true);
            }
            SimpleAssetMgr.m_AssetBundleList = null;
            GC.Collect();
        }
    }

    public void InitLoad()
    {
        this.ReleaseRes();
    }

    public GameObject LoadObjectInstance(string assetPath)
    {
        UnityEngine.Object prefab = this.LoadRes(assetPath, typeof(UnityEngine.Object));
        return UnityEngine.Object.Instantiate(prefab) as GameObject;
    }

    public UnityEngine.Object LoadRes(string assetPath, Type type)
    {
        // A cached entry is returned without checking its type, so the type argument matters only
        // on a cache miss.
        if (this.m_ObjCacheList.ContainsKey(assetPath))
        {
            return this.m_ObjCacheList[assetPath];
        }
        UnityEngine.Object asset = Resources.Load(assetPath, type);
        // A failed load is logged and null is returned.
        if (asset == null)
        {
            Debug.LogError("Load Failed" + assetPath);
        }
        return asset;
    }

    public JsonData LoadConfig(string strPath)
    {
        TextAsset textAsset = this.LoadRes(strPath, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError(strPath + "配置载入失败");
        }
        // If loading failed, textAsset is null, and reading .text throws after the error has been
        // logged.
        return JsonMapper.ToObject(textAsset.text);
    }
}
