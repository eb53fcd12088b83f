/*
 * Defines the protobuf-net wire contracts used between game clients and the server: a 3D vector,
 * two relay envelopes that wrap a command number and optional payload bytes for one or for all
 * players, and messages for role choice, movement, shooting, damage, buffs and round timing. Each
 * class pairs private fields with public properties, and each property's ProtoMember tag, not its
 * name or declaration order, fixes its place on the wire, so sender and receiver must keep tags
 * identical. Every class also holds an extension object where protobuf-net stores fields it does
 * not recognise, so they survive a read and write. Nested messages such as MsgVector3 are embedded
 * as length-prefixed sub-messages.
 */
using ProtoBuf;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace EatGameMsg
{
	//<summary>
	//Msg_Vector3
	//</summary>
	[Serializable, ProtoContract(Name="MsgVector3")]
	public partial class MsgVector3 : IExtensible
	{
		/// <summary>
		/// With FixedSize each float is written as 4 raw bytes after a one-byte key, so a whole
		/// vector costs 3 × (1 + 4) = 15 bytes whatever its values.
		/// </summary>
		private float _x;
		/// <summary>
		/// IsRequired makes protobuf-net write the field even when it holds the default 0, so a
		/// zero coordinate still appears on the wire.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name="x", DataFormat = DataFormat.FixedSize)]
		public float x
		{
			get { return _x; }
			set { _x = value; }
		}
		private float _y;
		[ProtoMember(2, IsRequired = true, Name="y", DataFormat = DataFormat.FixedSize)]
		public float y
		{
			get { return _y; }
			set { _y = value; }
		}
		private float _z;
		[ProtoMember(3, IsRequired = true, Name="z", DataFormat = DataFormat.FixedSize)]
		public float z
		{
			get { return _z; }
			set { _z = value; }
		}
		/// <summary>
		/// Holds fields read from the wire that have no matching ProtoMember in this class;
		/// Extensible.GetExtensionObject creates it on demand only when createIfMissing is true,
		/// otherwise it stays null.
		/// </summary>
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_SendToAllPlayer
	//</summary>
	[Serializable, ProtoContract(Name="MsgSendToAllPlayer")]
	public partial class MsgSendToAllPlayer : IExtensible
	{
		/// <summary>
		/// TwosComplement writes the int as a plain varint: a command of 5 takes 1 byte after the
		/// key, but any negative value such as -1 is sign-extended to 64 bits and takes 10 bytes.
		/// </summary>
		private int _nCommand;
		[ProtoMember(1, IsRequired = true, Name="nCommand", DataFormat = DataFormat.TwosComplement)]
		public int nCommand
		{
			get { return _nCommand; }
			set { _nCommand = value; }
		}
		/// <summary>
		/// Optional payload bytes, written as a length-delimited field; when null the field is left
		/// out entirely because ShouldSerializeextraMsg returns false.
		/// </summary>
		private byte[] _extraMsg;
		[ProtoMember(2, IsRequired = false, Name="extraMsg", DataFormat = DataFormat.Default)]
		public byte[] extraMsg
		{
			get { return _extraMsg; }
			set { _extraMsg = value; }
		}
		/// <summary>
		/// XmlIgnore keeps this helper out of XML output and Browsable(false) hides it from
		/// property grids; it only mirrors whether extraMsg holds bytes.
		/// </summary>
		[XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		public bool extraMsgSpecified
		{
			get { return extraMsg != null; }
			set
			{
				// Acts only when the requested state differs from the current one: setting false
				// on a non-null payload clears it, while setting true when extraMsg is null
				// assigns the same null again, so true cannot create a payload and extraMsg must
				// be assigned directly.
				if (value == (extraMsg == null))
				{
					extraMsg = value
					? this.extraMsg
					: null;
				}
			}
		}
		/// <summary>
		/// protobuf-net recognises the ShouldSerialize{Member} and Reset{Member} naming pattern and
		/// calls these private methods to decide whether to write extraMsg and to clear it.
		/// </summary>
		private bool ShouldSerializeextraMsg() { return extraMsgSpecified; }
		private void ResetextraMsg() { extraMsgSpecified = false; }
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_SendToOnePlayer
	//</summary>
	[Serializable, ProtoContract(Name="MsgSendToOnePlayer")]
	public partial class MsgSendToOnePlayer : IExtensible
	{
		/// <summary>
		/// Adds the target role at tag 1 and shifts nCommand and extraMsg to tags 2 and 3, so this
		/// envelope and MsgSendToAllPlayer cannot be read as each other.
		/// </summary>
		private int _nRoleID;
		[ProtoMember(1, IsRequired = true, Name="nRoleID", DataFormat = DataFormat.TwosComplement)]
		public int nRoleID
		{
			get { return _nRoleID; }
			set { _nRoleID = value; }
		}
		private int _nCommand;
		[ProtoMember(2, IsRequired = true, Name="nCommand", DataFormat = DataFormat.TwosComplement)]
		public int nCommand
		{
			get { return _nCommand; }
			set { _nCommand = value; }
		}
		private byte[] _extraMsg;
		[ProtoMember(3, IsRequired = false, Name="extraMsg", DataFormat = DataFormat.Default)]
		public byte[] extraMsg
		{
			get { return _extraMsg; }
			set { _extraMsg = value; }
		}
		[XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		public bool extraMsgSpecified
		{
			get { return extraMsg != null; }
			set
			{
				// Same rule as in MsgSendToAllPlayer: false clears an existing payload, true
				// leaves the property as it is.
				if (value == (extraMsg == null))
				{
					extraMsg = value
					? this.extraMsg
					: null;
				}
			}
		}
		private bool ShouldSerializeextraMsg() { return extraMsgSpecified; }
		private void ResetextraMsg() { extraMsgSpecified = false; }
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//MSg_PlayerId
	//</summary>
	[Serializable, ProtoContract(Name="MsgPlayerId")]
	public partial class MsgPlayerId : IExtensible
	{
		/// <summary>
		/// 64-bit here while the other messages carry role IDs as int; for any value in int range
		/// both encode to the same varint bytes, since negative ints are sign-extended to 64 bits
		/// anyway.
		/// </summary>
		private long _RoleID;
		[ProtoMember(1, IsRequired = true, Name="RoleID", DataFormat = DataFormat.TwosComplement)]
		public long RoleID
		{
			get { return _RoleID; }
			set { _RoleID = value; }
		}
		private string _Name;
		/// <summary>
		/// Strings are UTF-8 with a length prefix, so a four-character ASCII name takes 1 key byte
		/// + 1 length byte + 4 = 6 bytes.
		/// </summary>
		[ProtoMember(2, IsRequired = true, Name="Name", DataFormat = DataFormat.Default)]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_CreatePrefab
	//</summary>
	[Serializable, ProtoContract(Name="MsgCreatePrefab")]
	public partial class MsgCreatePrefab : IExtensible
	{
		private string _strPath;
		[ProtoMember(1, IsRequired = true, Name="strPath", DataFormat = DataFormat.Default)]
		public string strPath
		{
			get { return _strPath; }
			set { _strPath = value; }
		}
		/// <summary>
		/// Embedded MsgVector3 written as a length-delimited sub-message: key byte, length 15, then
		/// the 15 vector bytes, 17 bytes in all.
		/// </summary>
		private MsgVector3 _pos;
		[ProtoMember(2, IsRequired = true, Name="pos", DataFormat = DataFormat.Default)]
		public MsgVector3 pos
		{
			get { return _pos; }
			set { _pos = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_RolePosInfo
	//</summary>
	[Serializable, ProtoContract(Name="MsgRolePosInfo")]
	public partial class MsgRolePosInfo : IExtensible
	{
		/// <summary>
		/// Declares no fields, so it serializes to zero bytes of its own, and any fields a sender
		/// includes end up only in this extension object.
		/// </summary>
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_RoleInfo
	//</summary>
	[Serializable, ProtoContract(Name="MsgRoleInfo")]
	public partial class MsgRoleInfo : IExtensible
	{
		/// <summary>
		/// Tags in this class are 1, 6–8, 11, 12, 14–18 and 21; the gaps are legal on the wire, and
		/// a received tag that falls in a gap, such as 13, is kept in the extension object instead
		/// of being read into a property.
		/// </summary>
		private int _nRoleID;
		[ProtoMember(1, IsRequired = true, Name="nRoleID", DataFormat = DataFormat.TwosComplement)]
		public int nRoleID
		{
			get { return _nRoleID; }
			set { _nRoleID = value; }
		}
		/// <summary>
		/// Floats here are FixedSize like MsgVector3: for tags 1–15 the key fits in one byte, so
		/// this field costs 1 + 4 = 5 bytes.
		/// </summary>
		private float _fExtraMoveX;
		[ProtoMember(6, IsRequired = true, Name="fExtraMoveX", DataFormat = DataFormat.FixedSize)]
		public float fExtraMoveX
		{
			get { return _fExtraMoveX; }
			set { _fExtraMoveX = value; }
		}
		private int _HP;
		[ProtoMember(7, IsRequired = true, Name="HP", DataFormat = DataFormat.TwosComplement)]
		public int HP
		{
			get { return _HP; }
			set { _HP = value; }
		}
		/// <summary>
		/// A plain int on the wire; the receiver gets whatever number the sender stored, with no
		/// range check in this class.
		/// </summary>
		private int _MotionState;
		[ProtoMember(8, IsRequired = true, Name="MotionState", DataFormat = DataFormat.TwosComplement)]
		public int MotionState
		{
			get { return _MotionState; }
			set { _MotionState = value; }
		}
		private float _Pos_x;
		[ProtoMember(11, IsRequired = true, Name="Pos_x", DataFormat = DataFormat.FixedSize)]
		public float Pos_x
		{
			get { return _Pos_x; }
			set { _Pos_x = value; }
		}
		private float _Pos_y;
		[ProtoMember(12, IsRequired = true, Name="Pos_y", DataFormat = DataFormat.FixedSize)]
		public float Pos_y
		{
			get { return _Pos_y; }
			set { _Pos_y = value; }
		}
		private float _Rotate_x;
		[ProtoMember(14, IsRequired = true, Name="Rotate_x", DataFormat = DataFormat.FixedSize)]
		public float Rotate_x
		{
			get { return _Rotate_x; }
			set { _Rotate_x = value; }
		}
		private float _Rotate_y;
		[ProtoMember(15, IsRequired = true, Name="Rotate_y", DataFormat = DataFormat.FixedSize)]
		public float Rotate_y
		{
			get { return _Rotate_y; }
			set { _Rotate_y = value; }
		}
		/// <summary>
		/// Tag 16 is the first in this class whose key needs two varint bytes ((16 &lt;&lt; 3) | 5
		/// = 133, above 127), so this float costs 6 bytes against 5 for tags up to 15.
		/// </summary>
		private float _Rotate_z;
		[ProtoMember(16, IsRequired = true, Name="Rotate_z", DataFormat = DataFormat.FixedSize)]
		public float Rotate_z
		{
			get { return _Rotate_z; }
			set { _Rotate_z = value; }
		}
		private float _vInput_x;
		[ProtoMember(17, IsRequired = true, Name="vInput_x", DataFormat = DataFormat.FixedSize)]
		public float vInput_x
		{
			get { return _vInput_x; }
			set { _vInput_x = value; }
		}
		private float _vInput_y;
		[ProtoMember(18, IsRequired = true, Name="vInput_y", DataFormat = DataFormat.FixedSize)]
		public float vInput_y
		{
			get { return _vInput_y; }
			set { _vInput_y = value; }
		}
		/// <summary>
		/// Bools are written as varint 0 or 1; being required, false is still sent and costs 3
		/// bytes (two-byte key for tag 21, then the value).
		/// </summary>
		private bool _bMoveNow;
		[ProtoMember(21, IsRequired = true, Name="bMoveNow", DataFormat = DataFormat.Default)]
		public bool bMoveNow
		{
			get { return _bMoveNow; }
			set { _bMoveNow = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_PlayerMove
	//</summary>
	[Serializable, ProtoContract(Name="MsgPlayerMove")]
	public partial class MsgPlayerMove : IExtensible
	{
		private int _RoleID;
		[ProtoMember(1, IsRequired = true, Name="RoleID", DataFormat = DataFormat.TwosComplement)]
		public int RoleID
		{
			get { return _RoleID; }
			set { _RoleID = value; }
		}
		/// <summary>
		/// Cell coordinates are signed varints; a negative cell such as -1 takes 10 bytes, a small
		/// positive one a single byte.
		/// </summary>
		private int _CellX;
		[ProtoMember(2, IsRequired = true, Name="CellX", DataFormat = DataFormat.TwosComplement)]
		public int CellX
		{
			get { return _CellX; }
			set { _CellX = value; }
		}
		private int _CellY;
		[ProtoMember(3, IsRequired = true, Name="CellY", DataFormat = DataFormat.TwosComplement)]
		public int CellY
		{
			get { return _CellY; }
			set { _CellY = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_Shoot
	//</summary>
	[Serializable, ProtoContract(Name="MsgShoot")]
	public partial class MsgShoot : IExtensible
	{
		/// <summary>
		/// The largest message here: ints, floats and a bool, plus a nested MsgVector3 at tag 4 and
		/// a required string at tag 13.
		/// </summary>
		private int _RoleID;
		[ProtoMember(1, IsRequired = true, Name="RoleID", DataFormat = DataFormat.TwosComplement)]
		public int RoleID
		{
			get { return _RoleID; }
			set { _RoleID = value; }
		}
		private int _nTemplatetId;
		[ProtoMember(2, IsRequired = true, Name="nTemplatetId", DataFormat = DataFormat.TwosComplement)]
		public int nTemplatetId
		{
			get { return _nTemplatetId; }
			set { _nTemplatetId = value; }
		}
		private float _Angle;
		[ProtoMember(3, IsRequired = true, Name="Angle", DataFormat = DataFormat.FixedSize)]
		public float Angle
		{
			get { return _Angle; }
			set { _Angle = value; }
		}
		/// <summary>
		/// Nested sub-message written with its own length prefix, 17 bytes including key and length
		/// as traced for MsgCreatePrefab.
		/// </summary>
		private MsgVector3 _Pos;
		[ProtoMember(4, IsRequired = true, Name="Pos", DataFormat = DataFormat.Default)]
		public MsgVector3 Pos
		{
			get { return _Pos; }
			set { _Pos = value; }
		}
		private int _BulletId;
		[ProtoMember(5, IsRequired = true, Name="BulletId", DataFormat = DataFormat.TwosComplement)]
		public int BulletId
		{
			get { return _BulletId; }
			set { _BulletId = value; }
		}
		private int _SkillId;
		[ProtoMember(6, IsRequired = true, Name="SkillId", DataFormat = DataFormat.TwosComplement)]
		public int SkillId
		{
			get { return _SkillId; }
			set { _SkillId = value; }
		}
		private int _Camp;
		[ProtoMember(7, IsRequired = true, Name="Camp", DataFormat = DataFormat.TwosComplement)]
		public int Camp
		{
			get { return _Camp; }
			set { _Camp = value; }
		}
		private float _Power;
		[ProtoMember(8, IsRequired = true, Name="Power", DataFormat = DataFormat.FixedSize)]
		public float Power
		{
			get { return _Power; }
			set { _Power = value; }
		}
		private float _fPowerPercent;
		[ProtoMember(9, IsRequired = true, Name="fPowerPercent", DataFormat = DataFormat.FixedSize)]
		public float fPowerPercent
		{
			get { return _fPowerPercent; }
			set { _fPowerPercent = value; }
		}
		private bool _bFlip;
		[ProtoMember(10, IsRequired = true, Name="bFlip", DataFormat = DataFormat.Default)]
		public bool bFlip
		{
			get { return _bFlip; }
			set { _bFlip = value; }
		}
		private int _AttackCellX;
		[ProtoMember(11, IsRequired = true, Name="AttackCellX", DataFormat = DataFormat.TwosComplement)]
		public int AttackCellX
		{
			get { return _AttackCellX; }
			set { _AttackCellX = value; }
		}
		private int _AttackCellY;
		[ProtoMember(12, IsRequired = true, Name="AttackCellY", DataFormat = DataFormat.TwosComplement)]
		public int AttackCellY
		{
			get { return _AttackCellY; }
			set { _AttackCellY = value; }
		}
		/// <summary>
		/// protobuf-net matches fields by tag when reading, so this last field may arrive in any
		/// position in the byte stream.
		/// </summary>
		private string _NewBulletPrefab;
		[ProtoMember(13, IsRequired = true, Name="NewBulletPrefab", DataFormat = DataFormat.Default)]
		public string NewBulletPrefab
		{
			get { return _NewBulletPrefab; }
			set { _NewBulletPrefab = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_DestroyBullet
	//</summary>
	[Serializable, ProtoContract(Name="MsgDestroyBullet")]
	public partial class MsgDestroyBullet : IExtensible
	{
		/// <summary>
		/// A single-field message: for bullet 300 the encoding is 1 key byte + 2 varint bytes = 3
		/// bytes.
		/// </summary>
		private int _nBulletId;
		[ProtoMember(1, IsRequired = true, Name="nBulletId", DataFormat = DataFormat.TwosComplement)]
		public int nBulletId
		{
			get { return _nBulletId; }
			set { _nBulletId = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_PlayerHurt
	//</summary>
	[Serializable, ProtoContract(Name="MsgPlayerHurt")]
	public partial class MsgPlayerHurt : IExtensible
	{
		private int _nBulletId;
		[ProtoMember(1, IsRequired = true, Name="nBulletId", DataFormat = DataFormat.TwosComplement)]
		public int nBulletId
		{
			get { return _nBulletId; }
			set { _nBulletId = value; }
		}
		private int _nAttackerId;
		[ProtoMember(2, IsRequired = true, Name="nAttackerId", DataFormat = DataFormat.TwosComplement)]
		public int nAttackerId
		{
			get { return _nAttackerId; }
			set { _nAttackerId = value; }
		}
		private int _nBeAttackerId;
		[ProtoMember(3, IsRequired = true, Name="nBeAttackerId", DataFormat = DataFormat.TwosComplement)]
		public int nBeAttackerId
		{
			get { return _nBeAttackerId; }
			set { _nBeAttackerId = value; }
		}
		/// <summary>
		/// Written as a signed varint like the ids above; a negative value would take 10 bytes.
		/// </summary>
		private int _nHP;
		[ProtoMember(4, IsRequired = true, Name="nHP", DataFormat = DataFormat.TwosComplement)]
		public int nHP
		{
			get { return _nHP; }
			set { _nHP = value; }
		}
		/// <summary>
		/// Required bool, so false is still written as key plus a 0 byte.
		/// </summary>
		private bool _bBoost;
		[ProtoMember(5, IsRequired = true, Name="bBoost", DataFormat = DataFormat.Default)]
		public bool bBoost
		{
			get { return _bBoost; }
			set { _bBoost = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_ChooseRole
	//</summary>
	[Serializable, ProtoContract(Name="MsgChooseRole")]
	public partial class MsgChooseRole : IExtensible
	{
		private int _RoleID;
		[ProtoMember(1, IsRequired = true, Name="RoleID", DataFormat = DataFormat.TwosComplement)]
		public int RoleID
		{
			get { return _RoleID; }
			set { _RoleID = value; }
		}
		private int _nTemplateId;
		[ProtoMember(2, IsRequired = true, Name="nTemplateId", DataFormat = DataFormat.TwosComplement)]
		public int nTemplateId
		{
			get { return _nTemplateId; }
			set { _nTemplateId = value; }
		}
		/// <summary>
		/// Required string at tag 3 after the two int ids; a null reference here is not replaced
		/// with an empty string by this class.
		/// </summary>
		private string _Name;
		[ProtoMember(3, IsRequired = true, Name="Name", DataFormat = DataFormat.Default)]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_GameStart
	//</summary>
	[Serializable, ProtoContract(Name="MsgGameStart")]
	public partial class MsgGameStart : IExtensible
	{
		/// <summary>
		/// An int here, while MsgGameRoundTime's nTime is a float at the same tag 1; the wire types
		/// differ (varint versus fixed 32-bit), so neither message decodes the other's time field.
		/// </summary>
		private int _nTime;
		[ProtoMember(1, IsRequired = true, Name="nTime", DataFormat = DataFormat.TwosComplement)]
		public int nTime
		{
			get { return _nTime; }
			set { _nTime = value; }
		}
		private MsgVector3 _CarPos;
		[ProtoMember(2, IsRequired = true, Name="CarPos", DataFormat = DataFormat.Default)]
		public MsgVector3 CarPos
		{
			get { return _CarPos; }
			set { _CarPos = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_GameResult
	//</summary>
	[Serializable, ProtoContract(Name="MsgGameResult")]
	public partial class MsgGameResult : IExtensible
	{
		private int _nResult;
		[ProtoMember(1, IsRequired = true, Name="nResult", DataFormat = DataFormat.TwosComplement)]
		public int nResult
		{
			get { return _nResult; }
			set { _nResult = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_GameRoundtime
	//</summary>
	[Serializable, ProtoContract(Name="MsgGameRoundTime")]
	public partial class MsgGameRoundTime : IExtensible
	{
		/// <summary>
		/// FixedSize float, always 4 bytes after the key, so fractions of the time survive, unlike
		/// the int nTime in MsgGameStart.
		/// </summary>
		private float _nTime;
		[ProtoMember(1, IsRequired = true, Name="nTime", DataFormat = DataFormat.FixedSize)]
		public float nTime
		{
			get { return _nTime; }
			set { _nTime = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_AddBuff
	//</summary>
	[Serializable, ProtoContract(Name="MsgAddBuff")]
	public partial class MsgAddBuff : IExtensible
	{
		private int _nRoleID;
		[ProtoMember(1, IsRequired = true, Name="nRoleID", DataFormat = DataFormat.TwosComplement)]
		public int nRoleID
		{
			get { return _nRoleID; }
			set { _nRoleID = value; }
		}
		private int _nBuffId;
		[ProtoMember(2, IsRequired = true, Name="nBuffId", DataFormat = DataFormat.TwosComplement)]
		public int nBuffId
		{
			get { return _nBuffId; }
			set { _nBuffId = value; }
		}
		/// <summary>
		/// Third id that MsgDelBuff lacks; otherwise the two buff messages share tags 1 and 2 with
		/// the same types.
		/// </summary>
		private int _nMakerRoleID;
		[ProtoMember(3, IsRequired = true, Name="nMakerRoleID", DataFormat = DataFormat.TwosComplement)]
		public int nMakerRoleID
		{
			get { return _nMakerRoleID; }
			set { _nMakerRoleID = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	//<summary>
	//Msg_DelBuff
	//</summary>
	[Serializable, ProtoContract(Name="MsgDelBuff")]
	public partial class MsgDelBuff : IExtensible
	{
		/// <summary>
		/// Same tags 1 and 2 as MsgAddBuff, so a MsgAddBuff payload read as MsgDelBuff keeps
		/// nRoleID and nBuffId and parks nMakerRoleID in the extension object.
		/// </summary>
		private int _nRoleID;
		[ProtoMember(1, IsRequired = true, Name="nRoleID", DataFormat = DataFormat.TwosComplement)]
		public int nRoleID
		{
			get { return _nRoleID; }
			set { _nRoleID = value; }
		}
		private int _nBuffId;
		[ProtoMember(2, IsRequired = true, Name="nBuffId", DataFormat = DataFormat.TwosComplement)]
		public int nBuffId
		{
			get { return _nBuffId; }
			set { _nBuffId = value; }
		}
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
