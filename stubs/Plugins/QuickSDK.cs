// Stand-in for the quicksdk sign-in and payment SDK. Sign-in answers through the listener with the
// account named by the setting QUICKSDK_ACCOUNT (none set: the sign-in fails); payment always answers
// unpaid; the native panels (toolbar, user centre, forum, customer service) are only logged.
using System;
using UnityEngine;

namespace quicksdk
{
    public class ErrorMsg
    {
        public string errMsg;
    }

    public class UserInfo
    {
        public string uid;
    }

    public class PayResult
    {
        public string cpOrderId;
    }

    public class GameRoleInfo
    {
        public string gameRoleID;
        public string gameRoleName;
        public string serverName;
    }

    /// <summary>
    /// What the SDK answers to.
    /// </summary>
    public abstract class QuickSDKListener
    {
        public abstract void onInitSuccess();
        public abstract void onLoginSuccess(UserInfo userInfo);
        public abstract void onLoginFailed(ErrorMsg errMsg);
        public abstract void onLogoutSuccess();
        public abstract void onPayFailed(PayResult msg);
        public abstract void onExitSuccess();
        public abstract void onShareFiled(ErrorMsg errMsg);
    }

    public class QuickSDK
    {
        private static QuickSDK m_instance;
        private QuickSDKListener m_listener;
        private UserInfo m_user;

        public static QuickSDK getInstance()
        {
            return m_instance ?? (m_instance = new QuickSDK());
        }

        public void setListener(QuickSDKListener listener)
        {
            m_listener = listener;
            listener.onInitSuccess();
        }

        public void login()
        {
            string account = Environment.GetEnvironmentVariable("QUICKSDK_ACCOUNT");
            if (string.IsNullOrEmpty(account))
            {
                m_listener.onLoginFailed(new ErrorMsg { errMsg = "no account signed in" });
                return;
            }
            int uid = 0;
            foreach (char c in account)
            {
                uid = (uid * 31 + c) & 0x7fffffff;
            }
            m_user = new UserInfo { uid = uid.ToString() };
            m_listener.onLoginSuccess(m_user);
        }

        public void logout()
        {
            m_user = null;
            m_listener.onLogoutSuccess();
        }

        public void pay(string cpOrderId, double amount)
        {
            Debug.Log("quicksdk pay " + cpOrderId + " " + amount + ": unpaid");
            m_listener.onPayFailed(new PayResult { cpOrderId = cpOrderId });
        }

        public void exit()
        {
            m_listener.onExitSuccess();
        }

        public void updateRole(GameRoleInfo role, string scene)
        {
            Debug.Log("quicksdk " + scene + " role " + role.gameRoleID + " " + role.gameRoleName + " on " + role.serverName);
        }

        public void share(string channel, string content)
        {
            m_listener.onShareFiled(new ErrorMsg { errMsg = "no " + channel + " client to share: " + content });
        }

        public void showPanel(string panel, bool show)
        {
            Debug.Log("quicksdk " + (show ? "show " : "hide ") + panel);
        }

        public void onPause(bool pause)
        {
            Debug.Log("quicksdk " + (pause ? "pause" : "resume"));
        }

        public string userId()
        {
            return m_user == null ? "" : m_user.uid;
        }

        public int channelType()
        {
            int type;
            return int.TryParse(Environment.GetEnvironmentVariable("QUICKSDK_CHANNEL"), out type) ? type : 0;
        }

        public bool isFunctionSupported(int functionKey)
        {
            // Always false here, so callers take their unsupported path for every function key.
            // The real SDK answers according to what the current channel supports.
            return false;
        }

        public string getConfigValue(string key)
        {
            return Environment.GetEnvironmentVariable("QUICKSDK_" + key) ?? "";
        }
    }
}
