/*
 * Protobuf-net ping message with an integer id and a float time value.
 */
namespace EatGameMsg
{
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MsgPing")]
	public class MsgPing : global::ProtoBuf.IExtensible
	{
		public MsgPing()
		{
		}

		/// <summary>
		/// Field numbers 1 and 2 are the wire contract; because both are required, they are written
		/// even when they hold default values.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="nId", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
		public int nId
		{
			get { return this._nId; }
			set { this._nId = value; }
		}

		[global::ProtoBuf.ProtoMember(2, IsRequired=true, Name="fTime", DataFormat=global::ProtoBuf.DataFormat.FixedSize)]
		public float fTime
		{
			get { return this._fTime; }
			set { this._fTime = value; }
		}

		/// <summary>
		/// Stores unrecognized wire fields for protobuf-net's extension support.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		private int _nId;
		private float _fTime;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
	}
}
