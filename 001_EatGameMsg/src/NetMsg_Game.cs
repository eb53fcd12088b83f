/*
 * Static client side of the battle protocol. Init registers one handler per message id. Send
 * methods build payloads and pass them to SendMsg, and OnMsg handlers decode payloads and apply
 * them to characters found through GameUtil.FindPlayer, to MonsterMgr or to the battle and
 * role-choice UI. Payloads use one of two encodings: DataBuffer fields in a fixed order, which
 * sender and handler must match field for field, or protobuf messages through ProtobufHelper.
 * Player info can also arrive on the UDP socket that UpdateMsg polls.
 */
using System;
using System.Collections;
using EatGameMsg;
using DG.Tweening;
using LitJson;
using ProtoBuf;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class NetMsg_Game
{
    /// <summary>
    /// Null until assigned elsewhere, and UpdateMsg does nothing while it is null.
    /// </summary>
    public static UDPSocket m_UServer = null;
    static EatGameMsg.MsgRoleInfo OldRoleInfo = new EatGameMsg.MsgRoleInfo();

    /// <summary>
    /// Must run before battle messages arrive. Several ids here match the Send methods below, e.g.
    /// SendMotionState sends 1210, which OnMsgMotionState handles.
    /// </summary>
    public static void Init()
    {
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1151, OnMsgPlayerLeave);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1180, OnMsgPlayerInfo);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1170, OnMsgChooseRole);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1181, OnMsgPlayerHurt);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1190, OnMsgAddBuff);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1191, OnMsgDelBuff);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1210, OnMsgMotionState);
        
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1500, OnMsgMonsterEnterView);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1501, OnMsgMonsterLeaveView);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1502, OnMsgMonsterLocation);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1503, OnMsgMonsterAttack);

        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1516, OnMatchRoom);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1517, OnMatchRoomComplete);

        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(1520, OnMsgRoundTime);
    }

    public static void SendLeaveRoom()
    {
        // The null payload reaches SendMsg, which sends it with length 0.
        SendMsg(1518, null);
    }

    static void OnMsgRoundTime(int msgId,byte[] msgData)
    {
        // The payload is one float, stored as the UI's remaining round time.
        DataBuffer buff = new DataBuffer();
        buff.Attach(msgData);
        float fTime = buff.ReadFloat();
        UIBattle.instance.m_fLeftTime = fTime;
    }


    public static void SendMatch(bool matchOrCancel)
    {
        var buff = new DataBuffer();
        buff.AllocBuffer(10);
        buff.WriteBool(matchOrCancel);
        // Only the bytes written so far (GetPos) are copied, not the whole allocation. Every
        // DataBuffer sender in this class trims its payload this way.
        byte[] pBuffer = new byte[buff.GetPos()];
        System.Buffer.BlockCopy(buff.GetBuffer(), 0, pBuffer, 0, buff.GetPos());
        SendMsg(1515, pBuffer);
    }

    public static void OnMatchRoom(int nMsgId,byte[] msgData)
    {
        DataBuffer buffer = new DataBuffer();
        buffer.Attach(msgData);

        // One int32: the role id this client holds for the match. OnMsgChooseRole compares each
        // new role against it to pick the local player.
        UIBattle.instance.m_nRoleId = buffer.ReadInt32();
        UIChooseRole.instance.OnMatchRoom();
    }

    public static void OnMatchRoomComplete(int nMsgId, byte[] msgData)
    {
        // Unregisters itself first, so later 1517 messages skip this handler until Init registers
        // it again.
        LuaGameMain.instance.m_BattleMsgHandler.RemoveEvent(1517);
        UIChooseRole.instance.OnMatchRoomComplete();
    }
    //\怪物
    
    //怪物攻击
    public static void OnMsgMonsterAttack(int nMsgId, byte[] msgData)
    {
        DataBuffer buff = new DataBuffer();
        buff.Attach(msgData);
        // Field order: monster id, target role id, then an HP value passed on to StartAttack.
        int nMonsterID = buff.ReadInt32();
        int nRoleId = buff.ReadInt32();
        float fHP = buff.ReadFloat();
        MonsterMgr.instance.StartAttack(nMonsterID,nRoleId,fHP);
    }
    static public void OnMsgMonsterEnterView(int nMsgId, byte[] msgData)
    {
        DataBuffer buff = new DataBuffer();
        buff.Attach(msgData);
        int nID = buff.ReadInt32();
        int nTemplateId = buff.ReadInt32();
        float posx = buff.ReadFloat();
        float posy = buff.ReadFloat();
        // Layout: id, template id, x, y, an int passed to CreateNpc, then the name as a byte count
        // followed by that many UTF-8 bytes.
        int nLenfth = buff.ReadInt32();
        int nLenNum = buff.ReadInt32();
        string szName = buff.ReadUTF8String(nLenNum);//中文名字需要读取解析
        
        MonsterMgr.instance.CreateNpc(nID, new Vector3(posx, posy),nTemplateId,szName,nLenfth);
    }
    
    static public void OnMsgMonsterLeaveView(int nMsgId, byte[] msgData)
    {
        DataBuffer buff = new DataBuffer();
        buff.Attach(msgData);
        int nMonsterId = buff.ReadInt32();
        MonsterMgr.instance.NPCDead(nMonsterId);
    }

    public static void OnMsgMonsterLocation(int nMsgId, byte[] msgData)
    {
        DataBuffer buff = new DataBuffer();
        buff.Attach(msgData);
        int nMonsterId = buff.ReadInt32();
        float posx = buff.ReadFloat();
        float posy = buff.ReadFloat();
        // z is 0 because the two-argument Vector3 constructor leaves it at zero.
        MonsterMgr.instance.OnMonsterMove(nMonsterId,new Vector3(posx,posy));
    }
    /////////////怪物////////////////

    public static void SendMotionState(int nRoleId, Charactor2D.eMotionState eState,string ActionName,float ActionTime,float ActionSpeed)
    {
        byte []eMsg = ProtobufHelper.Serialize<EatGameMsg.MsgMotionState >(
            new EatGameMsg.MsgMotionState()
            {
                m_nRoleId = nRoleId,
                state = (int)eState,
                actionName = ActionName,
                fActionTime = ActionTime,
                fActionSpeed = ActionSpeed
            }
        );
        // The envelope carries 1210 as the inner id, the same id OnMsgMotionState is registered
        // for.
        SendToAllPlayerButMe(1210, eMsg);
    }

    public static void OnMsgMotionState(int nMsgId, byte[] msgData)
    {
        EatGameMsg.MsgMotionState msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgMotionState >(msgData);
        Charactor2D pRole = GameUtil.FindPlayer(msg.m_nRoleId);
        // Messages for roles not in GameUtil's player lookup are dropped. The other role handlers
        // below follow the same rule.
        if (pRole == null)
        {
            return;
        }
        pRole.ChangeMotionState((Charactor2D.eMotionState)msg.state, msg.actionName, msg.fActionTime, msg.fActionSpeed);
    }

    public static void SendDelBuff(Charactor2D pRole, int nBuffId)
    {
        byte[] msg = ProtobufHelper.Serialize<EatGameMsg.MsgDelBuff>(
            new EatGameMsg.MsgDelBuff()
            {
                nRoleID = pRole.m_nRoleId,
                nBuffId = nBuffId
            }
        );
        SendToAllPlayerButMe(1191, msg);
    }

    static void OnMsgDelBuff(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgDelBuff msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgDelBuff>(MsgData);
        Charactor2D pRole = GameUtil.FindPlayer(msg.nRoleID);
        if (pRole == null)
        {
            return;
        }
        // Only the first buff whose template id matches is destroyed, so with two copies of one
        // buff, one stays.
        Buff[] buffs = pRole.GetComponents<Buff>();
        foreach (Buff b in buffs)
        {
            if (b.m_nTemplateId == msg.nBuffId)
            {
                b.DestroyMyself();
                break;
            }
        }
    }

    public static void SendAddBuff(Charactor2D pMaker, Charactor2D pRole, int nBuffId)
    {
        byte[] msg = ProtobufHelper.Serialize<EatGameMsg.MsgAddBuff>(
            new EatGameMsg.MsgAddBuff()
            {
                nRoleID = pRole.m_nRoleId,
                nBuffId = nBuffId,
                nMakerRoleID = pMaker.m_nRoleId
            }
        );
        SendToAllPlayerButMe(1190, msg);
    }

    static void OnMsgAddBuff(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgAddBuff msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgAddBuff>(MsgData);
        Charactor2D pRole = GameUtil.FindPlayer(msg.nRoleID);
        if (pRole == null)
        {
            return;
        }
        // The buff is added only if both the target and the maker are found.
        Charactor2D pMaker = GameUtil.FindPlayer(msg.nMakerRoleID);
        if (pMaker == null)
        {
            return;
        }
        Buff pBuff = pRole.AddBuff(msg.nBuffId);
        pBuff.m_pMaker = pMaker;
    }

    private static float m_fLastSendPlayerInfoTime = 0f;
    public static void SendPlayerInfo(Charactor2D pRole, bool bMoveNow=false)
    {
        // Throttle: at most one send per 0.0333 s, about 30 a second. bMoveNow skips the limit and
        // is also sent, telling receivers to snap.
        if (!bMoveNow && Time.time - m_fLastSendPlayerInfoTime < 0.033333335f)
        {
            return;
        }
        m_fLastSendPlayerInfoTime = Time.time;
        
        var buff = new DataBuffer();
        buff.AllocBuffer(100);
        // Field order must match OnMsgPlayerInfo: id, motion state, buff move speed, x, y, input
        // x, y, model euler x, y, z, move-now flag, HP.
        buff.WriteInt32(pRole.m_nRoleId);
        buff.WriteInt32((int)pRole.m_MotionState);
        buff.WriteFloat(pRole.m_fBuffMoveSpeed);
        buff.WriteFloat(pRole.transform.position.x);
        buff.WriteFloat(pRole.transform.position.y);
        Vector2 _vInput;
        // The local character's input comes from CalcInput, and other characters send their stored
        // input.
        if (pRole is Charactor2D_My)
        {
            _vInput = (pRole as Charactor2D_My).CalcInput();
        }
        else
        {
            _vInput = pRole.GetInput();
        }
        buff.WriteFloat(_vInput.x);
        buff.WriteFloat(_vInput.y);
        buff.WriteFloat(pRole.m_pModelHolder.eulerAngles.x);
        buff.WriteFloat(pRole.m_pModelHolder.eulerAngles.y);
        buff.WriteFloat(pRole.m_pModelHolder.eulerAngles.z);
        buff.WriteBool(bMoveNow);
        buff.WriteInt32(pRole.m_nHp);
        byte[] pBuffer = new byte[buff.GetPos()];
        System.Buffer.BlockCopy(buff.GetBuffer(), 0, pBuffer, 0, buff.GetPos());
        SendMsg(1180, pBuffer);

        // A second, shorter message goes out on 1510 with id, x, y, HP and experience.
        buff = new DataBuffer();
        buff.AllocBuffer(100);
        buff.WriteInt32(pRole.m_nRoleId);
        buff.WriteFloat(pRole.transform.position.x);
        buff.WriteFloat(pRole.transform.position.y);
        buff.WriteInt32(pRole.m_nHp);
        buff.WriteInt32(pRole.m_nExp);
        pBuffer = new byte[buff.GetPos()];
        System.Buffer.BlockCopy(buff.GetBuffer(), 0, pBuffer, 0, buff.GetPos());
        SendMsg(1510, pBuffer);
    }

    public static void UpdateMsg()
    {
        if(m_UServer == null) return;
        
        // Handles at most one packet per call, decoded with the same layout as message 1180.
        var tagPa = m_UServer.GetPacket();
        if (tagPa != null)
        {
            OnMsgPlayerInfo(0,tagPa.m_Buff);
        }
    }

    private static void OnMsgPlayerInfo(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgRoleInfo pRoleInfo = new EatGameMsg.MsgRoleInfo();
        var buff = new DataBuffer();
        buff.Attach(MsgData);
        pRoleInfo.nRoleID = buff.ReadInt32();
        pRoleInfo.MotionState = buff.ReadInt32();
        pRoleInfo.fExtraMoveX = buff.ReadFloat();
        pRoleInfo.Pos_x = buff.ReadFloat();
        pRoleInfo.Pos_y = buff.ReadFloat();
        pRoleInfo.vInput_x = buff.ReadFloat();
        pRoleInfo.vInput_y = buff.ReadFloat();
        pRoleInfo.Rotate_x = buff.ReadFloat();
        pRoleInfo.Rotate_y = buff.ReadFloat();
        pRoleInfo.Rotate_z = buff.ReadFloat();
        pRoleInfo.bMoveNow = buff.ReadBool();
        pRoleInfo.HP = buff.ReadInt32();

        Charactor2D pRole = GameUtil.FindPlayer(pRoleInfo.nRoleID);
        if (pRole == null)
        {
            return;
        }
        // For the local character only the received input is applied, and the last non-zero input
        // is kept. Position, rotation, HP and state stay under local control.
        if (UIBattle.instance.m_MyRole == pRole)
        {
            pRole.m_vInput = new Vector2(pRoleInfo.vInput_x, pRoleInfo.vInput_y);
            if (pRole.m_vInput.x != 0 || pRole.m_vInput.y != 0)
            {
                pRole.m_vLastNoneZeroInput = pRole.m_vInput;
            }
            return;
        }
        pRole.m_fBuffMoveSpeed = pRoleInfo.fExtraMoveX;
        Vector3 Rotate = new Vector3(pRoleInfo.Rotate_x, pRoleInfo.Rotate_y, pRoleInfo.Rotate_z);
        // Rotation is only stored as a target here, and the model is not turned in this method.
        pRole.m_TargetRotation = Quaternion.Euler(Rotate);
        
        Vector2 input = new Vector2(pRoleInfo.vInput_x, pRoleInfo.vInput_y);
        pRole.m_vInput = input;

        Vector3 pos = new Vector3(pRoleInfo.Pos_x, pRoleInfo.Pos_y,pRole.transform.position.z);
        var dis = Vector3.Distance(pos, pRole.transform.position);
        // Catch-up speed grows with the square of the gap. A gap of 0.5 units gives 1.25, and any
        // gap from about 0.775 units up is capped at 1.6.
        pRole.m_fSyncMoveSpeed = 1+dis*dis;
        if (pRole.m_fSyncMoveSpeed >= 1.6f) pRole.m_fSyncMoveSpeed = 1.6f;

        // Old tweens are killed and the list emptied before Move, so tweens from an earlier update
        // stop running.
        foreach (Tweener tween in pRole.m_pTweener)
            tween.Kill();
        pRole.m_pTweener.Clear();
        pRole.Move(pos);

        // A flagged move, or a gap of 10 units or more, puts the transform straight at the
        // reported position.
        if (pRoleInfo.bMoveNow || dis >= 10f)
        {
            pRole.transform.position = pos;
        }

        if (pRole.m_nHp != pRoleInfo.HP)
        {
            pRole.m_nHp = pRoleInfo.HP;
            // Experience is set equal to the new HP.
            pRole.m_nExp = pRole.m_nHp;
            pRole.LifeChanged(false);
        }

        if ((int)pRole.m_MotionState != pRoleInfo.MotionState)
        {
            pRole.ChangeMotionState((Charactor2D.eMotionState)pRoleInfo.MotionState);
        }
    }

    private static void OnMsgPlayerLeave(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgPlayerId msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgPlayerId>(MsgData);
        
        Charactor2D pRole = GameUtil.FindPlayer((int)msg.RoleID);
        if (pRole == null)
        {
            return;
        }
        
        // Cleanup order: minimap marker, character list, then the GameObject. OnMsgChooseRole
        // repeats these three steps.
        MiniMap.instance.ClearPlayer(pRole);
        GameUtil.m_CharList.Remove(pRole);
        Object.Destroy(pRole.gameObject);
    }

    public static void SendPlayerHurt(int nBulletId,int nAttackerId,int nBeAttackerId,int nHP,bool bBoost)
    {
        byte[] msg = ProtobufHelper.Serialize<EatGameMsg.MsgPlayerHurt>(
            new EatGameMsg.MsgPlayerHurt()
            {
                nBulletId = nBulletId,
                nAttackerId = nAttackerId,
                nBeAttackerId = nBeAttackerId,
                nHP = nHP
            }
        );

        // The payload actually sent is four int32 values in the order OnMsgPlayerHurt reads them.
        DataBuffer buff = new DataBuffer();
        buff.AllocBuffer(20);
        buff.WriteInt32(nBulletId);
        buff.WriteInt32(nAttackerId);
        buff.WriteInt32(nBeAttackerId);
        buff.WriteInt32(nHP);
        byte[] pBuffer = new byte[buff.GetPos()];
        System.Buffer.BlockCopy(buff.GetBuffer(), 0, pBuffer, 0, buff.GetPos());
        SendMsg(1181, pBuffer);
    }

    static void OnMsgPlayerHurt(int nMsgId, byte[] MsgData)
    {
        DataBuffer buff = new DataBuffer();
        buff.Attach(MsgData);
        int nBulletId = buff.ReadInt32();
        int nAttackerId = buff.ReadInt32();
        int nBeAttackerId = buff.ReadInt32();
        int nHP = buff.ReadInt32();

        Charactor2D pBeAtker = GameUtil.FindPlayer(nBeAttackerId);
        Charactor2D pAtker = GameUtil.FindPlayer(nAttackerId);
        
        // The attacker may be null and is still passed on. The damage is taken from both HP and
        // experience.
        if (pBeAtker != null)
        {
            pBeAtker.AddHp(-nHP, pAtker);
            pBeAtker.AddExp(-nHP);
        }

        // A kill is counted when the target's HP is 0 or less after the damage, even if the
        // attacker was not found.
        if (pBeAtker != null && pBeAtker.m_nHp <= 0)
        {
            UIBattle.instance.AddKillNum(pAtker);
        }
    }

    public static void SendLogin()
    {
        EatGameMsg.MsgPlayerId msgPlayerid = new EatGameMsg.MsgPlayerId();
        byte[] msg = ProtobufHelper.Serialize<EatGameMsg.MsgPlayerId>(msgPlayerid);
    }
    static void OnMsgLoginRes(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgPlayerId msgPlayerid = ProtobufHelper.DeSerialize<EatGameMsg.MsgPlayerId>(MsgData);
        int nRoleId = (int)msgPlayerid.RoleID;
        UIBattle.instance.m_nRoleId = nRoleId;
        // Camp follows role id parity: 7 goes Left and 4 goes Right. A negative odd id gives -1
        // here and goes Right.
        if(nRoleId % 2 == 1)
            UIBattle.instance.m_eCamp = eCamp.Left;
        else
            UIBattle.instance.m_eCamp = eCamp.Right;
    }

    static void SendToAllPlayerButMe(int nMsgId, byte[] MsgData)
    {
        // The inner id and payload travel in a MsgSendToAllPlayer envelope sent as 1162.
        // SendToAllPlayer uses the same envelope on 1160, and SendToOnePlayer adds a target role
        // and sends on 1161.
        var buffer = ProtobufHelper.Serialize<EatGameMsg.MsgSendToAllPlayer>(
            new EatGameMsg.MsgSendToAllPlayer()
            {
                nCommand = nMsgId,
                extraMsg = MsgData
            }
        );
        SendMsg(1162, buffer);
    }

    public static void SendToAllPlayer(int nMsgId, byte[] MsgData)
    {
        byte[] msg = ProtobufHelper.Serialize<EatGameMsg.MsgSendToAllPlayer>(
            new EatGameMsg.MsgSendToAllPlayer()
            {
                nCommand = nMsgId,
                extraMsg = MsgData
            }
        );
        SendMsg(1160, msg);
    }

    static void SendToOnePlayer(int nRoleId, int nMsgId, byte[] MsgData)
    {
        byte[] msg = ProtobufHelper.Serialize<EatGameMsg.MsgSendToOnePlayer>(
            new EatGameMsg.MsgSendToOnePlayer()
            {
                nRoleID = nRoleId,
                nCommand = nMsgId,
                extraMsg = MsgData
            }
        );
        SendMsg(1161, msg);
    }

    public static void SendChooseRole(int nRoleId, int nTemplateId,string Name)
    {
        DataBuffer buff = new DataBuffer();
        buff.AllocBuffer(100);
        buff.WriteInt32(nRoleId);
        buff.WriteInt32(nTemplateId);
        // The name is written as a byte count plus its UTF-8 bytes, and OnMsgChooseRole reads it
        // back the same way.
        byte[] utf = System.Text.Encoding.UTF8.GetBytes(Name);
        buff.WriteInt32(utf.Length);
        buff.WriteBytes(utf, utf.Length);
        byte[] pBuffer = new byte[buff.GetPos()];
        System.Buffer.BlockCopy(buff.GetBuffer(), 0, pBuffer, 0, buff.GetPos());
        SendMsg(1170, pBuffer);
    }

    static void OnMsgChooseRole(int nMsgId, byte[] MsgData)
    {
        DataBuffer buff = new DataBuffer();
        buff.Attach(MsgData);
        int nRoleId = buff.ReadInt32();
        int nTemplateId = buff.ReadInt32();
        int uLen = buff.ReadInt32();
        string Name = buff.ReadUTF8String(uLen);

        Charactor2D pRole = GameUtil.FindPlayer(nRoleId);

        // A repeat for an existing role with the same template is ignored, so the character is not
        // rebuilt.
        if (pRole != null && pRole.m_nTemplateId == nTemplateId)
            return;

        // A role that picks another fish leaves its old one, as on 1151.
        if (pRole != null)
        {
            MiniMap.instance.ClearPlayer(pRole);
            GameUtil.m_CharList.Remove(pRole);
            Object.Destroy(pRole.gameObject);
        }
        
        // Model and settings come from the hero table, keyed by the template id as a string.
        JsonData baseInfo = GameUtil.m_pHeroCfg[nTemplateId.ToString()];
        bool bMy = false;
        Charactor2D pNewRole;
        var pRoleGo = AssetMgr.instance.LoadInstance("Prefabs/Role/" + baseInfo["model"]);
        // The role matching the id from OnMatchRoom becomes the local player. It gets
        // Charactor2D_My, is stored on UIBattle and BattleMain, and becomes the camera's follow
        // target.
        if(UIBattle.instance.m_nRoleId == nRoleId)
        {
            pNewRole = pRoleGo.AddComponent<Charactor2D_My>();
            UIBattle.instance.m_MyRole = pNewRole as Charactor2D_My;
            BattleMain.instance.m_MyRole = pNewRole as Charactor2D_My;
            Object.FindObjectOfType<MyFollowTarget>().target = pNewRole.transform;
            bMy = true;
            // Coroutines need a MonoBehaviour, so this static class runs CaclFrame on LuaGameMain.
            LuaGameMain.instance.StartCoroutine(CaclFrame());
        }
        else
        {
            pNewRole = pRoleGo.AddComponent<Charactor2D>();
            pNewRole.GetComponent<Rigidbody>().mass = 1000;
            pNewRole.m_vAutoDir = Vector2.zero;
        }
        // Every new role's model goes on the Enemy layer, the local one included.
        GameUtil.SetLayer(pNewRole.transform.Find("model").gameObject, LayerMask.NameToLayer("Enemy"));
        GameUtil.m_CharList.Add(pNewRole);
        pNewRole.m_nRoleId = nRoleId;
        
        Vector3 pt = pNewRole.GetBornPos();
        pNewRole.transform.position = new Vector3(pt.x, pt.y, pt.z);

        pNewRole.SetName(Name);
        pNewRole.Init(nTemplateId);
        pNewRole.LifeChanged(true);
    }
    
    static IEnumerator CaclFrame()
    {
        // Runs once for each local role created: it waits 3 seconds, then posts the notification.
        yield return new WaitForSeconds(3f);
        AppFacade.instance.SendNotification("CMD_AutoOptimizeLogic_Start");
    }

    static void SendMsg(int nMsgId, byte[] pBuffer)
    {
        // A null payload is sent with length 0, and otherwise the whole array length is sent.
        if(pBuffer == null)
            LuaGameMain.instance.m_BattleMsgHandler.SendMsg(nMsgId, null, 0);
        else
            LuaGameMain.instance.m_BattleMsgHandler.SendMsg(nMsgId, pBuffer, pBuffer.Length);
    }
}
