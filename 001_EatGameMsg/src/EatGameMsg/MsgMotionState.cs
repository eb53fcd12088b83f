/*
 * Protobuf-net message for one role's motion, made of a state number, an action name, and float
 * time and speed values for that action. Field numbers 1 to 5 define the wire format, so every
 * peer must agree on them.
 */
namespace EatGameMsg
{
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MsgMotionState")]
	public class MsgMotionState : global::ProtoBuf.IExtensible
	{
		public MsgMotionState()
		{
		}

		/// <summary>
		/// All five members are required, so protobuf-net writes them even when they hold default
		/// values; integers use plain varint encoding.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="m_nRoleId", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
		public int m_nRoleId
		{
			get { return this._m_nRoleId; }
			set { this._m_nRoleId = value; }
		}

		[global::ProtoBuf.ProtoMember(2, IsRequired=true, Name="state", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
		public int state
		{
			get { return this._state; }
			set { this._state = value; }
		}

		[global::ProtoBuf.ProtoMember(3, IsRequired=true, Name="actionName", DataFormat=global::ProtoBuf.DataFormat.Default)]
		public string actionName
		{
			get { return this._actionName; }
			set { this._actionName = value; }
		}

		/// <summary>
		/// FixedSize floats take four bytes each on the wire.
		/// </summary>
		[global::ProtoBuf.ProtoMember(4, IsRequired=true, Name="fActionTime", DataFormat=global::ProtoBuf.DataFormat.FixedSize)]
		public float fActionTime
		{
			get { return this._fActionTime; }
			set { this._fActionTime = value; }
		}

		[global::ProtoBuf.ProtoMember(5, IsRequired=true, Name="fActionSpeed", DataFormat=global::ProtoBuf.DataFormat.FixedSize)]
		public float fActionSpeed
		{
			get { return this._fActionSpeed; }
			set { this._fActionSpeed = value; }
		}

		/// <summary>
		/// Holds fields read from the wire that this class does not declare, so protobuf-net can
		/// write them out again.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		private int _m_nRoleId;
		private int _state;
		private string _actionName;
		private float _fActionTime;
		private float _fActionSpeed;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
	}
}
