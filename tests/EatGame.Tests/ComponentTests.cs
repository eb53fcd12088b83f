/*
 * Tests single game components by building bare objects or fish and driving them with Player.Step,
 * RunFor and Until, then checking transforms, materials, HP and skill times. Fish and Put build
 * and place a fish directly, with no battle set up. Arena instead enters a real battle with a peer
 * and strips the spawners, so exactly two fish meet. LastUse reads when a skill last started, and
 * tests compare it with a Time.time taken before the fish were placed. The one test that edits the
 * shared skill table reloads the config in a finally block, so later tests see the original row.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each component on the object the game puts it on, run by the frame loop. The base class
/// resets the player before each test (Player.Reset) and gives the arena for the own-fish components.
/// </summary>
public class ComponentTests : GameTestBase
{
    /// <summary>
    /// A shark as NetMsg_Game builds another player's fish, with the battle HUD there but not built
    /// (no own fish yet).
    /// </summary>
    static Charactor2D Fish(Vector3 pos)
    {
        // Loads the config tables before the fish reads them; the skill-event test makes the same
        // call to restore a row it edited.
        ConfigMgr.instance.Init();
        // An existing UIBattle is reused; otherwise one is added under a fresh Canvas and
        // disabled, so the frame loop never runs it.
        if (!UIBattle.instance)
        {
            GameObject hud = new GameObject("UI_Battle");
            hud.transform.SetParent(new GameObject("Canvas").transform, false);
            hud.AddComponent<UIBattle>().enabled = false;
        }
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/Role/shayu");
        // The fish gets plain Charactor2D rather than Charactor2D_My, so it is not the own fish; a
        // zero m_vAutoDir keeps it from swimming on by itself.
        Charactor2D fish = go.AddComponent<Charactor2D>();
        fish.m_vAutoDir = Vector2.zero;
        GameUtil.SetLayer(go.transform.Find("model").gameObject, LayerMask.NameToLayer("Enemy"));
        go.transform.position = pos;
        // LifeChanged(true) right after Init sets level and scale from the starting HP, as the
        // battle code does after AddHp.
        fish.Init(1001);
        fish.LifeChanged(true);
        return fish;
    }

    static void Put(Charactor2D fish, Vector3 pos)
    {
        // Sets the transform and also passes the same point to Move, so the fish's own move call
        // agrees with where it was placed.
        fish.transform.position = pos;
        fish.Move(pos);
    }

    /// <summary>
    /// The own fish (standing still) and another player's in the arena, with no computer fish or food.
    /// </summary>
    Charactor2D_My Arena(string name, out Charactor2D other)
    {
        other = GameUtil.FindPlayer(EnterWithPeer(name));
        // Removes the computer-fish spawner and every item spawner, so no third fish or food can
        // bite, feed or block the two fish under test.
        Object.Destroy(Find("NPCSpawner"));
        foreach (ItemSpawner spawner in Object.FindObjectsOfType<ItemSpawner>())
        {
            Object.Destroy(spawner.gameObject);
        }
        Charactor2D_My me = UIBattle.instance.m_MyRole;
        // A zero auto direction keeps the own fish still; its facing stays in m_vCurrentDir, which
        // the tests use to place the other fish.
        me.m_vAutoDir = Vector2.zero;
        // Apart, whatever born points they got, and past any bite of their meeting.
        Put(other, me.transform.position * -1f);
        Player.RunFor(1.2f);
        return me;
    }

    [Fact]
    public void UvAnimationsStepTheSheetAndScrollTheTexture()
    {
        GameObject water = new GameObject("water");
        MeshRenderer waterRenderer = water.AddComponent<MeshRenderer>();
        UVAnim scroll = water.AddComponent<UVAnim>();
        // The offset is expected to grow by speed times Direction per second: 0.5 × (1, -2) gives
        // (0.5, -1), so 0.5 s moves it by about (0.25, -0.5).
        scroll.Direction = new Vector2(1, -2);
        scroll.speed = 0.5f;
        // One step first, so the component has already run once when the starting offset and time
        // are read.
        Player.Step();
        Vector2 from = waterRenderer.material.GetTextureOffset("_Layer1Tex");
        float t0 = Time.time;
        Player.RunFor(0.5f);
        Vector2 moved = waterRenderer.material.GetTextureOffset("_Layer1Tex") - from;
        Assert.Equal(0.5f * (Time.time - t0), moved.x, 3);
        Assert.Equal(-1f * (Time.time - t0), moved.y, 3);
        // Only the renderer's own material moves; the offset on the shared material stays at zero.
        Assert.Equal(Vector2.zero, waterRenderer.sharedMaterial.GetTextureOffset("_Layer1Tex"));

        // A 2x2 sheet shown once from 0.3 s on, 0.2 s a tile, top row first; then the effect is gone.
        GameObject effect = new GameObject("effect");
        // The object stays inactive while the fields are set, so the component's setup on
        // activation already sees them.
        effect.SetActive(false);
        TextureUVAnimation sheet = effect.AddComponent<TextureUVAnimation>();
        sheet.mTilingsX = 2;
        sheet.mTilingsY = 2;
        sheet.changeInterval = 0.2f;
        sheet.mStartTime = 0.3f;
        sheet.LoopTimes = 1;
        sheet.isDestroyMyself = true;
        sheet.mTex = new Texture2D();
        effect.SetActive(true);
        MeshRenderer renderer = effect.GetComponent<MeshRenderer>();
        Material mat = renderer.sharedMaterial;
        Assert.False(renderer.enabled);
        // A 2 by 2 sheet shows a quarter of the texture, so each axis is scaled by 1/2.
        Assert.Equal(new Vector2(0.5f, 0.5f), mat.GetTextureScale("_MainTex"));
        // Starts with the offset before the first tile, so each later change is recorded once, in
        // order.
        List<Vector2> shown = new List<Vector2> { mat.GetTextureOffset("_MainTex") };
        Player.RunFor(0.2f);
        Assert.False(renderer.enabled);
        // The renderer stays hidden until mStartTime has passed (still off at 0.2 s), then turns
        // on.
        Until(() => renderer.enabled, 1f);
        Assert.Same(sheet.mTex, mat.mainTexture);
        // Polls every 0.03 s, well under the 0.2 s tile interval, so no tile is missed; the loop
        // ends when the effect destroys itself after its single loop, or fails after 3 s.
        for (float end = Time.time + 3f; effect; )
        {
            Player.RunFor(0.03f);
            Assert.True(Time.time < end, "never ended");
            if (shown[shown.Count - 1] != mat.GetTextureOffset("_MainTex"))
            {
                shown.Add(mat.GetTextureOffset("_MainTex"));
            }
        }
        // Rows start at the top because texture offsets count from the bottom: the top row is y
        // 0.5, left then right, then the bottom row is y 0.
        Assert.Equal(new[] { new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0, 0), new Vector2(0.5f, 0) }, shown);
    }

    [Fact]
    public void BackgroundLayersFollowTheCameraByTheirShare()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(4, 2, -10);
        BgMoveDiffSpeed bg = new GameObject("bg").AddComponent<BgMoveDiffSpeed>();
        GameObject far = new GameObject("far"), mid = new GameObject("mid"), near = new GameObject("near");
        bg.m_targetList = new[] { far, mid, near };
        // Each layer is placed at the camera position times its share: with the camera at (4, 2,
        // -10), 0.5 gives (2, 1, -5), 1 gives the camera position, and 0 stays at the origin.
        bg.m_pprecent = new[] { 0f, 0.5f, 1f };
        Player.Step();
        Assert.Equal(Vector3.zero, far.transform.position);
        Assert.Equal(new Vector3(2, 1, -5), mid.transform.position);
        Assert.Equal(new Vector3(4, 2, -10), near.transform.position);
        camera.transform.position += new Vector3(2, -4, 0);
        Player.Step();
        Player.Step();
        Assert.Equal(Vector3.zero, far.transform.position);
        // After the camera moves to (6, -2, -10), half of it is (3, -1, -5).
        Assert.Equal(new Vector3(3, -1, -5), mid.transform.position);
        Assert.Equal(new Vector3(6, -2, -10), near.transform.position);
    }

    [Fact]
    public void TimedComponentsActOnTheirTime()
    {
        Player.Step();
        GameObject tip = new GameObject("tip");
        DelayActive hide = tip.AddComponent<DelayActive>();
        hide.m_bActive = false;
        hide.m_fDelayTime = 0.5f;
        // Hides the tip after 0.5 s: it is still shown at 0.3 s and gone at 0.7 s.
        hide.StartCalc();
        // An inactive object is shown after the default second.
        GameObject shown = new GameObject("shown");
        shown.SetActive(false);
        shown.AddComponent<DelayActive>().StartCalc();
        GameObject blood = new GameObject("blood");
        blood.AddComponent<BloodEffectTimer>();
        Player.RunFor(0.3f);
        Assert.True(tip.activeSelf);
        Player.RunFor(0.4f);
        Assert.False(tip.activeSelf);
        // The component removes itself once it has acted, which is why showing the tip again later
        // does not hide it again.
        Assert.Null(tip.GetComponent<DelayActive>());
        Assert.False(shown.activeSelf);

        // Once only: shown again, the tip stays.
        tip.SetActive(true);
        Player.RunFor(0.8f);
        Assert.True(tip.activeSelf);
        Assert.True(shown.activeSelf);
        Assert.True(blood);
        Until(() => !blood, 1.2f);
        // None of the timed components may log an error while running.
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void DontDestroyKeepsItsObjectThroughASceneLoad()
    {
        GameObject keeper = new GameObject("keeper");
        keeper.AddComponent<DontDestroy>();
        GameObject other = new GameObject("other");
        // One frame runs before the scene load, so the component has had its first update.
        Player.Step();
        Player.LoadScene("GameStart");
        Assert.True(keeper);
        Assert.False(other);
        // The object from the GameStart scene shows that the load took place.
        Assert.NotNull(Find("001"));
    }

    [Fact]
    public void SkillAnimationEventReachesTheFishThreeParentsUp()
    {
        Charactor2D fish = Fish(Vector3.zero);
        SkillAnimatCtrl events = fish.m_pModel.AddComponent<SkillAnimatCtrl>();
        List<int> finished = new List<int>();
        fish.m_OnFinishUseSkill = id => finished.Add(id);
        try
        {
            // The bite's effect waits for the event of its animation.
            GameUtil.m_pSkillCfg["21001"]["IsHaveSkillEvent"] = 1;
            Player.Step();
            fish.UseSkill(21001);
            Player.Step();
            Assert.True(fish.IsAttacking());
            Assert.Empty(finished);
            events.DeploySkillEffect();
            // Only the animation event ends the skill, and it reports the skill id to
            // m_OnFinishUseSkill.
            Assert.Equal(new[] { 21001 }, finished);
            events.DeploySkillEffect();
            // A second event for the same use reports nothing more.
            Assert.Single(finished);
        }
        finally
        {
            ConfigMgr.instance.Init();
        }
    }

    [Fact]
    public void RewardFliesOutAndFeedsTheFishWhoseMouthTouchesIt()
    {
        Charactor2D fish = Fish(new Vector3(-10, 0, 0));
        Player.Step();
        GameObject reward = AssetMgr.instance.LoadInstance("Prefabs/Item/item");
        Vector3 drop = new Vector3(5, 5, 0);
        // Direction, Angle and halfLength set how the reward flies out; RewardValue is the HP the
        // eater gains, checked as hp + 5 below.
        reward.AddComponent<RewardItem>().Vo = new RewardItemVO { Direction = Vector3.right, Angle = 360, RewardValue = 5, pos = drop, halfLength = 1 };
        Vector3 start = reward.transform.position;
        // The reward is expected to start 4 to 6 units from the drop point, at double scale.
        Assert.InRange(Vector3.Distance(start, drop), 4f, 6f);
        Assert.Equal(2f, reward.transform.localScale.x, 3);
        Player.RunFor(0.5f);
        Vector3 moved = reward.transform.position - start;
        // After 0.5 s it has moved over 0.2 units, in nearly the same direction as the line from
        // the drop point to its start.
        Assert.True(moved.magnitude > 0.2f && Vector3.Dot(moved.normalized, (start - drop).normalized) > 0.99f);

        // Touching the fish but not its mouth, or the mouth of a protected fish: not eaten.
        int hp = fish.m_nHp, exp = fish.m_nExp;
        Transform mouth = fish.m_pModel.transform.Find("AttackBox");
        // TransformPoint turns the sphere's local centre into a world point, so the model's
        // position, turn and scale are all included.
        Vector3 mouthPos = mouth.TransformPoint(mouth.GetComponent<SphereCollider>().center);
        reward.transform.position = fish.transform.position - new Vector3(0.7f, 0, 0);
        Player.Step();
        Player.Step();
        fish.m_bIsProtected = true;
        reward.transform.position = mouthPos;
        Player.Step();
        Player.Step();
        Assert.True(reward);
        // A frame away from the mouth first, so the next placement is a new entry into the mouth
        // and not a stay.
        reward.transform.position = drop;
        Player.Step();
        fish.m_bIsProtected = false;
        reward.transform.position = mouthPos;
        Player.Step();
        Assert.False(reward);
        // Eating adds exactly RewardValue to HP and also raises experience.
        Assert.Equal(hp + 5, fish.m_nHp);
        Assert.True(fish.m_nExp > exp);
    }

    [Fact]
    public void ColliderNotifyReportsEnterStayAndExitOfTheAttackBox()
    {
        Charactor2D fish = Fish(Vector3.zero), other = Fish(new Vector3(5, 0, 0));
        ColliderNotify notify = fish.m_pModel.transform.Find("AttackBox").gameObject.AddComponent<ColliderNotify>();
        List<string> seen = new List<string>();
        notify.m_OnTriggerEnter = c => seen.Add("enter " + c.name);
        notify.m_OnTriggerExit = c => seen.Add("exit " + c.name);
        Player.Step();
        // The other fish starts 5 units away, outside the attack box.
        Assert.Empty(seen);
        Put(other, new Vector3(1.4f, 0, 0));
        Player.Step();
        Assert.Contains("enter fish", seen);
        seen.Clear();
        Player.Step();
        // A fish that stays inside reports no second enter.
        Assert.Empty(seen);
        // The stay handler is added only now, so the frame above could not report a stay.
        notify.m_OnTriggerStay = c => seen.Add("stay " + c.name);
        Player.Step();
        // Only collider names ending in " fish" are kept, so colliders of any other objects are
        // ignored.
        Assert.Equal(new[] { "stay fish" }, seen.FindAll(s => s.EndsWith(" fish")));
        seen.Clear();
        Put(other, new Vector3(5, 0, 0));
        Player.Step();
        Assert.Equal(new[] { "exit fish" }, seen.FindAll(s => s.EndsWith(" fish")));
        Assert.Equal(0, Player.ErrorCount);
    }

    /// <summary>
    /// When the own fish last started the skill (persists after the short attack state is over).
    /// </summary>
    static float LastUse(Charactor2D fish, int nSkillId)
    {
        // Kept on the skill entry, so it is still readable after the attack state has ended.
        return fish.FindSkill(nSkillId).m_fLastUseTime;
    }

    [Fact]
    public void AttractBoxBitesCloseFishAndSwallowsMuchSmallerOnes()
    {
        Charactor2D other;
        Charactor2D_My me = Arena("吞噬", out other);
        Vector3 back = me.m_vCurrentDir.normalized * -1f;
        int bite = me.GetSkillIdByIndex(0);
        float t = Time.time;
        // The other fish is placed 1.4 units behind the own fish, against its facing.
        Put(other, me.transform.position + back * 1.4f);
        Until(() => LastUse(me, bite) > t, 2f);
        Assert.Equal(bite, me.m_nCurrentSkillId);
        // The other player's fish does not bite back: its boxes act only on the own fish's side.
        Assert.True(LastUse(other, bite) < t);

        // Five levels bigger, the own fish swallows it whole, without a bite. Others' boxes do nothing.
        Put(other, me.transform.position + back * 8f);
        Until(() => !me.IsAttacking(), 2f);
        // Five levels above the prey. For example, prey at level 1 means level 6, and the "life"
        // of level 6 in the level table is the HP that LifeChanged turns into that level.
        int level = other.m_nLevel + 5;
        me.AddHp((int)GameUtil.m_pHerosLevelCfg[me.m_nProfession][level]["life"] - me.m_nHp, me);
        me.LifeChanged(true);
        Assert.Equal(level, me.m_nLevel);
        int hp = me.m_nHp, prey = other.m_nHp;
        t = Time.time;
        Put(other, me.transform.position + back * 2f);
        Until(() => other.IsDead(), 2f);
        Assert.True(LastUse(me, bite) < t);
        Assert.Equal(0, other.m_nHp);
        // Swallowing passes all of the prey's HP to the eater and counts one kill, with no bite
        // started.
        Assert.Equal(hp + prey, me.m_nHp);
        Assert.Equal(1, UIBattle.instance.m_nKillNum[me]);
    }

    [Fact]
    public void AutoAttackChargesAnEnemyInSightAhead()
    {
        Charactor2D other;
        Charactor2D_My me = Arena("冲锋", out other);
        Vector3 ahead = me.m_vCurrentDir.normalized;
        // JsonData converts explicitly to double, so the value is cast to double first and then to
        // float.
        float reach = (float)(double)GameUtil.m_pGeneralCfg["TurnTestingDistance"];
        float t = Time.time;
        // Placed 2.8 units behind: out of sight, so no charge.
        Put(other, me.transform.position - ahead * 2.8f);
        Player.RunFor(0.5f);
        // Placed one unit beyond the sight distance ahead: still no charge.
        Put(other, me.transform.position + ahead * (reach + 1f));
        Player.RunFor(0.5f);
        Assert.True(LastUse(me, 22110) < t);
        Put(other, me.transform.position + ahead * 2.8f);
        // Placed 2.8 units ahead, inside that distance, so skill 22110 starts.
        Until(() => LastUse(me, 22110) > t, 2f);
        Assert.Equal(22110, me.m_nCurrentSkillId);
    }
}
