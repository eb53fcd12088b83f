/*
 * Protobuf-net message holding a single required float, written under field number 1.
 */
namespace EatGameMsg
{
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MsgServerPing")]
	public class MsgServerPing : global::ProtoBuf.IExtensible
	{
		public MsgServerPing()
		{
		}

		/// <summary>
		/// FixedSize writes the float as a four-byte value.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="fFlag", DataFormat=global::ProtoBuf.DataFormat.FixedSize)]
		public float fFlag
		{
			get { return this._fFlag; }
			set { this._fFlag = value; }
		}

		/// <summary>
		/// Keeps unknown wire fields for protobuf-net.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		private float _fFlag;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
	}
}
