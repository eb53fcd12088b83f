using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// Reads and writes advance one shared position, so values must be read back in the same order and
/// with the same widths they were written. Every bounds check runs before the position moves, so a
/// failed call leaves the position where it was.
/// </summary>
public class DataBuffer
{
    private byte[] m_data;
    private int m_pos;

    // deep-copies an object by serializing and deserializing it
    public static object Clone(object source)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream mem = new MemoryStream();
        // Every object in the graph must be marked serializable; otherwise this throws and nothing
        // is returned.
        formatter.Serialize(mem, source);
        // The stream is rewound because Serialize leaves it at the end, and Deserialize has to
        // start from the first byte.
        mem.Position = 0;
        object copy = formatter.Deserialize(mem);
        mem.Close();
        return copy;
    }
    // <summary>
    // attach data
    // </summary>
    // <param name="pBuffer">buffer to attach</param>
    public void Attach(byte[] pBuffer)
    {
        // The caller's array is kept as is, not copied, so later writes change it and outside
        // changes show up in reads. The position starts again at 0.
        m_data = pBuffer;
        m_pos = 0;
    }
    // <summary>
    // alloc buffer
    // </summary>
    // <param name="nSize">buffer size</param>
    public void AllocBuffer(int nSize)
    {
        // A new array starts as all zeros, and any earlier buffer is dropped.
        m_data = new byte[nSize];
        m_pos = 0;
    }
    // <summary>
    // get data
    // </summary>
    public byte[] GetBuffer()
    {
        return m_data;
    }
    // <summary>
    // get buffer pos
    // </summary>
    public int GetPos()
    {
        return m_pos;
    }
    // <summary>
    // skip nBytes bytes from current pos
    // </summary>
    public void Skip(int nBytes)
    {
        // There is no bounds check here; the next read or write throws if the position has passed
        // the end.
        m_pos += nBytes;
    }
    // <summary>
    // read long type data
    // </summary>
    public long ReadInt64()
    {
        // With a length of 10 and a position of 3, 3 + 8 = 11 > 10 throws, while a position of 2
        // reads bytes 2 to 9 exactly.
        if (m_pos + 8 > m_data.Length)
            throw new Exception("溢出stack overflow");
        // BitConverter uses the machine's byte order. On little-endian hardware the value 1 is
        // stored as 01 00 00 00 00 00 00 00, so both ends must share that order.
        long nValue = BitConverter.ToInt64(m_data, m_pos);
        m_pos += 8;
        return nValue;
    }
    // <summary>
    // read int type data
    // </summary>
    public int ReadInt32()
    {
        if (m_pos + 4 > m_data.Length)
            throw new Exception("溢出stack overflow");
        int nValue = BitConverter.ToInt32(m_data, m_pos);
        m_pos += 4;
        return nValue;
    }
    // <summary>
    // read short type data
    // </summary>
    public Int16 ReadInt16()
    {
        if (m_pos + 2 > m_data.Length)
            throw new Exception("溢出stack overflow");
        short nValue = BitConverter.ToInt16(m_data, m_pos);
        m_pos += 2;
        return nValue;
    }
    // <summary>
    // read Uint16 type data
    // </summary>
    public UInt16 ReadUInt16()
    {
        if (m_pos + 2 > m_data.Length)
            throw new Exception("溢出stack overflow");
        UInt16 nValue = BitConverter.ToUInt16(m_data, m_pos);
        m_pos += 2;
        return nValue;
    }
    // <summary>
    // read byte type data
    // </summary>
    public byte ReadInt8()
    {
        if (m_pos + 1 > m_data.Length)
            throw new Exception("溢出stack overflow");
        return m_data[m_pos++];
    }
    // <summary>
    // read bool type data
    // </summary>
    public bool ReadBool()
    {
        if (m_pos + 1 > m_data.Length)
            throw new Exception("溢出stack overflow");
        // Any nonzero byte reads as true, not only 1.
        bool bValue = BitConverter.ToBoolean(m_data, m_pos);
        m_pos += 1;
        return bValue;
    }
    // <summary>
    // read float type data
    // </summary>
    public float ReadFloat()
    {
        if (m_pos + 4 > m_data.Length)
            throw new Exception("溢出stack overflow");
        float fValue = BitConverter.ToSingle(m_data, m_pos);
        m_pos += 4;
        return fValue;
    }
    // <summary>
    // read a string off nLen
    // </summary>
    public string ReadASCIIString(int nLen)
    {
        if (m_pos + nLen > m_data.Length)
            throw new Exception("溢出stack overflow");
        // A length of 0 returns an empty string without moving the position.
        string strData = Encoding.ASCII.GetString(m_data, m_pos, nLen);
        m_pos += nLen;
        return strData;
    }
    // <summary>
    // read utf8 string from buffer and convert to string
    // </summary>

    public string ReadUTF8String(int nLen)
    {
        if (m_pos + nLen > m_data.Length)
            throw new Exception("溢出stack overflow");
        string strData = System.Text.Encoding.UTF8.GetString(m_data, m_pos, nLen);
        m_pos += nLen;
        return strData;
    }

    // <summary>
    // read a buffer off len nLen
    // </summary>
    public byte[] ReadBytes(int nLen)
    {
        if (m_pos + nLen > m_data.Length)
            throw new Exception("溢出stack overflow");
        // The result is a separate copy, so changing it leaves the buffer untouched.
        byte[] pRet = new byte[nLen];
        System.Buffer.BlockCopy(m_data, m_pos, pRet, 0, nLen);
        m_pos += nLen;
        return pRet;
    }
    // <summary>
    // write long type data
    // </summary>
    public void WriteInt64(long nValue)
    {
        if (m_pos + 8 > m_data.Length)
            throw new Exception("溢出stack overflow");
        byte[] temp = BitConverter.GetBytes(nValue);
        System.Buffer.BlockCopy(temp, 0, m_data, m_pos, temp.Length);
        m_pos += temp.Length;
    }
    // <summary>
    // write int type data
    // </summary>
    public void WriteInt32(int nValue)
    {
        if (m_pos + 4 > m_data.Length)
            throw new Exception("溢出stack overflow");
        byte[] temp = BitConverter.GetBytes(nValue);
        System.Buffer.BlockCopy(temp, 0, m_data, m_pos, temp.Length);
        m_pos += temp.Length;
    }
    // <summary>
    // write short type data
    // </summary>

    public void WriteInt16(short nValue)
    {
        if (m_pos + 2 > m_data.Length)
            throw new Exception("溢出stack overflow");
        byte[] temp = BitConverter.GetBytes(nValue);
        System.Buffer.BlockCopy(temp, 0, m_data, m_pos, temp.Length);
        m_pos += temp.Length;
    }
    // <summary>
    // write byte type data
    // </summary>
    public void WriteInt8(byte nValue)
    {
        if (m_pos + 1 > m_data.Length)
            throw new Exception("溢出stack overflow");
        m_data[m_pos++] = nValue;
    }
    // <summary>
    // write bool type data
    // </summary>
    public void WriteBool(bool bValue)
    {
        if (m_pos + 1 > m_data.Length)
            throw new Exception("溢出stack overflow");
        // GetBytes for a bool yields a single byte, 1 or 0, which matches the one-byte check.
        byte[] temp = BitConverter.GetBytes(bValue);
        System.Buffer.BlockCopy(temp, 0, m_data, m_pos, temp.Length);
        m_pos += temp.Length;
    }
    // <summary>
    // write float type data
    // </summary>
    public void WriteFloat(float fValue)
    {
        if (m_pos + 4 > m_data.Length)
            throw new Exception("溢出stack overflow");
        byte[] temp = BitConverter.GetBytes(fValue);
        System.Buffer.BlockCopy(temp, 0, m_data, m_pos, temp.Length);
        m_pos += temp.Length;
    }
    // <summary>
    // write buffer from nLen
    // </summary>
    // <param name="data">buffer to write</param>
    public void WriteBytes(byte[] data, int nLen)
    {
        if (m_pos + nLen > m_data.Length)
            throw new Exception("溢出stack overflow");
        // Only the first nLen bytes of data are copied, starting at its index 0.
        System.Buffer.BlockCopy(data, 0, m_data, m_pos, nLen);
        m_pos += nLen;
    }
    // <summary>
    // write string data
    // </summary>
    public void WriteASCIIString(string data)
    {
        if (m_pos + data.Length > m_data.Length)
            throw new Exception("溢出stack overflow");
        // ASCII encoding turns each character outside the ASCII range into '?', so exactly one
        // byte is written per character. No length prefix or terminator is added, so a reader must
        // already know the length.
        byte[] temp = System.Text.Encoding.ASCII.GetBytes(data);
        System.Buffer.BlockCopy(temp, 0, m_data, m_pos, temp.Length);
        m_pos += temp.Length;
    }
    // <summary>
    // writing unicode string, convert unicode string to utf8 first;
    // </summary>
    public void WriteUTF8String(string data)
    {
        if (m_pos + System.Text.Encoding.UTF8.GetByteCount(data) > m_data.Length)
            throw new Exception("溢出stack overflow");

        byte[] temp = System.Text.Encoding.UTF8.GetBytes(data);

        System.Buffer.BlockCopy(temp, 0, m_data, m_pos, temp.Length);

        m_pos += temp.Length;
    }
}
