/*
 * エレベーター: the car of an elevator shaft standing at (xi_, yi_) over the floors bottom_..top_.
 * It rides up from the bottom, stopping at each floor of the shaft for STOP_FRAMES, stops at the
 * top, and rides back down (shown from its back side). GetHeight is the car's lift in dots from
 * the ground plane, as GameForm draws it.
 */
namespace game
{
	public class Elevator
	{
		public const int STATE_STOP = 0;
		public const int STATE_UP = 1;
		public const int STATE_STOP_AT_TOP = 2;
		public const int STATE_WARP = 3;		// 車両を見せない (かごの通う階がない)
		public const int STATE_BACKSIDE = 4;	// 下り

		public const int STOP_FRAMES = 60;
		public const int SPEED = 2;
		public const int DOOR_FRAMES = 4;

		private int xi_;
		private int yi_;
		public int bottom_;
		public int top_;
		private int height_;
		private int state_;
		private int wait_;
		private bool down_;

		public Elevator(int floor, int xi, int yi)
		{
			xi_ = xi;
			yi_ = yi;
			bottom_ = floor;
			top_ = floor;
			height_ = Map.GetFloorHeight(floor);
			state_ = STATE_STOP;
		}

		public int GetXi() { return xi_; }

		public int GetYi() { return yi_; }

		public int GetState() { return state_; }

		public int GetHeight() { return height_; }

		public int GetCurrentFloor()
		{
			return main.AppData.Clamp(bottom_ + (height_ - Map.GetFloorHeight(bottom_)) / Map.GetFloorHeight(1), bottom_, top_);
		}

		/// <summary> 扉のフレーム: 止まっている間だけ開く (0 閉, DOOR_FRAMES-1 全開) </summary>
		public int GetFrame()
		{
			if (state_ != STATE_STOP && state_ != STATE_STOP_AT_TOP)
			{
				return 0;
			}
			int f = System.Math.Min(wait_, STOP_FRAMES - wait_);
			return main.AppData.Clamp(f / 4, 0, DOOR_FRAMES - 1);
		}

		/// <summary> the floors the shaft serves changed </summary>
		public void SetFloors(int bottom, int top)
		{
			bottom_ = bottom;
			top_ = top;
			height_ = main.AppData.Clamp(height_, Map.GetFloorHeight(bottom), Map.GetFloorHeight(top));
			if (bottom_ >= top_)
			{
				state_ = STATE_WARP;
			}
			else if (state_ == STATE_WARP)
			{
				state_ = STATE_STOP;
				wait_ = 0;
			}
		}

		public void Update()
		{
			int floor = GetCurrentFloor();
			switch (state_)
			{
			case STATE_STOP:
			case STATE_STOP_AT_TOP:
				if (++wait_ >= STOP_FRAMES)
				{
					wait_ = 0;
					if (floor >= top_)
					{
						down_ = true;
					}
					else if (floor <= bottom_)
					{
						down_ = false;
					}
					state_ = down_ ? STATE_BACKSIDE : STATE_UP;
				}
				break;
			case STATE_UP:
			case STATE_BACKSIDE:
				bool up = state_ == STATE_UP;
				int next = up ? floor + 1 : ((height_ == Map.GetFloorHeight(floor)) ? floor - 1 : floor);
				int goal = Map.GetFloorHeight(next);
				height_ += up ? SPEED : -SPEED;
				if ((up && height_ >= goal) || (!up && height_ <= goal))
				{
					height_ = goal;
					state_ = (next >= top_) ? STATE_STOP_AT_TOP : STATE_STOP;
				}
				break;
			}
		}
	}
}
