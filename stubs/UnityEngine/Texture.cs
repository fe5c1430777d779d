// Stand-in for the Unity engine (UnityEngine): RenderTexture, Texture2D, TextureFormat and Rect, for reading back what
// a camera renders. Nothing is drawn: a camera's render leaves its target blank (opaque black); the pixels read back
// are really encoded as PNG.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3 }

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	// RGB pixels, 3 bytes each, rows from the bottom up as the engine stores them.
	public class RenderTexture : Object
	{
		internal readonly int width, height;
		internal readonly byte[] pixels;

		// The target ReadPixels reads from; null = the screen.
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}
	}

	public class Texture2D : Object
	{
		readonly int width, height;
		readonly byte[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}

		// Copies the source rectangle of the active render texture to (destX, destY); the screen has nothing drawn on it.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					for (int i = 0; i < 3; i++)
						pixels[((destY + y) * width + destX + x) * 3 + i] = from == null ? (byte)0
							: from.pixels[(((int)source.y + y) * from.width + (int)source.x + x) * 3 + i];
		}

		// Uploads to the graphics card: nothing to do here.
		public void Apply() { }

		// An 8-bit RGB PNG: signature, IHDR, one zlib IDAT of unfiltered rows from the top down, IEND.
		public byte[] EncodeToPNG()
		{
			MemoryStream rows = new MemoryStream();
			using (ZLibStream z = new ZLibStream(rows, CompressionLevel.Optimal, true))
				for (int y = height - 1; y >= 0; y--) {
					z.WriteByte(0);
					z.Write(pixels, y * width * 3, width * 3);
				}
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 2;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			chunk(png, "IHDR", header);
			chunk(png, "IDAT", rows.ToArray());
			chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void chunk(Stream png, string type, byte[] data)
		{
			byte[] word = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
			png.Write(word);
			byte[] typeAndData = Encoding.ASCII.GetBytes(type);
			Array.Resize(ref typeAndData, 4 + data.Length);
			data.CopyTo(typeAndData, 4);
			png.Write(typeAndData);
			BinaryPrimitives.WriteUInt32BigEndian(word, crc32(typeAndData));
			png.Write(word);
		}

		// CRC-32 as PNG defines it (polynomial 0xEDB88320)
		static uint crc32(byte[] bytes)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in bytes) {
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}
}
