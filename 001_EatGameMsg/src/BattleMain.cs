/*
 * Runs the battle scene as a singleton. Start creates the joystick and battle UI, a MonsterMgr
 * object and the battle message layer, then schedules CheckCanEatItem every 0.1 s. Each LateUpdate
 * pumps NetMsg_Game and calls the Lua function MyBattleLateUpdate, which is abandoned after its
 * first exception. Pausing records a timestamp, and regaining focus 10 or more later disconnects.
 * OnDestroy closes the server connection and clears handlers and players.
 */
using UnityEngine;
using LuaInterface;
using System.Net.Sockets;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// @file BattleMain.cs
/// @brief 游戏逻辑主控
///
public class BattleMain : MySingleton<BattleMain>
{
	/// <summary>
	/// The local player's role; CheckCanEatItem does nothing until it is set.
	/// </summary>
	public Charactor2D_My m_MyRole;

	int m_nLastLockTime;	//最近一次锁屏时间

	MeshRenderer[] m_pSpines;
    bool m_bShouldUpdate = true;
	void Start()
    {
		GameObject joystick = (GameObject)AssetMgr.instance.LoadRes("Prefabs/UI/BattleJoystick", typeof(UnityEngine.Object));
		GameObject joystickGo = Instantiate(joystick, MySingleton<LuaGameMain>.instance.m_UIRoot.transform);
		joystickGo.name = "joystick";

		//战斗界面
		GameObject pUiBattle = AssetMgr.instance.LoadInstance ("Prefabs/UI/UI_Battle");
		pUiBattle.transform.SetParent (MySingleton<LuaGameMain>.instance.m_UIRoot.transform, false);
        pUiBattle.AddComponent<UIBattle>();
		pUiBattle.AddComponent<FPSAndPingRecord> ();

        //怪物管理器
        new GameObject("NPC_Mgr").AddComponent<MonsterMgr>();

        InitVar();

        //每0.1秒刷新一次
        InvokeRepeating("CheckCanEatItem", 0.1f, 0.1f);

        //初始化战斗的收发管理
        NetMsg_Game.Init();

        //清空用于qte选择目标判定的列表
		GameUtil.m_CharList.Clear();

    }
    
	//数据初始化
	void InitVar(){
    }

	void OnDestroy(){
        if (NetMsg_Game.m_UServer != null)
        {
            NetMsg_Game.m_UServer.Close();
            NetMsg_Game.m_UServer = null;
        }

        // Clears every event registration on LuaGameMain's battle message handler.
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveAllEvent();

        //清空列表的玩家
        GameUtil.ClearAllPlayers();

        StopAllCoroutines();
	}

	// 将游戏置为暂停或恢复状态 
	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			return;
		}
		GameUtil.OnPlayerEvent("8");
        //记录锁屏时间
		m_nLastLockTime = GameUtil.GetTimeStamp();
	}

	//游戏临时从后台切换回
	void OnApplicationFocus(bool hasFocus){

		//超过10秒无反应 直接结束
		if (hasFocus && m_nLastLockTime!=0 && GameUtil.GetTimeStamp()-m_nLastLockTime >= 10) {
			GameUtil.OnDisconnect ();
		}
		// 回来后清掉锁屏时间
		if (hasFocus) {
			// Zero means no pending pause, so later focus changes without a pause do not
			// disconnect.
			m_nLastLockTime = 0;
		}
	}

	//当程序即将退出时调用
	void OnApplicationQuit () {

	}


    void LateUpdate()
    {
        NetMsg_Game.UpdateMsg();

        if (m_bShouldUpdate)
        {
            // One failure turns off the Lua call for the rest of this object's life, while
            // NetMsg_Game.UpdateMsg still runs every frame.
            try
            {
                MySingleton<LuaGameMain>.instance.m_LuaEngine.CallGlobleFunc("MyBattleLateUpdate");
            }
            catch(Exception)
            {
                m_bShouldUpdate = false;
            }
        }
    }


    /// <summary>
    /// 检查可吃的物品
    /// </summary>
    void CheckCanEatItem()
    {

		if (!m_MyRole) {
			return;
		}

		//计算最终的作用值
		float scale = GameUtil.GetScale (m_MyRole.m_pAttackBox.transform);
		Vector3 objDir = m_MyRole.m_pModel.transform.right;
		objDir.z = 0;

		// The attack box center is scaled, turned to the model's facing by GetRealOffset and added
		// to the box position. The radius is the scaled box radius plus the SphereExtent config
		// value.
		Vector3 oriOffset = m_MyRole.m_pAttackBox.center * scale;
		Vector3 realOffset = GameUtil.GetRealOffset (oriOffset, objDir);
		Vector3 center = m_MyRole.m_pAttackBox.transform.position + realOffset;
		float radius = m_MyRole.m_pAttackBox.radius * scale + (float)(double)GameUtil.m_pGeneralCfg["SphereExtent"];

        Collider[] cis = Physics.OverlapSphere(center, radius, 1 << LayerMask.NameToLayer("Default"));
        int layer = LayerMask.NameToLayer("Default");
        foreach (Collider ci in cis)
        {
            if (ci.gameObject.layer != layer) {
				continue;
			}

			if (!(ci is BoxCollider)) {
				continue;
			}

			if (!ci.GetComponent<Item>()) {
				continue;
			}

			//已经被加过就不必再加了
			if (ci.GetComponent<ItemAttracter> ()) {
				// With the scan running every 0.1 s, this skip keeps an item that already has an
				// ItemAttracter from getting a second one.
				continue;
			}

            //主角（目标）
			ItemAttracter ia = ci.gameObject.AddComponent<ItemAttracter> ();
			ia.m_pTarget = m_MyRole;
        }
    }

	void RefreshSpine(){

	}


	public static bool PointInCamera(Vector3 pos)
	{
		Camera mainCam = Camera.main;
		// Get the world position of the four corners of the screen
		// 得到屏幕四个角的在场景中的世界坐标
		Vector3 bottomLeft = mainCam.ScreenToWorldPoint(Vector3.zero);
		Vector3 topRight = mainCam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

		// Half the visible size is added to each side, so the accepted area is twice the view's
		// width and height. For example, a view from x 0 to 10 accepts x from -5 to 15. Only x and
		// y are checked.
		Vector3 diff = topRight - bottomLeft;
		diff /= 2;

		// See whether object position is (including radius) inside the corners
		// 判断目标物体的位置是否在屏幕内（需要考虑半径碰撞盒）
		if (pos.x < bottomLeft.x - diff.x)
		{
			return false;
		}
		if (pos.y < bottomLeft.y - diff.y)
		{
			return false;
		}
		if (pos.x > topRight.x + diff.x)
		{
			return false;
		}
		if (pos.y > topRight.y + diff.y)
		{
			return false;
		}

		return true;
	}
}
