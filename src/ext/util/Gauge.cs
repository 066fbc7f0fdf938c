/*
 * 溜めていくゲージ (フィーバーゲージ). AddValue puts a gain in a buffer; Update takes the gains in
 * one after another, each over several frames, and returns true once nothing is left to take in.
 * The value never passes the maximum; a full gauge drops what is still buffered.
 */
using java.io;
using java.util;
using kairo.unity.util;

namespace ext.util
{
	public class Gauge
	{
		/// <summary> Frames over which one gain is taken in (at least 1 a frame). </summary>
		private const int ADD_FRAMES = 10;

		private int value_;

		private int max_;

		/// <summary> The largest single gain; bigger ones are cut to it. </summary>
		private int maxAdd_;

		private Vector<int> buffer_;

		/// <summary> The gain being taken in now, 0 when none. </summary>
		private int addValue_;

		/// <summary> The part of addValue_ not yet taken in. </summary>
		private int addRemain_;

		public Gauge(int max, int maxAdd)
		{
			max_ = max;
			maxAdd_ = maxAdd;
			buffer_ = new Vector<int>();
			value_ = 0;
			addValue_ = 0;
			addRemain_ = 0;
		}

		public void AddValue(int value)
		{
			buffer_.Add(value > maxAdd_ ? maxAdd_ : value);
		}

		public int GetValueNumInBuffer()
		{
			return buffer_.Size();
		}

		/// <summary> Takes in one frame's share; true when nothing is left to take in. </summary>
		public bool Update()
		{
			if (addRemain_ <= 0) {
				if (buffer_.IsEmpty() || IsFull()) {
					buffer_.RemoveAllElements();
					addValue_ = 0;
					addRemain_ = 0;
					return true;
				}
				addValue_ = buffer_.ElementAt(0);
				buffer_.RemoveElementAt(0);
				addRemain_ = addValue_;
			}
			int step = addValue_ / ADD_FRAMES;
			if (step < 1) {
				step = 1;
			}
			if (step > addRemain_) {
				step = addRemain_;
			}
			addRemain_ -= step;
			value_ += step;
			if (value_ >= max_) {
				value_ = max_;
				addRemain_ = 0;
			}
			return false;
		}

		public bool IsFull()
		{
			return value_ >= max_;
		}

		public int GetCurrentAddValue()
		{
			return addValue_;
		}

		/// <summary> 0 to 100. </summary>
		public int GetRate()
		{
			return value_ * 100 / max_;
		}

		/// <summary> Empties the gauge and its buffer. </summary>
		public void Flush()
		{
			value_ = 0;
			addValue_ = 0;
			addRemain_ = 0;
			buffer_.RemoveAllElements();
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, value_);
			StreamUtil.WriteInt(stream, addValue_);
			StreamUtil.WriteInt(stream, addRemain_);
			StreamUtil.WriteInt(stream, buffer_.Size());
			foreach (int v in buffer_) {
				StreamUtil.WriteInt(stream, v);
			}
		}

		public void Deserialize(InputStream stream)
		{
			value_ = StreamUtil.ReadInt(stream);
			addValue_ = StreamUtil.ReadInt(stream);
			addRemain_ = StreamUtil.ReadInt(stream);
			buffer_.RemoveAllElements();
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				buffer_.Add(StreamUtil.ReadInt(stream));
			}
		}
	}
}
