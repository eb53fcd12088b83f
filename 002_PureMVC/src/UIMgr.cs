/*
 * Keeps the UI root and a map from each Lua window table to its GameObject. Add parents an object
 * under the root and records the pair. It then writes transform and gameObject into the table and
 * calls its Start. Remove destroys the mapped object and drops the entry. Init sets the root and
 * clears the map, so Add relies on it having run.
 */
using UnityEngine;
using LuaInterface;
using PureSingle;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class UIMgr : PureSingleton<UIMgr>
{
    //根节点
    private GameObject m_pUIRoot = null;
    //初始化
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(GameObject pUIRoot)
    {
        m_pUIRoot = pUIRoot;
        //清空lua与物体的关系
        m_LuaTable2GameObject.Clear();
    }

    //得到根节点
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject GetUIRoot()
    {
        return m_pUIRoot;
    }

    //添加窗口
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Add(GameObject pObj, ILuaTable pTable)
    {
        //先要挂上lua的脚本
        pObj = AddChildWithoutCopy(m_pUIRoot, pObj);

        // Instantiated objects carry a "(Clone)" suffix; stripping it restores the prefab name,
        // e.g. "Bag(Clone)" becomes "Bag".
        pObj.name = pObj.name.Replace("(Clone)", "");
        // Dictionary.Add throws for a table already present, so each table maps to one window at a
        // time.
        m_LuaTable2GameObject.Add(pTable, pObj);

        //添加到
        pTable.SetInPath("transform", pObj.transform);
        pTable.SetInPath("gameObject", pObj.gameObject);

        // Start runs only after transform and gameObject are written, so Lua code in Start can use
        // them.
        AppFacade.Instance.m_LuaEngine.CallClassFunc(pTable, "Start");
    }

    //移除窗口
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Remove(ILuaTable pTable)
    {
        // An unknown table only logs an error; nothing is destroyed.
        if (m_LuaTable2GameObject.ContainsKey(pTable) == false)
        {
            UnityEngine.Debug.LogError("销毁窗口lua类，找不到对应关系");
            return;
        }

        GameObject.Destroy(m_LuaTable2GameObject[pTable]);
        m_LuaTable2GameObject.Remove(pTable);
    }

    //录入一个对象到一个节点下面
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject AddChildWithoutCopy(GameObject parent, GameObject go)
    {
        if (go)
        {
            if (parent)
            {
                Transform t = go.transform;
                // Passing false keeps the local position, rotation and scale rather than the world
                // ones.
                t.SetParent(parent.transform, false);
            }
        }
        return go;
    }

    //添加子物体
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject AddChild(GameObject parent, GameObject prefab)
    {
        // Unlike AddChildWithoutCopy, this makes a copy of the prefab and resets its local
        // transform and layer to match the parent.
        GameObject go = UnityEngine.GameObject.Instantiate(prefab) as GameObject;

        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }


    private Dictionary<ILuaTable, GameObject> m_LuaTable2GameObject = new Dictionary<ILuaTable, GameObject>();
}
