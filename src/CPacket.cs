/*
 * Builds and reads binary packets in a byte buffer laid out as a two-byte size header, then an
 * int16 protocol id at offset 2, then the payload fields. Writers call create or set_protocol,
 * push values that advance position, and then call record_size to store the length at offset 0.
 * Readers wrap received bytes and pop fields in the order they were pushed. Zip compresses the
 * bytes after the protocol id behind a length field, and UnZip expands them back. A nested static
 * pool lends one shared 2048-byte buffer, which Dispose hands back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
namespace ClientNet;

public class CPacket : IDisposable
{
    /// <summary>
    /// Holds a single shared 2048-byte array. The first GetBuffer takes it and sets is_lock; until
    /// ReleaseBuffer zeroes and unlocks it, every further call gets a fresh 2048-byte array
    /// instead.
    /// </summary>
    private static class CBuffer
    {
        private const int buffer_size = 2048;
        static private bool is_lock = false;
        static private byte[] buffer = new byte[buffer_size];

        static public byte[] GetBuffer()
        {
            if (is_lock == true) return new byte[CBuffer.buffer_size];

            is_lock = true;
            return CBuffer.buffer;
        }

        static public bool IsShared(byte[] target)
        {
            // Reference comparison, so only the pooled array counts, never another array with
            // equal contents.
            return target == CBuffer.buffer;
        }

        static public void ReleaseBuffer()
        {
            if (is_lock == true)
            {
                Array.Clear(buffer, 0, buffer.Length);
                is_lock = false;
            }
        }
    };


    /// <summary>
    /// Packets built this way have a fixed 2048-byte capacity; pushing past it makes CopyTo throw.
    /// </summary>
    public CPacket()
    {
        buffer = CBuffer.GetBuffer();
    }


    /// <summary>
    /// Starts reading after the size header, so the first pop returns the protocol id.
    /// </summary>
    public CPacket(byte[] buffer)
    {
        this.buffer = buffer;
        position = CPacket.HEADERSIZE;
    }

    public byte[] buffer { get; private set; }
    public int position { get; private set; }

    public short protocol_id { get; private set; }

		/// <summary>
		/// Both constants are 2: the size header is a ushort, the protocol id a short.
		/// </summary>
		public static readonly ushort HEADERSIZE = sizeof(ushort);
		public static readonly short HEADER_LENGTH = sizeof(short);

    static public CPacket create(short protocol_id)
    {
        CPacket packet = new CPacket();
        packet.set_protocol(protocol_id);
        return packet;
    }

    ~CPacket()
    {
        this.Dispose(false);
    }
    public void Dispose()
    {
        this.Dispose(true);
    }

    private void Dispose(bool disposing)
    {
        // Only an explicit Dispose returns the shared buffer to the pool; the finalizer passes
        // false and only drops the references. Once buffer is null, a second Dispose does nothing.
        if (disposing && buffer != null && CBuffer.IsShared(buffer))
        {
            CBuffer.ReleaseBuffer();
        }

        if (buffer != null)
        {
            buffer = null;
            position = 0;
            protocol_id = 0;
        }
    }

    public void UnZip()
    {
        // Compressed layout: size header at 0, protocol id at 2, compressed length at 4,
        // compressed bytes from 6. The rebuilt buffer keeps the first two values and places the
        // decompressed payload from offset 4, so it is exactly header plus payload.
        ushort compressedHeaderSize = BitConverter.ToUInt16(buffer, 0);
        ushort protocol_id = BitConverter.ToUInt16(buffer, HEADERSIZE);
        int origin_size = BitConverter.ToUInt16(buffer, HEADERSIZE + HEADER_LENGTH);

        byte[] compressedBuffer = new byte[origin_size];
        Buffer.BlockCopy(buffer, HEADERSIZE + HEADER_LENGTH + 2, compressedBuffer, 0, compressedBuffer.Length);

        int decompressedSize = 0;
        compressedBuffer = CLZF2.Decompress(compressedBuffer, out decompressedSize);

        buffer = new byte[decompressedSize + HEADERSIZE + HEADER_LENGTH];
        Buffer.BlockCopy(compressedBuffer, 0, buffer, HEADERSIZE + HEADER_LENGTH, decompressedSize);
        Buffer.BlockCopy(BitConverter.GetBytes(compressedHeaderSize), 0, buffer, 0, HEADERSIZE);
        Buffer.BlockCopy(BitConverter.GetBytes(protocol_id), 0, buffer, HEADERSIZE, HEADER_LENGTH);
    }

    public void Zip()
    {
        // Takes payload bytes from offset 4 up to position. For example, position 20 gives 16
        // bytes; if they compress to 10, the length goes at offset 4, the data at 6, and position
        // becomes 2 + 2 + 10 + 2 = 16, all in the same buffer.
        byte[] compressedBuffer = new byte[position - (HEADERSIZE + 2)];
        byte[] temp = buffer;
        Buffer.BlockCopy(temp, HEADERSIZE + 2, compressedBuffer, 0, position - (HEADERSIZE + 2));

        int compressedSize = 0;
        compressedBuffer = CLZF2.Compress(compressedBuffer, out compressedSize);
        
        Buffer.BlockCopy(compressedBuffer, 0, buffer, HEADERSIZE + HEADER_LENGTH + 2, compressedSize);
        byte[] compressedHeaderSize = BitConverter.GetBytes((ushort)compressedSize);
        compressedHeaderSize.CopyTo(buffer, HEADER_LENGTH + 2);
        
        position = HEADERSIZE + HEADER_LENGTH + compressedSize + 2;
    }

		public short pop_protocol_id()
    {
        // Reads at the current position, so it yields the id only when called first on a packet
        // from the byte[] constructor.
        return pop_int16();
    }

		public byte pop_byte()
    {
        // Each pop reads at position with BitConverter, in the machine's byte order, and advances
        // by the field width.
        byte data = buffer[position];
        position += 1;
        return data;
    }


		public short pop_int16()
    {
        short data = BitConverter.ToInt16(buffer, position);
        position += 2;
        return data;
    }

		public int pop_int32()
    {
        int data = BitConverter.ToInt32(buffer, position);
        position += 4;
        return data;
    }

		public float pop_float()
    {
        float data = BitConverter.ToSingle(buffer, position);
        position += 4;
        return data;
    }

		public string pop_string()
    {
        // A ushort length prefix is followed by that many UTF-8 bytes; "abc" takes 2 + 3 = 5
        // bytes.
        ushort length = BitConverter.ToUInt16(buffer, position);
        position += 2;

        string data = Encoding.UTF8.GetString(buffer, position, length);
        position += length;

        return data;
    }

		public double pop_double()
		{
			double data = BitConverter.ToDouble(buffer, position);
			position += 8;
			return data;
		}

		public long pop_long()
		{
			long data = BitConverter.ToInt64(buffer, position);
			position += 8;
			return data;
		}


		public void set_protocol(short protocol_id)
    {
        // Resets position to 2 and writes the id, leaving position at 4 for the payload; anything
        // pushed before is overwritten.
        this.protocol_id = protocol_id;
        this.position = HEADERSIZE;
        this.push_int16(protocol_id);
    }

    public void record_size()
    {
        // Stores position minus the 2-byte header. A protocol id plus one int32 leaves position at
        // 8 and records 6, so call this after the last push.
        short data = (short)(this.position - HEADERSIZE);
        byte[] tmp = BitConverter.GetBytes(data);
        tmp.CopyTo(buffer, 0);
    }

    public void push_int16(short data)
    {
        byte[] tmp = BitConverter.GetBytes(data);
        tmp.CopyTo(buffer, position);
        position += tmp.Length;
    }

    public void push(byte data)
    {
        byte[] tmp = BitConverter.GetBytes((short)data);
        tmp.CopyTo(buffer, position);
        position += 1;
    }

		public void push(short data)
    {
        byte[] tmp = BitConverter.GetBytes(data);
        tmp.CopyTo(buffer, position);
        position += tmp.Length;
    }

		public void push(int data)
    {
        byte[] tmp = BitConverter.GetBytes(data);
        tmp.CopyTo(buffer, position);
        position += tmp.Length;
    }

		public void push(float data)
    {
        byte[] tmp = BitConverter.GetBytes(data);
        tmp.CopyTo(buffer, position);
        position += tmp.Length;
    }

		public void push(string data)
    {
        // The length prefix counts UTF-8 bytes, not characters, so "é" is stored with length 2;
        // pop_string reads the same layout back.
        byte[] tmpsrc = Encoding.UTF8.GetBytes(data);
        short length = (short)tmpsrc.Length;
        byte[] tmp = BitConverter.GetBytes(length);
        tmp.CopyTo(buffer, position);
        position += 2;
        tmpsrc.CopyTo(buffer, position);
        position += tmpsrc.Length;
    }

		public void push(double data)
		{
			byte[] tmp = BitConverter.GetBytes(data);
			tmp.CopyTo(buffer, position);
			position += tmp.Length;
		}

		public void push(long data)
		{
			byte[] tmp = BitConverter.GetBytes(data);
			tmp.CopyTo(buffer, position);
			position += tmp.Length;
		}
}
