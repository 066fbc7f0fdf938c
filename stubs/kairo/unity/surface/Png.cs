// Part of the stand-in for the in-house framework's kairo.unity.surface (GameView.Capture): the
// encoding of a picture as a PNG file.
using System.IO;
using System.IO.Compression;

namespace kairo.unity.surface {
	internal static class Png {
		private static uint[] crcTable_;

		/// <summary>A black RGB picture of the size, as PNG bytes.</summary>
		internal static byte[] Black(int width, int height) {
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) {
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, width);
			PutInt(ihdr, 4, height);
			ihdr[8] = 8;  // bits per channel
			ihdr[9] = 2;  // RGB
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void PutInt(byte[] b, int off, int v) {
			b[off] = (byte)(v >> 24);
			b[off + 1] = (byte)(v >> 16);
			b[off + 2] = (byte)(v >> 8);
			b[off + 3] = (byte)v;
		}

		private static void Chunk(Stream s, string type, byte[] data) {
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++) {
				head[4 + i] = (byte)type[i];
			}
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFF;
			byte[] c = new byte[4];
			PutInt(c, 0, (int)crc);
			s.Write(c, 0, 4);
		}

		private static uint Crc(uint crc, byte[] b, int off, int len) {
			if (crcTable_ == null) {
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) {
						c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					}
					t[n] = c;
				}
				crcTable_ = t;
			}
			for (int i = off; i < off + len; i++) {
				crc = crcTable_[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}
	}
}
