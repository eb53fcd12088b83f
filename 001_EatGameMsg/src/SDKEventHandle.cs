using System;
using UnityEngine;

/// <summary>
/// SDK事件: the SDK's actions and answers, reached from Lua through SDKEventHandleWrap.
/// </summary>
public class SDKEventHandle : MonoBehaviour
{
    public static SDKEventHandle instance
    {
        get { throw new NotImplementedException(); }
    }

    public Action m_onInitSuccess;
    public Action m_onLoginSuccess;
    public Action<quicksdk.ErrorMsg> m_onLoginFailed;

    public void onLogin()
    {
        throw new NotImplementedException();
    }

    public void onLogout()
    {
        throw new NotImplementedException();
    }

    public void onPay()
    {
        throw new NotImplementedException();
    }

    public void onExit()
    {
        throw new NotImplementedException();
    }

    public void onExitConfirm()
    {
        throw new NotImplementedException();
    }

    public void onExitCancel()
    {
        throw new NotImplementedException();
    }

    public void onShowToolbar()
    {
        throw new NotImplementedException();
    }

    public void onHideToolbar()
    {
        throw new NotImplementedException();
    }

    public void onEnterUserCenter()
    {
        throw new NotImplementedException();
    }

    public void onEnterBBS()
    {
        throw new NotImplementedException();
    }

    public void onEnterCustomer()
    {
        throw new NotImplementedException();
    }

    public void onUserId()
    {
        throw new NotImplementedException();
    }

    public void onChannelType()
    {
        throw new NotImplementedException();
    }

    public void onPauseGame()
    {
        throw new NotImplementedException();
    }

    public void onResumeGame()
    {
        throw new NotImplementedException();
    }

    public void onCreatRole()
    {
        throw new NotImplementedException();
    }

    public void onEnterGame()
    {
        throw new NotImplementedException();
    }

    public void onUpdateRoleInfo()
    {
        throw new NotImplementedException();
    }

    public void onWeiboShare()
    {
        throw new NotImplementedException();
    }

    public void onWxShare()
    {
        throw new NotImplementedException();
    }

    public void onWxShareFriendCircle()
    {
        throw new NotImplementedException();
    }

    public void onNext()
    {
        throw new NotImplementedException();
    }

    public void onOk()
    {
        throw new NotImplementedException();
    }

    public void onInitSuccess()
    {
        throw new NotImplementedException();
    }

    public void onInitFailed(quicksdk.ErrorMsg errMsg)
    {
        throw new NotImplementedException();
    }

    public void onLoginSuccess(quicksdk.UserInfo userInfo)
    {
        throw new NotImplementedException();
    }

    public void onSwitchAccountSuccess(quicksdk.UserInfo userInfo)
    {
        throw new NotImplementedException();
    }

    public void onLoginFailed(quicksdk.ErrorMsg errMsg)
    {
        throw new NotImplementedException();
    }

    public void onLogoutSuccess()
    {
        throw new NotImplementedException();
    }

    public void onPaySuccess(quicksdk.PayResult payResult)
    {
        throw new NotImplementedException();
    }

    public void onPayCancel(quicksdk.PayResult msg)
    {
        throw new NotImplementedException();
    }

    public void onPayFailed(quicksdk.PayResult msg)
    {
        throw new NotImplementedException();
    }

    public void onExitSuccess()
    {
        throw new NotImplementedException();
    }

    public void onShareSuccess()
    {
        throw new NotImplementedException();
    }

    public void onShareCancel()
    {
        throw new NotImplementedException();
    }

    public void onShareFiled(quicksdk.ErrorMsg errMsg)
    {
        throw new NotImplementedException();
    }

    public void onFuctionSupport(int functionKey)
    {
        throw new NotImplementedException();
    }

    public void onGetConfigValue(string result)
    {
        throw new NotImplementedException();
    }
}
