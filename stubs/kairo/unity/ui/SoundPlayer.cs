// Stand-in for the in-house framework's kairo.unity.ui.SoundPlayer: the sound channels' volume
// and mute settings are kept; the sounds play silently (their states advance a frame at a time).
using System.Collections.Generic;

namespace kairo.unity.ui {
	public class SoundPlayer {
		public const int CH_BGM = 0;
		public const int CH_SE = 1;

		private static readonly SoundPlayer instance_ = new SoundPlayer();
		private readonly int[] volumes_ = { 255, 255 };
		private readonly bool[] mutes_ = new bool[2];
		private readonly List<SoundBase> playing_ = new List<SoundBase>();

		public static SoundPlayer GetInstance() {
			return instance_;
		}

		public void SetVolume(int channel, int volume) {
			volumes_[channel] = volume;
		}

		public void SetMute(int channel, bool mute) {
			mutes_[channel] = mute;
		}

		internal void Started(SoundBase sound) {
			lock (playing_) {
				if (!playing_.Contains(sound)) {
					playing_.Add(sound);
				}
			}
		}

		/// <summary>One frame of the playing sounds (called by the framework once a frame).</summary>
		internal void Tick() {
			lock (playing_) {
				playing_.RemoveAll(s => !s.Tick());
			}
		}
	}
}
