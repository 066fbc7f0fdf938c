// Stand-in for the Java-style library layer (java.io): byte streams and the byte-array streams the saves use.
using System;

namespace java.io
{
	public abstract class InputStream
	{
		// The next byte (0-255), or -1 at the end of the stream.
		public abstract int Read();

		// Reads up to len bytes into b at off; returns the number read, or -1 at the end of the stream.
		public virtual int Read(byte[] b, int off, int len)
		{
			if (len == 0) {
				return 0;
			}
			int n = 0;
			while (n < len) {
				int c = Read();
				if (c < 0) {
					break;
				}
				b[off + n] = (byte)c;
				n++;
			}
			return n == 0 ? -1 : n;
		}
	}

	public abstract class OutputStream
	{
		// Writes the low 8 bits of b.
		public abstract void Write(int b);

		public void Write(byte[] b) { Write(b, 0, b.Length); }

		public virtual void Write(byte[] b, int off, int len)
		{
			for (int i = 0; i < len; i++) {
				Write(b[off + i]);
			}
		}
	}

	public class ByteArrayInputStream : InputStream
	{
		private readonly byte[] buf_;
		private int pos_;
		private readonly int end_;

		public ByteArrayInputStream(byte[] buf) : this(buf, 0, buf.Length) { }

		public ByteArrayInputStream(byte[] buf, int offset, int length)
		{
			buf_ = buf;
			pos_ = offset;
			end_ = Math.Min(offset + length, buf.Length);
		}

		public override int Read() { return pos_ < end_ ? buf_[pos_++] : -1; }

		public override int Read(byte[] b, int off, int len)
		{
			if (len == 0) {
				return 0;
			}
			if (pos_ >= end_) {
				return -1;
			}
			int n = Math.Min(len, end_ - pos_);
			Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}

	}

	public class ByteArrayOutputStream : OutputStream
	{
		private byte[] buf_;
		private int count_;

		public ByteArrayOutputStream() : this(32) { }

		public ByteArrayOutputStream(int size) { buf_ = new byte[Math.Max(size, 1)]; }

		private void Ensure(int need)
		{
			if (need > buf_.Length) {
				Array.Resize(ref buf_, Math.Max(need, buf_.Length * 2));
			}
		}

		public override void Write(int b)
		{
			Ensure(count_ + 1);
			buf_[count_++] = (byte)b;
		}

		public override void Write(byte[] b, int off, int len)
		{
			Ensure(count_ + len);
			Array.Copy(b, off, buf_, count_, len);
			count_ += len;
		}

		public byte[] ToByteArray()
		{
			byte[] r = new byte[count_];
			Array.Copy(buf_, r, count_);
			return r;
		}

	}
}
