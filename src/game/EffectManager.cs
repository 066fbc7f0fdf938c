/*
 * エフェクト: sprite animations played once at a place on the map (building, level-up ...). Each
 * shows frame 0 to frames - 1, one a frame, and is then gone. Draw hands them to the z-sorted
 * drawing of the map with the camera offset.
 */
using java.util;
using main;

namespace game
{
	public class EffectManager
	{
		private class Effect
		{
			public int type_;
			public int seb_;
			public int x_;
			public int y_;
			public int depth_;
			public int frames_;
			public int frame_;
		}

		private static EffectManager instance_ = new EffectManager();

		private Vector<Effect> effects_;

		private EffectManager()
		{
			effects_ = new Vector<Effect>();
		}

		public static EffectManager GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			effects_.RemoveAllElements();
		}

		/// <summary>
		/// type: the z-sort type (the pack the sprite is in); x, y: map position; depth: z-sort
		/// depth; frames: length of the animation.
		/// </summary>
		public void CreateEffect(int type, int seb, int x, int y, int depth, int frames)
		{
			effects_.Add(new Effect { type_ = type, seb_ = seb, x_ = x, y_ = y, depth_ = depth, frames_ = frames, frame_ = 0 });
		}

		public void Update()
		{
			for (int i = effects_.Size() - 1; i >= 0; i--) {
				Effect e = effects_.ElementAt(i);
				e.frame_++;
				if (e.frame_ >= e.frames_) {
					effects_.RemoveElementAt(i);
				}
			}
		}

		public void Draw(int offX, int offY)
		{
			AppData apdat = AppData.GetInstance();
			foreach (Effect e in effects_) {
				apdat.InsertZSortObject(0, e.type_, e.depth_, e.seb_, e.frame_, e.x_ + offX, e.y_ + offY);
			}
		}
	}
}
