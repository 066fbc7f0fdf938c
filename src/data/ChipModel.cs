using java.io;
using java.util;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using ext.util;
using form;
using game;
using main;


namespace data
{
	public class ChipModel : BaseData
	{
		public const int TYPE_GROUND = 0;
		public const int TYPE_RAIL = 1;
		public const int TYPE_PLATFORM = 2;
		public const int TYPE_BRIDGE = 3;
		public const int TYPE_BILLBOARD = 4;
		public const int TYPE_FACILITY = 5;
		public const int TYPE_STAIR = 6;
		public const int TYPE_FLOOR = 7;
		public const int TYPE_ELEVATOR = 8;
		public const int TYPE_CARPET = 9;
		public const int TYPE_WICKET = 10;
		public const int TYPE_EXTENTION = 11;
		public const int TYPE_SIDEWALK = 12;
		public const int TYPE_TICKET_MACHINE = 13;
		public const int TYPE_BACK_BUILDING = 14;
		public const int TYPE_HELP_STAIR = 15;
		public const int TYPE_WALL = 16;
		public const int TYPE_FENCE = 17;
		public const int TYPE_FOREST = 18;
		public const int TYPE_VILLAGE = 19;
		public const int TYPE_ROAD = 20;
		/// <summary> 駅の入口のチップ </summary>
		public const int TRAIN_ENTRANCE_ID = 20;
		public static readonly string[] CATEGORY_STR = new string[]{ "环境", "设施", "商店", "特别" };
		public const int CATEGORY_ENVIRONMENT = 0;
		public const int CATEGORY_FACILITY = 1;
		public const int CATEGORY_SHOP = 2;
		public const int CATEGORY_SPECIAL = 3;
		public const int CATEGORY_END = 4;
		public const int VISIT_SCR_BALLOON = 0;
		public const int VISIT_SCR_ACTION = 1;
		public const int VISIT_SCR_STAY = 2;
		public const int VISIT_SCR_WAIT = 3;
		public const int VISIT_SCR_END = 4;
		public const int VISIT_SCR_GOTO = 5;
		private const int VISIT_ACTION_SIT = 0;
		private const int VISIT_ACTION_WICKET_ENTER = 1;
		private const int VISIT_ACTION_WICKET_EXIT = 2;
		private const int VISIT_ACTION_BUY_TICKET = 3;
		private const int VISIT_ACTION_BUY = 4;
		public const int PARAM_QUALITY = 0;
		public const int PARAM_STOCK_MAX = 1;
		public const int PARAM_CHARGE = 2;
		public const int PARAM_FARE = 3;
		public const int PARAM_EQUIP_MAX = 4;
		public const int PARAM_RENT = 5;
		public const int PARAM_END = 6;
		public static readonly string[] PARAM_NAMES = new string[]{ "品质", "库存", "使用费", "运费", "装备数", "租金", "回转率" };
		public static readonly string[] PARAM_UNITS = new string[]{ string.Empty, string.Empty, "円", "円", string.Empty, "万" };
		public static readonly string[] PARAM_FORMATS = new string[]{ "<0>" + PARAM_UNITS[0], "<0>" + PARAM_UNITS[1], "<0>" + PARAM_UNITS[2], "<0>" + PARAM_UNITS[3], "<0>" + PARAM_UNITS[4], "<0>" + PARAM_UNITS[5] };
		public const int PARAM_TURNOVER = 6;
		public static readonly string[] PARAM_RATE_FORMATS = new string[]{ "<0>%", "<0>个", "<0>%", "<0>%", "<0>个", "<0>%" };
		public const int BUILD_STOCK_INFINITY = -1;
		public const int LOCATION_PLATFORM = 0;
		public const int LOCATION_FLOOR = 1;
		public const int LOCATION_BOTH = 2;
		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_LOWEST = 2;
		public const int FLAG_GROUND = 4;
		public const int FLAG_BUILDING = 8;
		public const int FLAG_VISIT = 16;
		public const int FLAG_ENTRANCE = 32;
		public const int FLAG_WILD = 64;
		public const int FLAG_EXPANDABLE = 128;
		public const int FLAG_RAIL_SPACE = 256;
		public const int FLAG_SELECT = 512;
		public const int FLAG_ANIME = 1024;
		public const int FLAG_BUILD_ENABLE = 2048;
		public const int FLAG_BUILD_FLOOR = 4096;
		public const int FLAG_ROTATE_NO = 8192;
		public const int FLAG_ATRIUM = 16384;
		public const int FLAG_DESTRUCT = 32768;
		public const int FLAG_TIME_ZONE_COLOR = 65536;
		public const int FLAG_INDOOR = 131072;
		public const int FLAG_ESCALATOR = 262144;
		public const int FLAG_SPRING = 524288;
		public const int FLAG_AUTUMN = 1048576;
		public const int FLAG_WINTER = 2097152;
		public const int FLAG_TWO_DIR = 4194304;
		public const int FLAG_REPLACE_NO = 8388608;
		public const int FLAG_DESTRUCT_NO = 16777216;
		public const int FLAG_SATISFACTION_NO = 33554432;
		public const int FLAG_FARE_ALL_UP = 67108864;
		public const int FLAG_CLEANING = 134217728;
		public const int FLAG_PASSAGE_NO = 268435456;
		public const long FLAG_WOODEN_DEVICE = 1L << 29;
		public const long FLAG_NO_STOCK = 1L << 30;
		public const long FLAG_MANSION = 1L << 31;
		public const long FLAG_NOT_BUILD_ON_FLOATING_FLOOR = 1L << 32;
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public static int PLATFORM_HEIGHT = TYPE_SIDEWALK;
		public string name_;
		public int type_;
		public int category_;
		public int seb_;
		public int sebLight_;
		public int[][] visitMotion_;
		public int sizeWidth_;
		public int sizeHeight_;
		public int height_;
		public int attribute_;
		public int attributeValue_;
		public int levelMax_;
		public int levelTermChara_;
		public int levelTermRate_;
		public string explain_;
		public int cost_;
		public int useCost_;
		public int hpRecovery_;
		public int moneyRecovery_;
		private int[] price_;
		private int[][] params_;
		private int farePointMin_;
		private int farePointMax_;
		public int[] seasonBonus_;
		public int buildWait_;
		public int capacity_;
		public int maxQueue_;
		private int minStayWait_;
		private int maxStayWait_;
		private int speedRate_;
		public int firstStock_;
		public int buildMax_;
		public int addNumLevelInterval_;
		public int rewardType_;
		public int rewardMax_;
		public int rewardItemRank_;
		public int traderType_;
		public int goodLocation_;
		public int[] aroundParams_;
		private static Vector<int[]> visits_tmp = new Vector<int[]>();
		private static Vector<int[]> nodes_tmp = new Vector<int[]>();
		private int[][][] visitPoint_;
		public int[][][] nodePoint_;
		public int remainingUseCountToLevelUp_;
		public int buildCount_;
		private int buildNum_;
		public int itemChanceCount_;
		public int state_;
		public int level_;
		private int buildStock_;
		public int extraSpeedRate_;
		public int[] skillParams_;
		public int skillTurnover_;
		public int animSpeedRate_;

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.type_ = sa.GetInt();
			this.category_ = sa.GetInt();
			this.seb_ = sa.GetInt();
			this.sebLight_ = sa.GetInt();
			this.visitMotion_ = sa.GetIntDoubleArray();
			this.sizeWidth_ = sa.GetInt();
			this.sizeHeight_ = sa.GetInt();
			this.height_ = sa.GetInt();
			this.attribute_ = sa.GetInt();
			this.attributeValue_ = sa.GetInt();
			this.levelMax_ = sa.GetInt();
			this.levelTermChara_ = sa.GetInt();
			this.levelTermRate_ = sa.GetInt();
			this.explain_ = sa.GetString();
			this.cost_ = sa.GetInt();
			this.useCost_ = sa.GetInt();
			this.hpRecovery_ = sa.GetInt();
			this.moneyRecovery_ = sa.GetInt();
			this.price_ = sa.GetIntArray();
			this.params_ = sa.GetIntDoubleArray();
			this.farePointMin_ = sa.GetInt();
			this.farePointMax_ = sa.GetInt();
			this.seasonBonus_ = sa.GetIntArray();
			this.buildWait_ = sa.GetInt();
			this.capacity_ = sa.GetInt();
			this.maxQueue_ = sa.GetInt();
			this.minStayWait_ = sa.GetInt();
			this.maxStayWait_ = sa.GetInt();
			this.speedRate_ = sa.GetInt();
			this.firstStock_ = sa.GetInt();
			this.buildMax_ = sa.GetInt();
			this.addNumLevelInterval_ = sa.GetInt();
			this.rewardType_ = sa.GetInt();
			this.rewardMax_ = sa.GetInt();
			this.rewardItemRank_ = sa.GetInt();
			this.traderType_ = sa.GetInt();
			this.goodLocation_ = sa.GetInt();
			this.aroundParams_ = sa.GetIntArray();
			this.flag_ = sa.GetLong();
			this.share_ = sa.GetBool();
			Seb seb = BaseData.apdat_.resChip_.seb[this.seb_];
			int maxFrame = seb.GetMaxFrame();
			int[][][] anis = new int[maxFrame][][];
			this.visitPoint_ = anis;
			anis = new int[maxFrame][][];
			this.nodePoint_ = anis;
			for (int num = 0; num < maxFrame; num++)
			{
				int[][] sprites = seb.GetSprites(num);
				ChipModel.visits_tmp.RemoveAllElements();
				ChipModel.nodes_tmp.RemoveAllElements();
				for (int i = 0; i < sprites.Length; i++)
				{
					int[] sprite = sprites[i];
					if (sprite != null)
					{
						if (sprite[1] == -99)
						{
							ChipModel.visits_tmp.Add(new int[]
							{
								sprite[6],
								sprite[7],
								sprite[2]
							});
						}
						else if (sprite[1] == -2)
						{
							ChipModel.nodes_tmp.Add(new int[]
							{
								sprite[6],
								sprite[7],
								sprite[2]
							});
						}
					}
				}
				this.visitPoint_[num] = ChipModel.visits_tmp.ToArray();
				this.nodePoint_[num] = ChipModel.nodes_tmp.ToArray();
			}
			for (int j = 0; j < maxFrame; j++)
			{
				if (this.visitPoint_[j].Length == 0)
				{
					this.visitPoint_[j] = new int[][]
					{
						new int[]
						{
							30,
							15,
							0
						},
						new int[]
						{
							30,
							15,
							0
						},
						new int[]
						{
							30,
							15,
							0
						},
						new int[]
						{
							30,
							15,
							0
						}
					};
				}
			}
		}

		public override void NewGame()
		{
			this.state_ = 0;
			this.level_ = 1;
			this.remainingUseCountToLevelUp_ = ChipModel.GetLevelUpTermCount(this.level_, this.levelTermRate_);
			this.buildCount_ = 0;
			this.buildStock_ = this.firstStock_;
			this.buildNum_ = 0;
			this.skillParams_ = Lib.CreateArray<int>(6, 0);
			this.skillTurnover_ = 100;
			this.animSpeedRate_ = 100;
			if (this.Check(1))
			{
				this.ChangeState(1);
			}
		}

		public override void Share()
		{
			if (this.state_ == 1)
			{
				this.buildStock_ = 1;
			}
		}

		public void ChangeState(int state)
		{
			if (this.state_ == 0 && state == 1)
			{
				if (this.buildStock_ > 0)
				{
					this.new_ = true;
				}
				if (!this.Check(1))
				{
					BaseData.apdat_.sysSave_.ints[25]++;
				}
			}
			this.state_ = state;
		}

		public bool IsEmptyChip()
		{
			return this.id_ == 0;
		}

		public static int GetVisitMotionSeb(int motionId, int dir)
		{
			if (motionId == 0)
			{
				return 8 + dir;
			}
			if (motionId == 1)
			{
				return 36 + dir;
			}
			if (motionId == 2)
			{
				return 32 + dir;
			}
			if (motionId == 3)
			{
				return 32 + dir;
			}
			if (motionId == 4)
			{
				return 40 + dir;
			}
			return -1;
		}

		public int GetNumVisitPoints()
		{
			return this.capacity_;
		}

		public int[] GetVisitPoint(int index, int frame)
		{
			if (this.Check(1024))
			{
				return this.visitPoint_[2][0];
			}
			if (frame < this.visitPoint_.Length && index < this.visitPoint_[frame].Length)
			{
				return this.visitPoint_[frame][index];
			}
			return this.visitPoint_[0][0];
		}

		public int GetVisitPointDir(int index, int frame)
		{
			if (this.Check(1024))
			{
				return this.visitPoint_[2][0][2];
			}
			if (Lib.CheckLength<int[]>(this.visitPoint_[frame], index) && Lib.CheckLength<int>(this.visitPoint_[frame][index], 2))
			{
				return this.visitPoint_[frame][index][2];
			}
			return 0;
		}

		public int GetVisitPointNum(int frame)
		{
			return this.visitPoint_[frame].Length;
		}

		public int[] GetNodePoint(int index, int frame)
		{
			if (this.Check(1024))
			{
				return this.nodePoint_[2][0];
			}
			if (frame < this.nodePoint_.Length && index < this.nodePoint_[frame].Length)
			{
				return this.nodePoint_[frame][index];
			}
			return null;
		}

		public int GetNodePointDir(int index, int frame)
		{
			if (this.Check(1024))
			{
				return this.nodePoint_[2][0][2];
			}
			if (Lib.CheckLength<int[]>(this.nodePoint_[frame], index) && Lib.CheckLength<int>(this.nodePoint_[frame][index], 2))
			{
				return this.nodePoint_[frame][index][2];
			}
			return 0;
		}

		public int GetNodePointNum(int frame)
		{
			return this.nodePoint_[frame].Length;
		}

		public static int GetLevelUpTermCount(int level, int rate)
		{
			int num = level + 1;
			return num * num * rate / 100;
		}

		public int GetParam(int type)
		{
			return this.GetParam(type, this.level_);
		}

		public int GetParam(int type, int level)
		{
			int num = this.params_[type][0];
			int num2 = this.params_[type][1];
			if (type == 0 && num2 - num < this.levelMax_)
			{
				num2 = num + this.levelMax_;
			}
			return Graph.Easing(num, num2, this.levelMax_ - 1, level - 1, 0);
		}

		public int GetQuality()
		{
			return this.GetParam(0);
		}

		public int GetStockMax()
		{
			return this.GetParam(1);
		}

		public int GetCharge()
		{
			return this.GetParam(2);
		}

		public int GetFare()
		{
			return this.GetParam(3);
		}

		public int GetFarePoint()
		{
			return Graph.Easing(this.farePointMin_, this.farePointMax_, this.levelMax_ - 1, this.level_ - 1, 0);
		}

		public int GetEquipmentMax()
		{
			return this.GetParam(4);
		}

		public int GetRent()
		{
			return this.GetParam(5);
		}

		public void InitSkillParams()
		{
			for (int i = 0; i < this.skillParams_.Length; i++)
			{
				this.skillParams_[i] = 0;
			}
		}

		public int GetSkillParam(int paramType)
		{
			return this.skillParams_[paramType];
		}

		public void Visit(Human human)
		{
			if (human.characterIndex_ == this.levelTermChara_)
			{
				this.remainingUseCountToLevelUp_--;
				if (this.remainingUseCountToLevelUp_ == 0)
				{
					this.LevelUp();
				}
			}
			MissionManager instance = MissionManager.GetInstance();
			if (instance.IsChallenging() && instance.IsTarget(this))
			{
				instance.AddValue(1);
			}
		}

		public void LevelUp()
		{
			if (this.level_ >= this.levelMax_)
			{
				return;
			}
			this.level_++;
			this.remainingUseCountToLevelUp_ = ChipModel.GetLevelUpTermCount(this.level_, this.levelTermRate_);
			SubForm levelUpEvent = SubForm.MakeEvent(6, (string)null, new int[]
			{
				this.id_
			}, false);
			BaseData.apdat_.Push(levelUpEvent);
		}

		public int GetBuildStock()
		{
			return this.buildStock_;
		}

		public bool IsInfinity()
		{
			return this.firstStock_ == -1;
		}

		public int AddBuildStock(int num)
		{
			if (this.IsInfinity())
			{
				return this.buildStock_;
			}
			this.buildStock_ = AppData.Clamp(this.buildStock_ + num, 0, 999);
			return this.buildStock_;
		}

		public int SubBuildStock(int num)
		{
			if (this.IsInfinity())
			{
				return this.buildStock_;
			}
			this.buildStock_ = AppData.Clamp(this.buildStock_ - num, 0, 999);
			return this.buildStock_;
		}

		public void AddBuildNum(int num)
		{
			this.buildNum_ = AppData.Clamp(this.buildNum_ + num, 0, 999);
		}

		public void SubBuildNum(int num)
		{
			this.buildNum_ = AppData.Clamp(this.buildNum_ - num, 0, 999);
		}

		public bool IsStockLimit()
		{
			return this.buildStock_ + this.buildNum_ >= this.buildMax_;
		}

		public int GetBuildNum()
		{
			return this.buildNum_;
		}

		public int GetSpeedRate()
		{
			return this.speedRate_ + this.extraSpeedRate_;
		}

		public int GetPrice()
		{
			int num = this.price_[0] + this.buildNum_ * this.price_[1];
			int a = BaseData.apdat_.game_.costRates_[0];
			if (BaseData.apdat_.IsSeason(0))
			{
				a = a * 50 / 100;
			}
			a = AppData.ClampMin(a, 1);
			return num * a / 100;
		}

		public int GetSeasonBonus()
		{
			int num = BaseData.apdat_.save_.ints[9];
			return this.seasonBonus_[num];
		}

		public int GetStayWait()
		{
			int num = Graph.Easing(this.minStayWait_, this.maxStayWait_, this.levelMax_ - 1, this.level_ - 1, 0);
			return num * this.skillTurnover_ / 100;
		}

		public bool IsAroundParamUp()
		{
			int[] array = this.aroundParams_;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] > 0)
				{
					return true;
				}
			}
			return false;
		}

		public override void Serialize(OutputStream stream)
		{
			StreamUtil.WriteBoolean(stream, this.new_);
			StreamUtil.WriteInt(stream, this.remainingUseCountToLevelUp_);
			StreamUtil.WriteInt(stream, this.buildCount_);
			StreamUtil.WriteInt(stream, this.buildNum_);
			StreamUtil.WriteInt(stream, this.extraSpeedRate_);
			StreamUtil.WriteInt(stream, this.itemChanceCount_);
		}

		public override void Deserialize(InputStream stream)
		{
			this.new_ = StreamUtil.ReadBoolean(stream);
			this.remainingUseCountToLevelUp_ = StreamUtil.ReadInt(stream);
			this.buildCount_ = StreamUtil.ReadInt(stream);
			this.buildNum_ = StreamUtil.ReadInt(stream);
			this.extraSpeedRate_ = StreamUtil.ReadInt(stream);
			this.itemChanceCount_ = StreamUtil.ReadInt(stream);
		}

		public override void SerializeShare(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, this.state_);
			StreamUtil.WriteInt(stream, this.level_);
			StreamUtil.WriteInt(stream, this.buildStock_);
		}

		public override void DeserializeShare(InputStream stream)
		{
			this.state_ = StreamUtil.ReadInt(stream);
			this.level_ = StreamUtil.ReadInt(stream);
			this.buildStock_ = StreamUtil.ReadInt(stream);
		}
	}
}
