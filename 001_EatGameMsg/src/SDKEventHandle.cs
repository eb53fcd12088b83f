/*
 * Creates one listener on first access and registers it with QuickSDK. Its action methods become
 * SDK requests: login, logout, pay, panels, role updates and shares. Of the callbacks, init
 * success, login success and login failure go to the Action fields. Login stores the uid as the
 * account id and logout clears it, exit success quits, and the rest only log.
 */
using System;
using PureSingle;
using quicksdk;
using UnityEngine;

/// <summary>
/// SDK事件: the actions Lua asks of the sign-in and payment SDK, and the SDK's answers. The answers
/// with a delegate field go on to whatever Lua set there.
/// </summary>
public class SDKEventHandle : QuickSDKListener
{
    private static SDKEventHandle m_instance;

    public static SDKEventHandle instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new SDKEventHandle();
                // The listener is set only on first access, so SDK callbacks reach this object
                // only after instance has been read.
                QuickSDK.getInstance().setListener(m_instance);
            }
            return m_instance;
        }
    }

    public Action m_onInitSuccess;
    public Action m_onLoginSuccess;
    public Action<ErrorMsg> m_onLoginFailed;

    // 当前角色
    GameRoleInfo GetRoleInfo()
    {
        // The server name is the chosen common server's ip, or empty before one is chosen.
        return new GameRoleInfo
        {
            gameRoleID = PureSingleton<GlobalData>.instance.m_nGUID.ToString(),
            gameRoleName = PureSingleton<LocalDataMgr>.instance.GetString("PlayerName"),
            serverName = PureSingleton<GlobalData>.instance.m_CommonServerData == null ? "" : PureSingleton<GlobalData>.instance.m_CommonServerData.ip,
        };
    }

    public void onLogin()
    {
        QuickSDK.getInstance().login();
    }

    public void onLogout()
    {
        QuickSDK.getInstance().logout();
    }

    // 切换账号
    public void onNext()
    {
        // Switching account starts the same login as onLogin.
        QuickSDK.getInstance().login();
    }

    public void onOk()
    {
        Debug.Log("SDK ok");
    }

    public void onPay()
    {
        // The order id is EAT followed by the Unix time in seconds from GetTimeStamp.
        QuickSDK.getInstance().pay("EAT" + GameUtil.GetTimeStamp(), 6);
    }

    public void onExit()
    {
        QuickSDK.getInstance().exit();
    }

    public void onExitConfirm()
    {
        // Confirming asks the SDK to exit; Application.Quit waits for onExitSuccess.
        QuickSDK.getInstance().exit();
    }

    public void onExitCancel()
    {
        Debug.Log("SDK exit cancelled");
    }

    public void onShowToolbar()
    {
        QuickSDK.getInstance().showPanel("toolbar", true);
    }

    public void onHideToolbar()
    {
        QuickSDK.getInstance().showPanel("toolbar", false);
    }

    public void onEnterUserCenter()
    {
        QuickSDK.getInstance().showPanel("user center", true);
    }

    public void onEnterBBS()
    {
        QuickSDK.getInstance().showPanel("bbs", true);
    }

    public void onEnterCustomer()
    {
        QuickSDK.getInstance().showPanel("customer service", true);
    }

    public void onUserId()
    {
        Debug.Log("SDK userId: " + QuickSDK.getInstance().userId());
    }

    public void onChannelType()
    {
        Debug.Log("SDK channelType: " + QuickSDK.getInstance().channelType());
    }

    public void onFuctionSupport(int functionKey)
    {
        Debug.Log("SDK function " + functionKey + " supported: " + QuickSDK.getInstance().isFunctionSupported(functionKey));
    }

    public void onGetConfigValue(string result)
    {
        Debug.Log("SDK config " + result + ": " + QuickSDK.getInstance().getConfigValue(result));
    }

    public void onPauseGame()
    {
        QuickSDK.getInstance().onPause(true);
    }

    public void onResumeGame()
    {
        QuickSDK.getInstance().onPause(false);
    }

    public void onCreatRole()
    {
        // Each role update sends a freshly built GameRoleInfo with its own type string.
        QuickSDK.getInstance().updateRole(GetRoleInfo(), "create");
    }

    public void onEnterGame()
    {
        QuickSDK.getInstance().updateRole(GetRoleInfo(), "enter");
    }

    public void onUpdateRoleInfo()
    {
        QuickSDK.getInstance().updateRole(GetRoleInfo(), "update");
    }

    public void onWeiboShare()
    {
        QuickSDK.getInstance().share("weibo", PureSingleton<LocalDataMgr>.instance.GetString("PlayerName"));
    }

    public void onWxShare()
    {
        QuickSDK.getInstance().share("wechat", PureSingleton<LocalDataMgr>.instance.GetString("PlayerName"));
    }

    public void onWxShareFriendCircle()
    {
        QuickSDK.getInstance().share("wechat moments", PureSingleton<LocalDataMgr>.instance.GetString("PlayerName"));
    }

    public override void onInitSuccess()
    {
        // Each forwarding callback is skipped when its field is unset.
        if (m_onInitSuccess != null)
        {
            m_onInitSuccess();
        }
    }

    public void onInitFailed(ErrorMsg errMsg)
    {
        // A failed init only logs, so m_onInitSuccess does not run.
        Debug.LogError("SDK init failed: " + errMsg.errMsg);
    }

    public override void onLoginSuccess(UserInfo userInfo)
    {
        // int.Parse throws on a uid that is not a whole number in int range, and then
        // m_onLoginSuccess is not reached.
        PureSingleton<GlobalData>.instance.m_nGUID = int.Parse(userInfo.uid);
        if (m_onLoginSuccess != null)
        {
            m_onLoginSuccess();
        }
    }

    public void onSwitchAccountSuccess(UserInfo userInfo)
    {
        // A switched account is handled the same way as a new login.
        onLoginSuccess(userInfo);
    }

    public override void onLoginFailed(ErrorMsg errMsg)
    {
        if (m_onLoginFailed != null)
        {
            m_onLoginFailed(errMsg);
        }
    }

    public override void onLogoutSuccess()
    {
        // After logout the account id is 0, which later role updates would send.
        PureSingleton<GlobalData>.instance.m_nGUID = 0;
    }

    public void onPaySuccess(PayResult payResult)
    {
        // Pay results are only logged by order id; no field is called.
        Debug.Log("SDK paid: " + payResult.cpOrderId);
    }

    public void onPayCancel(PayResult msg)
    {
        Debug.Log("SDK pay cancelled: " + msg.cpOrderId);
    }

    public override void onPayFailed(PayResult msg)
    {
        Debug.Log("SDK pay failed: " + msg.cpOrderId);
    }

    public override void onExitSuccess()
    {
        // The game quits only once the SDK reports its exit.
        Application.Quit();
    }

    public void onShareSuccess()
    {
        Debug.Log("SDK shared");
    }

    public void onShareCancel()
    {
        Debug.Log("SDK share cancelled");
    }

    public override void onShareFiled(ErrorMsg errMsg)
    {
        Debug.Log("SDK share failed: " + errMsg.errMsg);
    }
}
