// Stand-in for the in-house framework's kairo.unity.ui.Seb (a sprite animation). A resource pack
// without art gives blank sebs: 8 frames (4 directions x 2) unless the pack says otherwise, that list no sprites; asking for the
// sprite of any frame and layer gives a blank one (all values 0 but the size the pack gives, else 0 x 0).
// The current frame still advances.
namespace kairo.unity.ui {
	public class Seb {
		/// <summary>Values of a sprite: [1] part, [2] direction, [4] width, [5] height, [6] x, [7] y.</summary>
		private const int SPRITE_VALUES = 8;

		private readonly ResourceManager manager_;
		/// <summary>Frames of a blank seb whose pack says nothing of it.</summary>
		public const int BLANK_FRAMES = 8;

		private readonly int maxFrame_;
		private readonly int width_;
		private readonly int height_;
		private int curFrame_;

		internal Seb(ResourceManager manager, int maxFrame, int width, int height) {
			manager_ = manager;
			maxFrame_ = maxFrame;
			width_ = width;
			height_ = height;
		}

		public ResourceManager GetManager() {
			return manager_;
		}

		public int GetMaxFrame() {
			return maxFrame_;
		}

		public int GetLayersNum() {
			return 1;
		}

		public int[] GetSprite(int frame = 0, int layer = 0) {
			int[] sprite = new int[SPRITE_VALUES];
			sprite[4] = width_;
			sprite[5] = height_;
			return sprite;
		}

		/// <summary>The sprites of a frame: a blank seb lists none.</summary>
		public int[][] GetSprites(int frame) {
			return new int[0][];
		}

		/// <summary>Advances the current frame by one, back to 0 after the last.</summary>
		public void Frame() {
			curFrame_ = (curFrame_ + 1) % maxFrame_;
		}

		public int GetCurFrame() {
			return curFrame_;
		}

		public void SetCurFrame(int frame) {
			curFrame_ = frame % maxFrame_;
		}
	}
}
