/*
 * Serializes values into a byte buffer and reads them back in the same order. Reading uses a
 * cursor over the array passed to StartRead, and each getter advances it by the bytes it consumed.
 * Writing collects each value's bytes as a separate chunk between StartBytes and EndBytes, which
 * concatenates them. Integers and string length prefixes are big-endian; doubles and bools go
 * through BitConverter without byte swapping; floats, vectors and colors are stored as scaled
 * ints.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;

public class BitRecover
{
    private int startIndex = 0;
    private byte[] s_bytes;
    
    private List<byte[]> allBytes = new List<byte[]>();
    private int allLen = 0;

    #region 读取数据

    public void StartRead(byte[] data)
    {
        startIndex = 0;
        s_bytes = data;
    }

    public void EndRead()
    {
        s_bytes = null;
    }

    public short getInt16()
    {
        short value = IPAddress.NetworkToHostOrder (BitConverter.ToInt16(s_bytes, startIndex));
        startIndex += 2;
        return value;
    }

    public int getInt32()
    {
        int value = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(s_bytes, startIndex));
        startIndex += 4;
        return value;
    }
    
    /// <summary>
    /// Vectors and colors are ints divided by 100 to match the writers that multiply by 100, so 150
    /// reads as 1.5. getFloat instead uses a factor of 1000.
    /// </summary>
    public FVector2 getVector2()
    {
        int x = getInt();
        int y = getInt();
        return new FVector2(x / 100f, y / 100f);
    }

    public FVector3 getVector3()
    {
        int x = getInt();
        int y = getInt();
        int z = getInt();
        return new FVector3(x / 100f, y / 100f, z / 100f);
    }

    public IColor getColor()
    {
        int r = getInt();
        int g = getInt();
        int b = getInt();
        int a = getInt();
        return new IColor(r / 100f, g / 100f, b / 100f, a / 100f);
    }

    public int getInt()
    {
        return getInt32();
    }

    public long getLong()
    {
        long value = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(s_bytes, startIndex));
        startIndex += 8;
        return value;
    }

    public double getDouble()
    {
        double value = BitConverter.ToDouble(s_bytes, startIndex);
        startIndex += sizeof(double);
        return value;
    }

    public float getFloat()
    {
        int value = getInt();
        return 1.0f * value / 1000f;
    }

    public bool getBoolean()
    {
        bool value = BitConverter.ToBoolean(s_bytes, startIndex);
        startIndex ++;
        return value;
    }

    public byte getByte()
    {
        byte value = s_bytes[startIndex];
        startIndex ++;
        return value;
    }

    public string getString()
    {
        short len = getInt16();
        // The 16-bit prefix is a byte count, not a character count. A negative length, or one that
        // runs past the end of the buffer, throws before any copy; zero yields an empty string.
        if (len < 0 || len > s_bytes.Length - startIndex)
        {
            throw new ArgumentOutOfRangeException("len", len, "String length exceeds remaining data.");
        }
        byte[] bytes = new byte[len];
        Array.Copy(s_bytes, startIndex, bytes, 0, len);
        startIndex      += len;
        return Encoding.UTF8.GetString(bytes);
    }

    #endregion

    #region 添加数据

    public void addBytes(short v)
    {
        byte[] bytes    = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
        _addBytes(bytes);
    }

    public void addBytes(int v)
    {
        byte[] bytes    = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
        _addBytes(bytes);
    }

    public void addBytes(long v)
    {
        byte[] bytes    = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
        _addBytes(bytes);
    }

    public void addBytes(float v)
    {
        // The cast truncates toward zero and keeps three decimals: 2.5f is sent as 2500, and
        // -0.0015 becomes -1 after -1.5 is truncated.
        int value       = (int)(v * 1000);
        addBytes(value);
    }

    public void addBytes(double v)
    {
        byte[] bytes    = BitConverter.GetBytes(v);
        _addBytes(bytes);
    }

    public void addBytes(bool v)
    {
        byte[] bytes    = BitConverter.GetBytes(v);
        _addBytes(bytes);
    }

    public void addBytes(byte v)
    {
        byte[] bytes    = new byte[1];
        bytes[0]        = v;
        _addBytes(bytes);
    }

    public void addBytes(FVector2 v)
    {
        addBytes((int)(v.x * 100));
        addBytes((int)(v.y * 100));
    }

    public void addBytes(FVector3 v)
    {
        addBytes((int)(v.x * 100));
        addBytes((int)(v.y * 100));
        addBytes((int)(v.z * 100));
    }

    public void addBytes(IColor c)
    {
        addBytes((int)(c.r * 100));
        addBytes((int)(c.g * 100));
        addBytes((int)(c.b * 100));
        addBytes((int)(c.a * 100));
    }

    public void addBytes(string v)
    {
        byte[] bytes    = Encoding.UTF8.GetBytes(v);
        // Example: "ab" is written as the length bytes 00 02 followed by its two UTF-8 bytes, four
        // bytes in a single chunk.
        byte[] header   = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)bytes.Length));
        byte[] temp     = new byte[bytes.Length + header.Length];
        
        header.CopyTo(temp, 0);
        bytes.CopyTo(temp, header.Length);
        _addBytes(temp);
    }

    /// <summary>
    /// Call this before building a new message. EndBytes leaves the chunks in place, so later adds
    /// append to the previous content.
    /// </summary>
    public void StartBytes()
    {
        allBytes.Clear();
        allLen = 0;
    }

    private void _addBytes(byte[] bytes)
    {
        allBytes.Add(bytes);
        allLen += bytes.Length;
    }

    public byte[] EndBytes()
    {
        // allLen was summed as chunks were added, so the result is sized exactly and the chunks
        // are copied in the order they were added.
        byte[] allB = new byte[allLen];
        int tempLen = allBytes.Count;
        int nowStart = 0;
        for (int i = 0; i < tempLen; ++i)
        {
            byte[] temp = allBytes[i];
            temp.CopyTo(allB, nowStart);
            nowStart += temp.Length;
        }
        return allB;
    }
    #endregion
}
