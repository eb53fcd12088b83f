/*
 * Holds a lazily created shared instance and a virtual hook for loading a UI asset by path and
 * passing the loaded object to a callback; the base hook has an empty body.
 */
using UnityEngine;
using PureSingle;
using System;
using System.Runtime.CompilerServices;

public class UIAssetMgr
{
    /// <summary>
    /// 加载method
    /// </summary>
    /// <param name="obj"></param>
    public delegate void LoadHandler(UnityEngine.Object obj);


    //================================
    protected static UIAssetMgr m_UIAssetMgr_Instance = null;
    /// <summary>
    /// Built on first read; since the field is protected, a subclass can assign it first to supply
    /// its own instance.
    /// </summary>
    public static UIAssetMgr UIAssetMgr_Instance
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (m_UIAssetMgr_Instance == null)
            {
                m_UIAssetMgr_Instance = new UIAssetMgr();
            }
            return m_UIAssetMgr_Instance;
        }
    }

    /// <summary>
    /// 为实例对一个窗口
    /// </summary>
    /// <param name="assetPath"></param>
    /// <param name="handler"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void UI_LoadObjectInstance(string assetPath, LoadHandler handler)
    {
    }
}
