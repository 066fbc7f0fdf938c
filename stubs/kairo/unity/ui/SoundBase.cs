// Stand-in for the in-house framework's kairo.unity.ui.SoundBase: a sound that plays silently.
// Its state advances as a real sound's would: Play makes it PLAY, and at the next frame a sound
// that does not loop (any more) has ended and is STOP.
namespace kairo.unity.ui {
	public class SoundBase {
		public const int INIT = 0;
		public const int PLAY = 2;
		public const int STOP = 3;

		private int state_ = INIT;
		private int loop_;
		private int loopsLeft_;

		public int GetState() {
			return state_;
		}

		/// <summary>0 = music, 1 = sound effect (both play silently alike).</summary>
		public void SetSoundType(int type) {
		}

		/// <summary>How many times the sound repeats after playing once; -1 = for ever.</summary>
		public void SetLoop(int loop) {
			loop_ = loop;
		}

		public void Play() {
			loopsLeft_ = loop_;
			state_ = PLAY;
			SoundPlayer.GetInstance().Started(this);
		}

		public void Stop() {
			state_ = STOP;
		}

		/// <summary>One frame of playing: the sound ends unless it has repeats left. Returns false once it has ended.</summary>
		internal bool Tick() {
			if (state_ != PLAY) {
				return false;
			}
			if (loopsLeft_ == 0) {
				state_ = STOP;
				return false;
			}
			if (loopsLeft_ > 0) {
				loopsLeft_--;
			}
			return true;
		}
	}
}
