/*
 * Wraps a Unity Animator for one Charactor2D. Each Do* method cross-fades to a fixed state name
 * through playAnimation, resets playCountTime, and returns the target state's length in seconds,
 * or 0 when there is no animator. Update must be called every frame to advance playCountTime,
 * which stateFinish uses. The first stateFinish call after a new play only caches the clip name
 * and length and returns false; later calls return true once the counter passes that length. Clip
 * names are collected once at construction for containsClip.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterAnimator
{
    Charactor2D parent;
    Animator animator;

    float playCountTime;
    float currentAnimationTotalTime;
    string currentAnimationName;
    string nextAnimationName;
    /// <summary>
    /// Names of every clip in the controller at construction time; empty when there is no animator
    /// or controller.
    /// </summary>
    List<string> clipNameList = new List<string>();

    public CharacterAnimator(Animator pAnimator, Transform pTransform, Charactor2D pParent)
    {
        animator = pAnimator;
        parent = pParent;
        if (animator && animator.runtimeAnimatorController)
        {
            foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
            {
                clipNameList.Add(clip.name);
            }
        }

		currentAnimationName = string.Empty;
		nextAnimationName = string.Empty;
    }

    /// <summary>
    /// Animator 全局访问
    /// </summary>
    public Animator Animator
    {
        get
        {
            return animator;
        }
    }

    /// <summary>
    /// Animator刷新
    /// </summary>
    public void Update()
    {
		// Counts seconds since the last play call; only playAnimation and playAnimationFromStart
		// reset it.
		playCountTime += Time.deltaTime; 
    }

    public Charactor2D GetParent()
    {
        return parent;
    }
		
	//是否存在动作剪辑
	public bool containsClip(string clipName){
		return clipNameList.Contains (clipName);
	}

    /// <summary>
    /// PAUSE
    /// </summary>
    void pause()
    {
        animator.speed = 0f;
    }

    /// <summary>
    /// RESUME
    /// </summary>
    void resume()
    {
		animator.speed = 1.0f;
    }

    /// <summary>
    /// Go to next stage animation will change to NONE USE
    /// </summary>
    /// <returns></returns>
    public bool stateFinish()
    {
        // With no animator there is nothing to wait for, so the state counts as finished.
        if (animator == null)
        {
            return true;
        }

        if (!grenateCurrentAnimationInfo())
        {
            return false;
        }

		// For example, with a 0.8 s Attack clip the first check after playing only caches 0.8, and
		// a later check returns true once playCountTime exceeds 0.8.
		return playCountTime > currentAnimationTotalTime;
    }

    /// <summary>
    /// Animator State Information
    /// </summary>
    /// <returns></returns>
    public string getAnimatorInfo()
    {
        return ", playCountTime : " + playCountTime +
        ", current name : " + currentAnimationName + ", current length : " + currentAnimationTotalTime;
    }

    /// <summary>
    /// 播放自定义动作
    /// </summary>
    /// <param name="modelAniName"></param>
    /// <returns></returns>
    public float Play(string modelAniName)
    {
        return playAnimation(modelAniName, 0.1f);
    }

    /// <summary>
    /// 攻击A
    /// </summary>
    public float DoAttack()
    {
        return playAnimation("Attack", 0.1f);
    }

    public float DoSprintAttack()
    {
        return playAnimation("Sprintattack", 0.2f);
    }

    /// <summary>
    /// 受击
    /// </summary>
    public float DoHurt()
    {
        return playAnimation("Hit", 0.2f);
    }

    /// <summary>
    /// 休闲待机
    /// </summary>
    public void DoIdle()
    {
		playAnimation("Idle", 0.2f);
    }

    /// <summary>
    /// 死亡
    /// </summary>
    public void DoDie()
    {
		// A zero transition switches to Die immediately instead of blending.
		playAnimation("Die", 0f);
    }

    /// <summary>
    /// 跑步
    /// </summary>
    public void DoRunForward()
    {
		playAnimation("Move", 0.2f);
    }

    /// <summary>
    /// Uses the same Move state as DoRunForward.
    /// </summary>
    public void DoRunBackward()
    {
        playAnimation("Move", 0.2f);
    }

    public float DoRun()
    {
        return playAnimation("Sprint", 0.2f);
    }

    /// <summary>
    /// 预备攻击      有readyattack特效的 将动作直接变成空白 不需要播放 只需要瞬间finish则可以了 已经有最后1帧来维持最终姿态了
    /// </summary>
    public float DoAimTarget()
    {
		return playAnimation("readyattack",0f);
    }

    /// <summary>
    /// 跳跃
    /// </summary>
    public void DoJump()
    {
        playAnimation("JumpUp", 0.2f);
    }

    /// <summary>
    /// 跳跃
    /// </summary>
    public void DoJumpDown()
    {
        playAnimation("JumpDown", 0.2f);
    }

    public float DoSkill1()
    {
        return playAnimation("Skill1", 0.2f);
    }

    public void DoLieIn()
    {
        playAnimation("LieIn", 0.2f);
    }

    public float DoStandUp()
    {
        return playAnimation("StandUp", 0.2f);
    }

    public float DoBigSkill1()
    {
        return playAnimation("BigSkill1", 0.2f);
    }

    ////////////////////////////////
    /////////Extern
    ////////////////////////////////

    public bool IsDoingBigSkill1()
    {
        // Reads the current state on layer 0, so during a cross-fade into BigSkill1 this still
        // reports the previous state.
        return GetCurrAnimatorState().IsName("BigSkill1");
    }

    public void SetAnimatorTime(float deltaSpeed)
    {
        // Sets the playback speed directly: 0 freezes the animator the way pause does, and 1 is
        // normal speed.
        animator.speed = deltaSpeed;
    }

    public void SetAnimatorFloatParameter(string name, float fValue)
    {
        animator.SetFloat(name, fValue);
    }

    public AnimatorStateInfo GetCurrAnimatorState()
    {
        AnimatorStateInfo animatorInfo = animator.GetCurrentAnimatorStateInfo(0);
        return animatorInfo;
    }

    private float playAnimationFromStart(string clipName)
    {
        playCountTime = 0;

        if (animator)
        {
            nextAnimationName = clipName;
            // Layer -1 plays the first state found with this name, starting at normalized time 0.
            // Update(0) applies it at once, so the length read next belongs to the new state.
            animator.Play(clipName, -1, 0.0f);
            animator.Update(0.0f);
            return GetCurrAnimatorState().length;
        }
        else
        {
            Debug.LogError("[CharacterAnimator] playAnimation Error Unit:" + parent.ModelId + " action name:" + clipName + " not found, or animator is NULL");
            return 0f;
        }
    }

    private float playAnimation(string clipName, float transitionTime)
    {
        playCountTime = 0;

        //播放新的
        if (animator)
        {
            nextAnimationName = clipName;
            animator.CrossFadeInFixedTime(clipName, transitionTime);

            // Update(0) starts the cross-fade; while it blends, the new animation is the next state.
            animator.Update(0.0f);
            AnimatorStateInfo info = animator.IsInTransition(0) ? animator.GetNextAnimatorStateInfo(0) : GetCurrAnimatorState();
			// The full state length in seconds is returned, whatever the transition time.
			float duration = info.length;
			return duration;

        }
        else
        {
            Debug.LogError("[CharacterAnimator] playAnimation Error Unit:" + parent.ModelId + " action name:" + clipName + " not found, or animator is NULL");
            return 0f;
        }
    }

    /// <summary>
    /// 获取当前动作相关信息
    /// </summary>
    /// <returns></returns>
    private bool grenateCurrentAnimationInfo()
    {
        //动作变化了
        if (!currentAnimationName.Equals(nextAnimationName))
        {
            // Only runs when a different name has been played since the last cache; it reads the
            // first clip on layer 0.
            AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo(0);

            // When no clip is reported yet, nothing is cached and the next call tries again.
            if (clipInfos.Length == 0)//process not finished
            {
                return false;
            }

            currentAnimationTotalTime = clipInfos[0].clip.length;
            currentAnimationName = clipInfos[0].clip.name;//unstrip Name

            //刷新时直接不播完当前动作，以便能进入下一个循环
            return false;//not finish
        }

        // Reached only once the cached clip name equals the name last played, so stateFinish
        // relies on the state and its clip sharing a name.
        return true;//finish
    }
}
