// Stand-in for the LZF compressor shipped with Unity Serializer (CLZF2): a real LZF round trip.
using System;
using System.IO;

public static class CLZF2
{
    const int HashLog = 14, MaxOff = 1 << 13, MaxRef = (1 << 8) + (1 << 3), MaxLit = 1 << 5;

    public static byte[] Compress(byte[] input)
    {
        var o = new MemoryStream(input.Length / 2 + 16);
        var table = new int[1 << HashLog];
        int ip = 0, lit = 0, len = input.Length;
        long litPos = o.Position; o.WriteByte(0);
        while (ip < len - 2)
        {
            uint v = (uint)((input[ip] << 16) | (input[ip + 1] << 8) | input[ip + 2]);
            int h = (int)((v * 2654435761u) >> (32 - HashLog));
            int r = table[h] - 1; table[h] = ip + 1;
            int off = ip - r - 1;
            if (r >= 0 && off < MaxOff && input[r] == input[ip] && input[r + 1] == input[ip + 1] && input[r + 2] == input[ip + 2])
            {
                int n = 3, max = Math.Min(MaxRef, len - ip);
                while (n < max && input[r + n] == input[ip + n]) n++;
                EndLiteral(o, ref litPos, lit); lit = 0;
                int l = n - 2;
                if (l < 7) o.WriteByte((byte)((off >> 8) + (l << 5)));
                else { o.WriteByte((byte)((off >> 8) + (7 << 5))); o.WriteByte((byte)(l - 7)); }
                o.WriteByte((byte)off);
                litPos = o.Position; o.WriteByte(0);
                ip += n;
            }
            else Literal(o, ref litPos, ref lit, input[ip++]);
        }
        while (ip < len) Literal(o, ref litPos, ref lit, input[ip++]);
        if (lit == 0) o.SetLength(litPos); else EndLiteral(o, ref litPos, lit);
        return o.ToArray();
    }

    static void Literal(MemoryStream o, ref long litPos, ref int lit, byte b)
    {
        o.WriteByte(b);
        if (++lit == MaxLit) { EndLiteral(o, ref litPos, lit); lit = 0; litPos = o.Position; o.WriteByte(0); }
    }

    static void EndLiteral(MemoryStream o, ref long litPos, int lit)
    {
        if (lit == 0) { o.SetLength(litPos); o.Position = litPos; return; }
        var buf = o.GetBuffer(); buf[litPos] = (byte)(lit - 1);
    }

    public static byte[] Decompress(byte[] input)
    {
        var o = new MemoryStream(input.Length * 2 + 16);
        int ip = 0;
        while (ip < input.Length)
        {
            int c = input[ip++];
            if (c < 32) { o.Write(input, ip, c + 1); ip += c + 1; continue; }
            int l = c >> 5;
            if (l == 7) l += input[ip++];
            int r = (int)o.Position - ((c & 31) << 8) - input[ip++] - 1;
            if (r < 0) throw new InvalidDataException("LZF: bad back reference");
            for (int i = 0; i < l + 2; i++) { var b = o.GetBuffer()[r + i]; o.WriteByte(b); }
        }
        return o.ToArray();
    }
}
