// Stand-in for the CLZF2 plug-in: LZF compression (literal runs and back-references), written from the format.
using System;

public static class CLZF2
{
	const int HashLog = 14, MaxLiteral = 32, MaxOffset = 8192, MaxRef = 264;

	// Control byte below 32: that many + 1 literal bytes follow. Otherwise the top 3 bits are the
	// match length - 2 (7 = one more length byte follows), the low 5 bits and the next byte the
	// distance - 1 back into the output.
	public static byte[] Compress(byte[] input, out int outputLength)
	{
		int n = input.Length, ip = 0, anchor = 0, op = 0;
		byte[] o = new byte[n + n / MaxLiteral + 1];
		int[] table = new int[1 << HashLog];
		while (ip + 2 < n)
		{
			uint h = ((uint)input[ip] << 16 | (uint)input[ip + 1] << 8 | input[ip + 2]) * 2654435761u >> (32 - HashLog);
			int r = table[h] - 1;
			table[h] = ip + 1;
			if (r < 0 || ip - r > MaxOffset || input[r] != input[ip] || input[r + 1] != input[ip + 1] || input[r + 2] != input[ip + 2])
			{
				ip++;
				continue;
			}
			int max = Math.Min(MaxRef, n - ip), len = 3;
			while (len < max && input[r + len] == input[ip + len]) len++;
			op = Literals(input, anchor, ip, o, op);
			int off = ip - r - 1, l = len - 2;
			if (l < 7) o[op++] = (byte)(l << 5 | off >> 8);
			else { o[op++] = (byte)(7 << 5 | off >> 8); o[op++] = (byte)(l - 7); }
			o[op++] = (byte)off;
			ip += len;
			anchor = ip;
		}
		op = Literals(input, anchor, n, o, op);
		Array.Resize(ref o, op);
		outputLength = op;
		return o;
	}

	static int Literals(byte[] input, int from, int to, byte[] o, int op)
	{
		while (from < to)
		{
			int c = Math.Min(MaxLiteral, to - from);
			o[op++] = (byte)(c - 1);
			Buffer.BlockCopy(input, from, o, op, c);
			op += c;
			from += c;
		}
		return op;
	}

	public static byte[] Decompress(byte[] input, out int outputLength)
	{
		byte[] o = new byte[Math.Max(64, input.Length * 3)];
		int ip = 0, op = 0;
		while (ip < input.Length)
		{
			int c = input[ip++];
			if (c < 32)
			{
				c++;
				if (op + c > o.Length) Array.Resize(ref o, Math.Max(o.Length * 2, op + c));
				Buffer.BlockCopy(input, ip, o, op, c);
				ip += c;
				op += c;
				continue;
			}
			int len = c >> 5;
			if (len == 7) len += input[ip++];
			len += 2;
			int r = op - ((c & 31) << 8) - input[ip++] - 1;
			if (r < 0) throw new InvalidOperationException("LZF: reference before the start of the output");
			if (op + len > o.Length) Array.Resize(ref o, Math.Max(o.Length * 2, op + len));
			while (len-- > 0) o[op++] = o[r++];
		}
		Array.Resize(ref o, op);
		outputLength = op;
		return o;
	}
}
