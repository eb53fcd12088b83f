using Cfg;
using UnityEngine;

internal class BattleUtil
{
    /// <summary>
    /// Damage is the skill damage times the role's damage, times the skill ratio, capped at the
    /// defender's HP. For example 10 × 3 × 1.5 = 45, capped at HP 30 gives 30.
    /// </summary>
    public static void OnDamage(Charactor2D Attacker, Charactor2D Defener, int nDamage)
    {
        if (Defener == null)
        {
            return;
        }
        int num = (int)((float)(double)Attacker.m_pRoleCfg["damage"] * nDamage);
        num = (int)((float)num * Attacker.m_fSkillRatio);
        num = Mathf.Clamp(num, 0, Defener.m_nHp);
        // The attacker's heal and exp gain use the separate damageexperience factor with the same
        // cap, so they can differ from the damage dealt.
        int num2 = (int)((float)(double)Attacker.m_pRoleCfg["damageexperience"] * nDamage);
        num2 = (int)((float)num2 * Attacker.m_fSkillRatio);
        num2 = Mathf.Clamp(num2, 0, Defener.m_nHp);
        Defener.AddHp(-num, Attacker);
        Defener.AddExp(-num);
        Attacker.AddHp(num2, Attacker);
        Attacker.AddExp(num2);
        NetMsg_Game.SendPlayerHurt(-1, Attacker.m_nRoleId, Defener.m_nRoleId, num, false);
    }

    /// <summary>
    /// Takes all the defender's current HP at once. The gain is clamped at zero in case HP was
    /// already negative.
    /// </summary>
    public static void OnDamageSwallow(Charactor2D Attacker, Charactor2D Defener)
    {
        if (Defener == null)
        {
            return;
        }
        int num = Defener.m_nHp;
        Defener.AddHp(-num, Attacker);
        Defener.AddExp(-num);
        if (Defener.m_nHp <= 0)
        {
            MySingleton<UIBattle>.instance.AddKillNum(Attacker);
        }
        int num2 = num;
        if (num2 < 0)
        {
            num2 = 0;
        }
        Attacker.AddHp(num2, Attacker);
        Attacker.AddExp(num2);
        NetMsg_Game.SendPlayerHurt(-1, Attacker.m_nRoleId, Defener.m_nRoleId, num, false);
    }
}
