/*
 * Creates one AssetMgr on first access, initialises its loader once and registers it as the
 * UIAssetMgr instance. Resource and instance loads are passed straight to that loader.
 */
using System;
using UnityEngine;

/// <summary>
/// 资源管理: loads through LocalAsset, and is the UIAssetMgr that loads the UI windows.
/// </summary>
public class AssetMgr : UIAssetMgr
{
    private static AssetMgr m_instance;
    private ILoadAsset m_pLoader = new LocalAsset();

    public static AssetMgr instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new AssetMgr();
                m_instance.m_pLoader.Init();
                // This is set only on first access, so the UI side sees this manager only after
                // something has read instance.
                m_UIAssetMgr_Instance = m_instance;
            }
            return m_instance;
        }
    }

    public UnityEngine.Object LoadRes(string assetPath, Type type)
    {
        return m_pLoader.LoadRes(assetPath, type);
    }

    public GameObject LoadInstance(string assetPath)
    {
        return m_pLoader.LoadInstance(assetPath);
    }

    public override void UI_LoadObjectInstance(string assetPath, LoadHandler handler)
    {
        // The load is synchronous, so the handler runs before this method returns.
        handler(LoadInstance(assetPath));
    }
}
