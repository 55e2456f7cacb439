// A PNG encoder (8-bit RGB, unfiltered rows, one IDAT chunk) for the stand-ins that make images: the
// engine's Texture2D.EncodeToPNG and the stand-in Facebook's pictures. Compiled into both.
using System;
using System.IO;
using System.IO.Compression;

internal static class Png
{
	/// <summary>row(y) gives row y, top row first, as width * 3 bytes of red, green and blue.</summary>
	public static byte[] Encode(int width, int height, Func<int, byte[]> row)
	{
		var raw = new MemoryStream();
		for (int y = 0; y < height; y++)
		{
			raw.WriteByte(0);
			var bytes = row(y);
			raw.Write(bytes, 0, bytes.Length);
		}
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		var header = new MemoryStream();
		WriteInt(header, (uint)width);
		WriteInt(header, (uint)height);
		header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
		Chunk(png, "IHDR", header.ToArray());
		Chunk(png, "IDAT", Zlib(raw.ToArray()));
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void WriteInt(Stream s, uint value)
	{
		s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		WriteInt(s, (uint)data.Length);
		var body = new byte[4 + data.Length];
		for (int i = 0; i < 4; i++)
			body[i] = (byte)type[i];
		Buffer.BlockCopy(data, 0, body, 4, data.Length);
		s.Write(body, 0, body.Length);
		uint crc = 0xFFFFFFFF;
		foreach (var b in body)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
				crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
		}
		WriteInt(s, ~crc);
	}

	static byte[] Zlib(byte[] data)
	{
		var output = new MemoryStream();
		output.WriteByte(0x78);
		output.WriteByte(0x9C);
		using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
			deflate.Write(data, 0, data.Length);
		uint a = 1, b = 0;
		foreach (var d in data)
		{
			a = (a + d) % 65521;
			b = (b + a) % 65521;
		}
		WriteInt(output, b << 16 | a);
		return output.ToArray();
	}
}
