/*
 * 吹き出し: speech balloons (resFukidashi_ sprites) over buildings and people on the map. A
 * balloon bobs up and down and is gone after its life (-1: until removed). Draw hands them to the
 * z-sorted drawing of the map with the camera offset.
 */
using java.util;
using main;

namespace game
{
	public class FukidashiSystem
	{
		/// <summary> Z-sort type (record) of resFukidashi_, as AppData.GetResourceManager maps it. </summary>
		private const int RES_FUKIDASHI = 8;

		public class Fukidashi
		{
			public int seb_;
			public int frame_;
			public int x_;
			public int y_;
			public int depth_;
			public int life_;
			public int count_;
		}

		private static FukidashiSystem instance_ = new FukidashiSystem();

		private Vector<Fukidashi> balloons_;

		private FukidashiSystem()
		{
			balloons_ = new Vector<Fukidashi>();
		}

		public static FukidashiSystem GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			balloons_.RemoveAllElements();
		}

		/// <summary> x, y: map position of the balloon's foot; life in frames, -1 for no end. </summary>
		public Fukidashi CreateFukidashi(int seb, int frame, int x, int y, int depth, int life)
		{
			Fukidashi f = new Fukidashi { seb_ = seb, frame_ = frame, x_ = x, y_ = y, depth_ = depth, life_ = life, count_ = 0 };
			balloons_.Add(f);
			return f;
		}

		public void RemoveFukidashi(Fukidashi f)
		{
			balloons_.Remove(f);
		}

		public void Update()
		{
			for (int i = balloons_.Size() - 1; i >= 0; i--) {
				Fukidashi f = balloons_.ElementAt(i);
				f.count_++;
				if (f.life_ >= 0 && f.count_ >= f.life_) {
					balloons_.RemoveElementAt(i);
				}
			}
		}

		public void Draw(int offX, int offY)
		{
			AppData apdat = AppData.GetInstance();
			foreach (Fukidashi f in balloons_) {
				apdat.InsertZSortObject(0, RES_FUKIDASHI, f.depth_, f.seb_, f.frame_, f.x_ + offX, f.y_ + offY - f.count_ / 10 % 2);
			}
		}
	}
}
