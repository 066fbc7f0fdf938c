// Stand-in for the in-house framework's kairo.unity.ui.ResourceManager: a loaded resource pack of
// sprites (seb), images (img) and sounds (sound). The packs ship no art, so a loaded pack serves a
// blank seb, image or sound for any index asked (the same object each time for one index).
// A blank pack may give a blank seb its frame count and the size of its blank sprites, one line
// "seb <index> <frames> [<width> <height>]" each.
// Drawing draws nothing.
using System;
using System.Collections.Generic;

namespace kairo.unity.ui {
	public class ResourceManager {
		/// <summary>The resources of one kind, by index; a blank one is made on first use of an index.</summary>
		public class Resources<T> where T : class {
			private readonly Dictionary<int, T> items_ = new Dictionary<int, T>();
			private readonly Func<int, T> make_;

			internal Resources(Func<int, T> make) {
				make_ = make;
			}

			public T this[int index] {
				get {
					lock (items_) {
						if (!items_.TryGetValue(index, out T item)) {
							item = make_(index);
							items_[index] = item;
						}
						return item;
					}
				}
			}
		}

		public readonly Resources<Seb> seb;
		public readonly Resources<Image> img;
		public readonly Resources<SoundBase> sound;
		private readonly Dictionary<int, int[]> sebShapes_ = new Dictionary<int, int[]>();

		/// <summary>A pack made of the named files (images, sebs, ...), loaded later with Load.</summary>
		public ResourceManager(params string[] files) {
			seb = new Resources<Seb>(index => sebShapes_.TryGetValue(index, out int[] shape) ? new Seb(this, shape[0], shape[1], shape[2]) : new Seb(this, Seb.BLANK_FRAMES, 0, 0));
			img = new Resources<Image>(index => Image.CreateImage(0, 0, Image.Format.ARGB_8888));
			sound = new Resources<SoundBase>(index => new SoundBase());
		}

		/// <summary>Loads a pack from its bytes; a pack without art leaves every resource blank.</summary>
		public void Load(byte[] data, int kinds) {
			foreach (string line in System.Text.Encoding.UTF8.GetString(data).Split('\n')) {
				string[] a = line.Trim().Split(' ');
				if ((a.Length == 3 || a.Length == 5) && a[0] == "seb") {
					sebShapes_[int.Parse(a[1])] = new int[] { int.Parse(a[2]), a.Length == 5 ? int.Parse(a[3]) : 0, a.Length == 5 ? int.Parse(a[4]) : 0 };
				}
			}
		}

		/// <summary>Loads the named pack; a pack without art leaves every resource blank.</summary>
		public void Load(string name, int kinds) {
		}

		public void Dispose() {
		}

		/// <summary>Draws a frame of a seb (one layer of it when layer >= 0) at scale percent.</summary>
		public void DrawSeb(Graphics g, float x, float y, int seb, int frame = 0, int layer = -1, int scale = 100) {
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int seb, int anchor) {
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int seb, int frame, int anchor) {
		}
	}
}
