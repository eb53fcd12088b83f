// The host's part of the game, as the Unity player does it: the three scenes, the server address
// setting, and the frame loop with the device stand-in reading standard input.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host
{
    /// <summary>
    /// Registers the scenes and points the server buttons at the given address (not the fixed ones).
    /// </summary>
    public static void Setup(string serverIp)
    {
        UIIPSelector.m_sIp1 = serverIp;
        UIIPSelector.m_sIp2 = serverIp;
        UIIPSelector.m_sIp3 = serverIp;
        // The scenes are registered under these names, and Main loads "Loading" first.
        Player.RegisterScene("Loading", BuildLoading);
        Player.RegisterScene("GameStart", BuildGameStart);
        Player.RegisterScene("EatMain", BuildEatMain);
    }

    /// <summary>
    /// Makes a GameObject with a RectTransform and a Canvas under parent, or at the scene root when
    /// parent is null. Passing false keeps its local values.
    /// </summary>
    static GameObject Canvas(string name, Transform parent = null)
    {
        GameObject canvas = new GameObject(name);
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.transform.SetParent(parent, false);
        return canvas;
    }

    static void BuildLoading()
    {
        GameObject loading = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Loading");
        loading.transform.SetParent(Canvas("Canvas").transform, false);
        loading.AddComponent<UILoading>();
    }

    static void BuildGameStart()
    {
        GameObject servers = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_IPSelector");
        servers.transform.SetParent(Canvas("Canvas").transform, false);
        // An EventSystem is needed for the UI buttons to receive input.
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    static void BuildEatMain()
    {
        GameObject main = new GameObject("LuaGameMain");
        GameObject uiRoot = new GameObject("UIRoot");
        uiRoot.transform.SetParent(main.transform, false);
        Canvas("Canvas", uiRoot.transform);
        new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject camera = new GameObject("Main Camera");
        // The camera sits at z = -10 and looks at the z = 0 plane where everything below is
        // placed. An orthographic size of 5 shows 10 world units of height.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 5f;
        camera.AddComponent<MyFollowTarget>();

        Transform scene = new GameObject("Scene").transform;
        Transform born = new GameObject("BornPoint").transform;
        born.SetParent(scene, false);
        // Four born points at the corners (±8, ±8): i=0 is (-8,-8), i=1 is (8,-8), i=2 is (-8,8)
        // and i=3 is (8,8), named BornPoint1 to BornPoint4.
        for (int i = 0; i < 4; i++)
        {
            GameObject point = new GameObject("BornPoint" + (i + 1));
            point.transform.SetParent(born, false);
            point.transform.position = new Vector3(i % 2 == 0 ? -8 : 8, i < 2 ? -8 : 8, 0);
        }
        // A 3 × 3 grid of spawners with x and y each in {-12, 0, 12}, nine in all.
        for (int x = -12; x <= 12; x += 12)
        {
            for (int y = -12; y <= 12; y += 12)
            {
                GameObject spawner = new GameObject("ItemSpawner");
                spawner.transform.SetParent(scene, false);
                spawner.transform.position = new Vector3(x, y, 0);
                spawner.AddComponent<ItemSpawner>();
            }
        }
        GameObject npc = new GameObject("NPCSpawner");
        npc.transform.SetParent(scene, false);
        npc.AddComponent<NPCSpawner>();

        // Added after the rest of the scene is built, so all the objects above already exist when
        // this component is attached.
        main.AddComponent<LuaGameMain>();
    }
}

static class Program
{
    static void Main()
    {
        Host.Setup(Environment.GetEnvironmentVariable("EATGAME_SERVER") ?? "127.0.0.1");
        Player.LoadScene("Loading");
        Player.Run(Console.In);
    }
}
