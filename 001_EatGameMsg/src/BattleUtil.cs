/*
 * Applies combat results between two characters. OnDamage scales a hit by the attacker's config
 * multipliers and skill ratio, while OnDamageSwallow takes all of the defender's hp. In both, the
 * defender loses hp and experience, the attacker gains the same kinds, and a hurt message is sent.
 */
using Cfg;
using UnityEngine;

internal class BattleUtil
{
    public static void OnDamage(Charactor2D Attacker, Charactor2D Defener, int nDamage)
    {
        if (Defener == null)
        {
            return;
        }
        int nHurt = (int)((float)(double)Attacker.m_pRoleCfg["damage"] * nDamage);
        nHurt = (int)(nHurt * Attacker.m_fSkillRatio);
        // Clamping to the defender's current hp keeps a hit within what is left; e.g. config
        // damage 1.5, nDamage 10 and ratio 2 give 15 then 30, clamped to 20 if the defender has 20
        // hp.
        nHurt = Mathf.Clamp(nHurt, 0, Defener.m_nHp);
        int nGain = (int)((float)(double)Attacker.m_pRoleCfg["damageexperience"] * nDamage);
        nGain = (int)(nGain * Attacker.m_fSkillRatio);
        // The gain is also capped by the defender's hp, so the attacker never gains more than the
        // defender had.
        nGain = Mathf.Clamp(nGain, 0, Defener.m_nHp);
        Defener.AddHp(-nHurt, Attacker);
        Defener.AddExp(-nHurt);
        Attacker.AddHp(nGain, Attacker);
        Attacker.AddExp(nGain);
        NetMsg_Game.SendPlayerHurt(-1, Attacker.m_nRoleId, Defener.m_nRoleId, nHurt, false);
    }

    public static void OnDamageSwallow(Charactor2D Attacker, Charactor2D Defener)
    {
        if (Defener == null)
        {
            return;
        }
        int nHurt = Defener.m_nHp;
        Defener.AddHp(-nHurt, Attacker);
        Defener.AddExp(-nHurt);
        // The kill is counted only when AddHp leaves the defender at zero hp or below.
        if (Defener.m_nHp <= 0)
        {
            MySingleton<UIBattle>.instance.AddKillNum(Attacker);
        }
        int nGain = nHurt;
        if (nGain < 0)
        {
            nGain = 0;
        }
        Attacker.AddHp(nGain, Attacker);
        Attacker.AddExp(nGain);
        NetMsg_Game.SendPlayerHurt(-1, Attacker.m_nRoleId, Defener.m_nRoleId, nHurt, false);
    }
}
