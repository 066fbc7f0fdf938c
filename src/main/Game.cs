/*
 * Holds the cost rate table and runs the bonus gauge and the timed bonus it starts. Points added
 * to the gauge make it slide in, take its buffered gains frame by frame, then slide out, firing
 * event 95 when it is full. While the hour is between 6 and 17 and the gauge is full, Fever
 * empties the gauge and runs a 1001-frame bonus that spawns particles and drains a meter.
 * Serialize and Deserialize must read and write the same fields in the same order. The shared
 * mission data goes through its own pair of methods.
 */
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using System;
using ext.util;
using game;
using java.util;
using kairo.unity.graph;
using kairo.unity.surface;

namespace main
{
	public class Game
	{
		private const int FEVER_GAUGE_INITIAL_MAX = 200;

		private const int FEVER_GAUGE_MAX_ADD_VALUE = 50;

		private const int FEVER_GAUGE_STEP_SLIDE_IN = 0;

		private const int FEVER_GAUGE_STEP_ADD_VALUE = 1;

		private const int FEVER_GAUGE_STEP_SLIDE_OUT = 2;

		private const int FEVER_GAUGE_SLIDE_FRAME_LENGTH = 10;

		private const int FEVER_FRAME_LENGTH = 1000;

		public const int COST_BUILD = 0;

		public const int COST_ITEM = 1;

		public const int COST_TRAIN = 2;

		public const int COST_COIN = 3;

		public const int COST_EXPAND = 4;

		public const int COST_ADD_AREA = 5;

		public const int COST_ADD_FLOOR = 6;

		public const int COST_END = 7;

		public static readonly string[] COST_NAMES;

		public const int PROFITS_SHARE_RATE = 40;

		public const int SEB_OICON_RUNNING = 66;

		public static readonly int[] SALE_SEASON_COST_TYPES = new int[] { 0, 1, 2, 3 };

		/// <summary>
		/// One rate per cost type, indexed by COST_BUILD through COST_ADD_FLOOR; InitCostRates sets
		/// each to 100.
		/// </summary>
		public int[] costRates_;

		private Gauge feverGauge_;

		/// <summary>
		/// -1 means the gauge is idle and hidden; otherwise it counts frames within the current
		/// step.
		/// </summary>
		private int feverGaugeFrame_;

		private int feverGaugeStep_;

		/// <summary>
		/// -1 when no bonus is running, otherwise 0 to 1000 frames into it.
		/// </summary>
		private int feverFrame_;

		private int loopCounter_;

		public bool rush_;

		public bool seasonEventSpecialChara_;

		public bool seasonEventNumMax_;

		private static AppData apdat_;

		static Game()
		{
			Game.COST_NAMES = new string[] { "建筑", "道具", "车辆", "硬币", "延长", "増设", "楼层追加" };
			Game.apdat_ = AppData.GetInstance();
		}

		public Game()
		{
			this.Init();
		}

		private void Init()
		{
			this.feverGauge_ = new Gauge(FEVER_GAUGE_INITIAL_MAX, FEVER_GAUGE_MAX_ADD_VALUE);
			this.feverGaugeFrame_ = -1;
			this.feverGaugeStep_ = FEVER_GAUGE_STEP_SLIDE_IN;
			this.feverFrame_ = -1;
			this.loopCounter_ = 0;
			this.InitCostRates();
		}

		public void InitCostRates()
		{
			this.costRates_ = Lib.CreateArray<int>(COST_END, 100);
		}

		public void Update()
		{
			// Wraps back to 0 before int.MaxValue, so the counter never goes negative.
			this.loopCounter_ = (this.loopCounter_ + 1) % int.MaxValue;
		}

		public void AddFeverGauge(int value)
		{
			// Gains are dropped while a bonus runs.
			if (this.IsFever())
			{
				return;
			}
			// The value is passed through ClampMin with 1 before it is added.
			this.feverGauge_.AddValue(AppData.ClampMin(value, 1));
			// A finished sequence starts again from the slide-in.
			if (this.feverGaugeFrame_ == -1)
			{
				this.feverGaugeStep_ = FEVER_GAUGE_STEP_SLIDE_IN;
			}
			this.feverGaugeFrame_ = 0;
		}

		/// <summary>
		/// Step 0 waits 11 frames for the slide-in. Step 1 calls Gauge.Update each frame until it
		/// returns true, then fires event 95 if the gauge is full and moves to step 2. Step 2 waits
		/// 11 frames, then sets the frame to -1, which hides the gauge again.
		/// </summary>
		public void UpdateFeverGauge()
		{
			if (this.feverGauge_.GetValueNumInBuffer() == 0 && this.feverGaugeFrame_ == -1)
			{
				return;
			}
			// Buffered gains with an idle gauge restart the sequence from the slide-in.
			if (this.feverGaugeFrame_ == -1)
			{
				this.feverGaugeFrame_ = 0;
				this.feverGaugeStep_ = FEVER_GAUGE_STEP_SLIDE_IN;
			}
			if (this.feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_IN)
			{
				this.feverGaugeFrame_++;
				if (this.feverGaugeFrame_ > FEVER_GAUGE_SLIDE_FRAME_LENGTH)
				{
					this.feverGaugeFrame_ = 0;
					this.feverGaugeStep_ = FEVER_GAUGE_STEP_ADD_VALUE;
				}
			}
			else if (this.feverGaugeStep_ == FEVER_GAUGE_STEP_ADD_VALUE)
			{
				if (this.feverGauge_.Update())
				{
					this.feverGaugeStep_ = FEVER_GAUGE_STEP_SLIDE_OUT;
					if (this.feverGauge_.IsFull())
					{
						Game.apdat_.ExecEvent(95, null, string.Empty, -1);
					}
				}
			}
			else if (this.feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_OUT)
			{
				this.feverGaugeFrame_++;
				if (this.feverGaugeFrame_ > FEVER_GAUGE_SLIDE_FRAME_LENGTH)
				{
					this.feverGaugeFrame_ = -1;
				}
			}
		}

		public int GetFeverGaugeFrame()
		{
			return this.feverGaugeFrame_;
		}

		public int GetFeverGaugeCurrentAddValue()
		{
			return this.feverGauge_.GetCurrentAddValue();
		}

		public int GetFeverGaugeRate()
		{
			return this.feverGauge_.GetRate();
		}

		public bool IsFeverGaugeFull()
		{
			return this.feverGauge_.IsFull();
		}

		public bool IsFeverTimeZone()
		{
			// True from hour 6 up to but not including hour 18.
			return Game.apdat_.GetHour() >= 6 && Game.apdat_.GetHour() < 18;
		}

		public void Fever()
		{
			if (this.IsFever() || !this.IsFeverGaugeFull())
			{
				return;
			}
			// Outside the time zone the gauge is left full and only event 98 is fired.
			if (!this.IsFeverTimeZone())
			{
				Game.apdat_.ExecEvent(98, null, string.Empty, -1);
				return;
			}
			this.feverFrame_ = 0;
			// Empties the gauge before the bonus starts, so the gauge can't start a second bonus
			// at once.
			this.feverGauge_.Flush();
			Game.apdat_.ExecEvent(96, null, string.Empty, -1);
		}

		public void UpdateFever()
		{
			if (this.feverFrame_ == -1)
			{
				return;
			}
			// Spawns a particle on even frames only. The spin is 360 * (vx + vy) / 2 / 20, so vx =
			// 2 and vy = -1 give 360 / 2 / 20 = 9.
			if (this.feverFrame_ % 2 == 0)
			{
				int vx = Lib.Random(1, 3) * Lib.Choose<int>(50, 1, -1);
				int vy = Lib.Random(1, 3) * Lib.Choose<int>(50, 1, -1);
				ParticleSystem.GetInstance().CreateParticle(9, Lib.Choose<int>(50, 63, 64), kairo.unity.surface.GameView.GetInstance().GetGameWidth() / 2, 56, vx, vy, Lib.Random(360), 360 * (vx + vy) / 2 / 20);
			}
			this.feverFrame_++;
			// Frames 0 through 1000 run, so the bonus lasts 1001 updates before returning to -1.
			if (this.feverFrame_ > FEVER_FRAME_LENGTH)
			{
				this.feverFrame_ = -1;
			}
		}

		public bool IsFever()
		{
			return this.feverFrame_ > -1;
		}

		public void DrawFeverGauge(Graphics g, int x, int y)
		{
			if (this.IsFever())
			{
				return;
			}
			// Hidden when not full and no slide sequence is running. A full gauge stays drawn,
			// moved fully in by 58 px.
			if (!this.feverGauge_.IsFull() && this.feverGaugeFrame_ == -1)
			{
				return;
			}
			int dx = 0;
			if (this.feverGauge_.IsFull())
			{
				dx = -58;
			}
			else if (this.feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_IN)
			{
				// Slide-in eases the offset from 0 to -58 over the 10 slide frames, and slide-out
				// eases it back.
				dx = Graph.Easing(0, -58, FEVER_GAUGE_SLIDE_FRAME_LENGTH, this.feverGaugeFrame_, 80);
			}
			else if (this.feverGaugeStep_ == FEVER_GAUGE_STEP_ADD_VALUE)
			{
				dx = -58;
			}
			else if (this.feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_OUT)
			{
				dx = Graph.Easing(-58, 0, FEVER_GAUGE_SLIDE_FRAME_LENGTH, this.feverGaugeFrame_, -80);
			}
			int gaugeX = x + dx;
			Game.apdat_.DrawHorizontalMeter(g, Game.apdat_.resGame_, 60, gaugeX, y, this.GetFeverGaugeRate());
			if (this.GetFeverGaugeCurrentAddValue() > 0)
			{
				Game.apdat_.DrawNumImage(g, "+" + this.GetFeverGaugeCurrentAddValue(), 26, gaugeX + 6, y + 13, Graphics.LEFT, false, 100);
			}
			TutorialManager tutorialManager = TutorialManager.GetInstance();
			if (tutorialManager.IsTutoring() && tutorialManager.GetTargetType() == 2)
			{
				Game.apdat_.resCom_.DrawSeb(g, gaugeX - 8, y + 18, 4, Game.apdat_.frmGame_.loopCounter_);
			}
		}

		public void DrawFeverButton(Graphics g, int x, int y)
		{
			if (!this.IsFeverGaugeFull())
			{
				return;
			}
			if (this.IsFever())
			{
				return;
			}
			if (!Game.apdat_.game_.IsFeverTimeZone())
			{
				// Outside the time zone the button is drawn with render mode 0 and value 128, then
				// restored, but its touch region is still added.
				g.SetRenderMode(0, 128);
			}
			Game.apdat_.resGame_.DrawSeb(g, x, y, 61);
			if (!Game.apdat_.game_.IsFeverTimeZone())
			{
				g.SetRenderMode();
			}
			kairo.unity.surface.GameView.AddTouch(g, 5, x, y, 46, 15, 65567, TouchOption.Create().Margin(10, 10, 10, 5));
		}

		public void DrawFeverMeter(Graphics g, int x, int y)
		{
			if (!this.IsFever())
			{
				return;
			}
			// Drains linearly over 1000 frames, so frame 250 gives 100 - 25 = 75.
			int rate = 100 - this.feverFrame_ * 100 / FEVER_FRAME_LENGTH;
			Game.apdat_.DrawHorizontalMeter(g, Game.apdat_.resGame_, 62, x, y, rate);
		}

		/// <summary>
		/// The write order must match Deserialize exactly: rates, gauge, three counters, popups,
		/// the level-up buffer as a count followed by arrays, then season events.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteArray(stream, this.costRates_, 4);
			this.feverGauge_.Serialize(stream);
			StreamUtil.WriteInt(stream, this.feverGaugeFrame_);
			StreamUtil.WriteInt(stream, this.feverGaugeStep_);
			StreamUtil.WriteInt(stream, this.feverFrame_);
			PopupSystem.GetInstance().Serialize(stream);
			StreamUtil.WriteInt(stream, Game.apdat_.customerLevelUpPopupBuffer_.Size());
			foreach (int[] ints in Game.apdat_.customerLevelUpPopupBuffer_)
			{
				StreamUtil.WriteArray(stream, ints, 4);
			}
			SeasonEventManager.GetInstance().Serialize(stream);
		}

		public void Deserialize(InputStream stream)
		{
			this.costRates_ = StreamUtil.ReadArray<int[]>(stream, 4);
			this.feverGauge_.Deserialize(stream);
			this.feverGaugeFrame_ = StreamUtil.ReadInt(stream);
			this.feverGaugeStep_ = StreamUtil.ReadInt(stream);
			this.feverFrame_ = StreamUtil.ReadInt(stream);
			PopupSystem.GetInstance().Deserialize(stream);
			int uncheckedCount = StreamUtil.ReadInt(stream);
			// Replaces the buffer rather than appending to it, so entries from before the load are
			// dropped.
			Game.apdat_.customerLevelUpPopupBuffer_ = new Vector<int[]>();
			for (int i = 0; i < uncheckedCount; i++)
			{
				Game.apdat_.customerLevelUpPopupBuffer_.Add(StreamUtil.ReadArray<int[]>(stream, 4));
			}
			SeasonEventManager.GetInstance().Deserialize(stream);
		}

		/// <summary>
		/// Mission data is written to its own stream, apart from Serialize.
		/// </summary>
		public void SerializeShare(OutputStream stream)
		{
			MissionManager.GetInstance().Serialize(stream);
		}

		public void DeserializeShare(InputStream stream)
		{
			MissionManager.GetInstance().Deserialize(stream);
		}
	}
}
