/*
 * Declares the lists XLua reads to generate bindings between C# and Lua. Types in LuaCallCSharp
 * get wrappers so Lua scripts can use them. Delegate and interface types in CSharpCallLua get
 * adapters so that Lua functions can be held in them. The BlackList names members left out of
 * generation.
 */
using System;
using System.Collections.Generic;
using XLua;

/// <summary>
/// Each blacklist entry gives a type name, then a member name, then parameter type names where one
/// overload must be picked out, as in the FileInfo and DirectoryInfo access-control entries.
/// </summary>
public static class MyLuaGenConfig
{
	/// <summary>
	/// Engine math, scene and resource types sit beside the game's own managers, UI helpers and the
	/// PureMVC notification, so Lua code can work with both; a type not listed here gets no
	/// generated wrapper.
	/// </summary>
	[XLua.LuaCallCSharp(XLua.GenFlag.No)]
	public static List<Type> LuaCallCSharp = new List<Type>()
	{
		typeof(object),
		typeof(UnityEngine.Object),
		typeof(UnityEngine.Vector2),
		typeof(UnityEngine.Vector3),
		typeof(UnityEngine.Vector4),
		typeof(UnityEngine.Quaternion),
		typeof(UnityEngine.Color),
		typeof(UnityEngine.Ray),
		typeof(UnityEngine.Bounds),
		typeof(UnityEngine.Ray2D),
		typeof(UnityEngine.Time),
		typeof(UnityEngine.GameObject),
		typeof(UnityEngine.Component),
		typeof(UnityEngine.Behaviour),
		typeof(UnityEngine.Transform),
		typeof(UnityEngine.Resources),
		typeof(UnityEngine.TextAsset),
		typeof(UnityEngine.Keyframe),
		typeof(UnityEngine.AnimationCurve),
		typeof(UnityEngine.AnimationClip),
		typeof(UnityEngine.RuntimePlatform),
		typeof(UnityEngine.Application),
		typeof(UnityEngine.MonoBehaviour),
		typeof(UnityEngine.ParticleSystem),
		typeof(UnityEngine.SkinnedMeshRenderer),
		typeof(UnityEngine.Renderer),
		typeof(UnityEngine.WWW),
		typeof(System.Collections.Generic.List<int>),
		typeof(Action<string>),
		typeof(UnityEngine.Debug),
        typeof(PureMVC.Patterns.Notification),
        typeof(LuaBehaviour) ,
        typeof(AppFacade) ,
        typeof(LuaMediator) ,
        typeof(AdapterHelper) ,
        typeof(MsgHandler),
        typeof(AssetMgr) ,
        typeof(DataBuffer) ,
        typeof(UIEventListener),
        typeof(UnityEngine.EventSystems.EventSystem) ,
        typeof(UnityEngine.EventSystems.PointerEventData) ,
        typeof(UnityEngine.Rect),
	    typeof(UnityEngine.RectTransform),
        typeof(UnityEngine.UI.Button),
        typeof(LuaGameMain) ,
        typeof(LocalDataMgr),
        typeof(UILoading),
        typeof(GlobalData) ,
        typeof(GameUtil) ,
        typeof(SDKEventHandle) ,
        typeof(ConfigMgr) ,
        typeof(UnityEngine.Time),
        typeof(System.DateTime),
    };

	/// <summary>
	/// Each entry is a delegate or interface that a Lua function can be converted to, such as
	/// MsgHandler.HandleFuncDelegate, UIEventListener.VoidHandle and IEnumerator.
	/// </summary>
	[XLua.CSharpCallLua]
	public static List<Type> CSharpCallLua = new List<Type>()
	{
		typeof(Action),
		typeof(Func<double, double, double>),
		typeof(Action<string>),
		typeof(Action<double>),
		typeof(Action<PureMVC.Interfaces.INotification>),
		typeof(UnityEngine.Events.UnityAction),
		typeof(System.Collections.IEnumerator),
        typeof(MsgHandler.HandleFuncDelegate),
        typeof(UIEventListener.VoidHandle),
    };

	//黑名单
	[XLua.BlackList]
    public static List<List<string>> BlackList = new List<List<string>>()
    {
        new List<string>(){"UnityEngine.WWW", "movie"},
        new List<string>(){"UnityEngine.Texture2D", "alphaIsTransparency"},
        new List<string>(){"UnityEngine.Security", "GetChainOfTrustValue"},
        new List<string>(){"UnityEngine.CanvasRenderer", "onRequestRebuild"},
        new List<string>(){"UnityEngine.Light", "areaSize"},
        new List<string>(){"UnityEngine.AnimatorOverrideController", "PerformOverrideClipListCleanup"},
        new List<string>(){"UnityEngine.Application", "ExternalEval"},
        new List<string>(){"UnityEngine.GameObject", "networkView"}, //4.6.2 not support
        new List<string>(){"UnityEngine.Component", "networkView"},  //4.6.2 not support
        new List<string>(){"System.IO.FileInfo", "GetAccessControl", "System.Security.AccessControl.AccessControlSections"},
        new List<string>(){"System.IO.FileInfo", "SetAccessControl", "System.Security.AccessControl.FileSecurity"},
        new List<string>(){"System.IO.DirectoryInfo", "GetAccessControl", "System.Security.AccessControl.AccessControlSections"},
        new List<string>(){"System.IO.DirectoryInfo", "SetAccessControl", "System.Security.AccessControl.DirectorySecurity"},
        new List<string>(){"System.IO.DirectoryInfo", "CreateSubdirectory", "System.String", "System.Security.AccessControl.DirectorySecurity"},
        new List<string>(){"System.IO.DirectoryInfo", "Create", "System.Security.AccessControl.DirectorySecurity"},
        new List<string>(){"UnityEngine.MonoBehaviour", "runInEditMode" },
    };
}
