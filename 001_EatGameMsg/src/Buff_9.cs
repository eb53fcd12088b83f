/*
 * While active, raises the owner's level and level cap by a configured ratio. It then sets hit
 * points and the experience ratio from the hero level table for the raised level, and shows an
 * "Effect_skill" child. DestroyMyself divides the level back, restores hit points for that level,
 * resets the cap from general config and hides the effect. ResetController and GetClip swap six
 * animator states to their "_b" clips, taken from m_pPrimController.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Buff_9 : Buff
{
    private float m_fLvModifyRatio;
    private RuntimeAnimatorController m_pPrimController;
    public RuntimeAnimatorController m_pController;
    private Transform m_pEffect;

    public override void Start()
    {
        base.Start();
        // param1 is the extra fraction of level. It is unboxed as double before narrowing, so the
        // config must hold a double.
        this.m_fLvModifyRatio = (float) (double) this.m_pBuffCfg["param1"];
        int roleExperience = (int) this.m_Owner.m_pRoleCfg["experience"];
        // The cap is scaled like the level; with cap 10 and ratio 0.5 the result is 15.
        this.m_Owner.m_nMaxLevel = (int) (this.m_Owner.m_nMaxLevel * (this.m_fLvModifyRatio + 1f));
        // Level 4 with ratio 0.5 becomes 6; the clamp keeps the table index between 1 and the
        // raised cap.
        int boostedLevel = (int) (this.m_Owner.m_nLevel * (this.m_fLvModifyRatio + 1f));
        int level = Mathf.Clamp(boostedLevel, 1, this.m_Owner.m_nMaxLevel);
        this.m_Owner.m_nHp = (int) GameUtil.m_pHerosLevelCfg[this.m_Owner.m_nProfession][level]["life"];
        int levelExperience = (int) GameUtil.m_pHerosLevelCfg[this.m_Owner.m_nProfession][level]["experience"];
        // Current experience over the experience listed for the raised level, e.g. 300 / 600 gives
        // 0.5.
        this.m_Owner.m_fExpRatio = ((float) this.m_Owner.m_nExp) / levelExperience;
        this.m_Owner.LifeChanged(false);
        this.m_pEffect = GameUtil.FindChild(base.transform, "Effect_skill");
        this.ShowEffectOrNot(true);
    }

    private void ResetController()
    {
        AnimatorOverrideController controller = new AnimatorOverrideController();
        controller.name = "OnInflate";
        controller.runtimeAnimatorController = this.m_pPrimController;
        controller["Move"] = this.GetClip("Move_b");
        controller["Idle"] = this.GetClip("Idle_b");
        controller["Sprint"] = this.GetClip("Sprint_b");
        controller["Hit"] = this.GetClip("Hit_b");
        controller["Readyattack"] = this.GetClip("Readyattack_b");
        controller["Sprintattack"] = this.GetClip("Sprintattack_b");
        this.m_Owner.m_Animator.runtimeAnimatorController = controller;
    }

    private AnimationClip GetClip(string clipName)
    {
        foreach (AnimationClip clip in this.m_pPrimController.animationClips)
        {
            if (string.Equals(clip.name, clipName))
            {
                return clip;
            }
        }
        return null;
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        // Undoes the boost with a ceiling: level 6 at ratio 0.5 gives 6 / 1.5 = 4, and level 7
        // gives ceil(4.67) = 5.
        int level = (int) Mathf.Ceil(this.m_Owner.m_nLevel / (this.m_fLvModifyRatio + 1f));
        this.m_Owner.m_nHp = (int) GameUtil.m_pHerosLevelCfg[this.m_Owner.m_nProfession][level]["life"];
        this.m_Owner.LifeChanged(false);
        // The cap goes back to the general maximum instead of being divided back.
        this.m_Owner.m_nMaxLevel = (int) GameUtil.m_pGeneralCfg["MaxLevel"];
        this.m_Owner.m_fExpRatio = 1f;
        this.ShowEffectOrNot(false);
    }

    private void ShowEffectOrNot(bool isShow)
    {
        if (this.m_pEffect != null)
        {
            this.m_pEffect.gameObject.SetActive(isShow);
        }
    }
}
