// Stand-in for the in-house framework's kairo.unity.util.StreamUtil: writes and reads values on
// the java.io streams, big-endian (as Java's DataOutputStream does). An array is its length (an
// int; -1 for null) followed by its elements, each in the given number of bytes.
using System;
using System.IO;
using System.Text;
using java.io;

namespace kairo.unity.util {
	public static class StreamUtil {
		public const int SIZE_INT = 4;

		private static void WriteNumber(OutputStream stream, long v, int size) {
			for (int i = size - 1; i >= 0; i--) {
				stream.Write((int)(v >> (i * 8)) & 0xFF);
			}
		}

		/// <summary>A number of size bytes, sign-extended.</summary>
		private static long ReadNumber(InputStream stream, int size) {
			long v = 0;
			for (int i = 0; i < size; i++) {
				int b = stream.Read();
				if (b < 0) {
					throw new EndOfStreamException();
				}
				v = (v << 8) | (uint)b;
			}
			int shift = 64 - size * 8;
			return shift > 0 ? (v << shift) >> shift : v;
		}

		public static void WriteInt(OutputStream stream, int v) {
			WriteNumber(stream, v, 4);
		}

		public static int ReadInt(InputStream stream) {
			return (int)ReadNumber(stream, 4);
		}

		public static void WriteLong(OutputStream stream, long v) {
			WriteNumber(stream, v, 8);
		}

		public static long ReadLong(InputStream stream) {
			return ReadNumber(stream, 8);
		}

		public static void WriteBoolean(OutputStream stream, bool v) {
			stream.Write(v ? 1 : 0);
		}

		public static bool ReadBoolean(InputStream stream) {
			return ReadNumber(stream, 1) != 0;
		}

		/// <summary>A string as its length in bytes and its UTF-8 bytes; null is written as empty.</summary>
		public static void WriteString(OutputStream stream, string s) {
			byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
			WriteInt(stream, b.Length);
			stream.Write(b, 0, b.Length);
		}

		public static string ReadString(InputStream stream) {
			return Encoding.UTF8.GetString(ReadBytes(stream, ReadInt(stream)));
		}

		private static byte[] ReadBytes(InputStream stream, int n) {
			byte[] b = new byte[n];
			int done = 0;
			while (done < n) {
				int r = stream.Read(b, done, n - done);
				if (r <= 0) {
					throw new EndOfStreamException();
				}
				done += r;
			}
			return b;
		}

		private static void WriteArray<E>(OutputStream stream, E[] a, int size, Func<E, long> value) {
			WriteInt(stream, a == null ? -1 : a.Length);
			if (a != null) {
				foreach (E v in a) {
					WriteNumber(stream, value(v), size);
				}
			}
		}

		public static void WriteArray(OutputStream stream, int[] a, int size) {
			WriteArray(stream, a, size, v => v);
		}

		public static void WriteArray(OutputStream stream, long[] a, int size) {
			WriteArray(stream, a, size, v => v);
		}

		public static void WriteArray(OutputStream stream, bool[] a, int size) {
			WriteArray(stream, a, size, v => v ? 1 : 0);
		}

		public static void WriteArray(OutputStream stream, byte[] a, int size) {
			WriteArray(stream, a, size, v => v);
		}

		/// <summary>Reads an array written by WriteArray with the same element size: T is int[], long[], bool[] or byte[].</summary>
		public static T ReadArray<T>(InputStream stream, int size) where T : class {
			int n = ReadInt(stream);
			if (n < 0) {
				return null;
			}
			long[] v = new long[n];
			for (int i = 0; i < n; i++) {
				v[i] = ReadNumber(stream, size);
			}
			if (typeof(T) == typeof(int[])) {
				return Array.ConvertAll(v, x => (int)x) as T;
			}
			if (typeof(T) == typeof(long[])) {
				return v as T;
			}
			if (typeof(T) == typeof(bool[])) {
				return Array.ConvertAll(v, x => x != 0) as T;
			}
			if (typeof(T) == typeof(byte[])) {
				return Array.ConvertAll(v, x => (byte)x) as T;
			}
			throw new ArgumentException("no array of " + typeof(T));
		}
	}
}
