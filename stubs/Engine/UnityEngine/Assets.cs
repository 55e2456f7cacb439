// Stand-in for Unity's asset types (Unity is not available here): blank placeholders for missing
// art, and a Texture2D that keeps its pixels and encodes them as a real PNG.
using System;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>A downloaded image: a PNG's size is read from its header.</summary>
		internal static Texture2D FromBytes(byte[] data)
		{
			bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			return png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(0, 0);
		}

		static int BigEndian(byte[] data, int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

		/// <summary>Nothing is drawn by the stand-in, so the screen reads as black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && y + destY < height; y++)
				for (int x = 0; x < (int)source.width && x + destX < width; x++)
					pixels[(y + destY) * width + x + destX] = Color.black;
		}

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			return Png.Encode(width, height, y =>
			{
				var row = new byte[width * 3];
				for (int x = 0; x < width; x++)
				{
					var c = pixels[(height - 1 - y) * width + x];
					row[x * 3] = Channel(c.r);
					row[x * 3 + 1] = Channel(c.g);
					row[x * 3 + 2] = Channel(c.b);
				}
				return row;
			});
		}

		static byte Channel(float value) { return (byte)Math.Round(Mathf.Clamp(value, 0, 1) * 255); }
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds; a placeholder clip has no samples.</summary>
		public float length { get { return 0; } }
	}
	public class Mesh : Object { }
	public class RuntimeAnimatorController : Object { }
	public class Avatar : Object { }
}
