/*
 * Serialises a message to protobuf bytes through a memory stream and reads one back from bytes,
 * with T giving the type to build.
 */
using System.IO;
using ProtoBuf;

/// <summary>
/// protobuf 序列化
/// </summary>
public class ProtobufHelper
{
    public static byte[] Serialize<T>(T msg)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            Serializer.Serialize(ms, msg);
            return ms.ToArray();
        }
    }

    public static T DeSerialize<T>(byte[] data)
    {
        using (MemoryStream ms = new MemoryStream(data))
        {
            return Serializer.Deserialize<T>(ms);
        }
    }
}
