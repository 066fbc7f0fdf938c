/*
 * Holds the shared state of SubForm, a form always built with the FORMID_SUB id whose behaviour is
 * chosen by the integer type_ taken from the TYPE_ constants. This part of the partial class
 * declares the type, menu, dialog, event, config and step constants, the lookup tables that line
 * up with them by position, the per-instance fields, three constructors and ToString. configData_
 * has one row per TYPE_ value, MENU_STR and MENU_STATES have one entry per MENU_ index, and the
 * CONFIG_ tables have one entry per setting below CONFIG_END. Adding or reordering a constant
 * therefore means editing every matching table at the same position.
 */
using data;
using ext.util;
using game;
using kairo.unity.ui;
using java.lang;
using java.util;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// TYPE_ values run from 0 to 64 with no gaps, and configData_ has exactly 65 rows, one per
		/// value. A new type needs the next free number and a new row appended at that same
		/// position.
		/// </summary>
		public const int TYPE_TALK = 0;
		public const int TYPE_DIALOG = 1;
		public const int TYPE_MAIN_MENU = 2;
		public const int TYPE_EVENT = 3;
		public const int TYPE_CONFIG = 4;
		public const int TYPE_MANUAL = 5;
		public const int TYPE_SAVE = 6;
		public const int TYPE_NEWS = 7;
		public const int TYPE_WAIT = 8;
		public const int TYPE_CLEARPOINT = 9;
		public const int TYPE_ENDING = 10;
		public const int TYPE_SAVE_MENU = 11;
		public const int TYPE_BUILD = 12;
		public const int TYPE_PURCHASE = 13;
		public const int TYPE_EXPAND = 14;
		public const int TYPE_ADD_FLOOR = 15;
		public const int TYPE_ITEM_SHOP = 16;
		public const int TYPE_COIN_SHOP = 17;
		public const int TYPE_BUILD_INFO = 18;
		public const int TYPE_CUSTOMER_INFO = 19;
		public const int TYPE_CUSTOMER_LIST = 20;
		public const int TYPE_MAP_SELECT = 21;
		public const int TYPE_MAP_SELECT_MENU = 22;
		public const int TYPE_TRAIN_SET_SELECT = 23;
		public const int TYPE_TRAIN_SET = 24;
		public const int TYPE_TRAIN_SET_CONFIRM = 25;
		public const int TYPE_TRAIN_PLACE = 26;
		public const int TYPE_ROUTE_SELECT = 27;
		public const int TYPE_RESEARCH = 28;
		public const int TYPE_RESEARCH_MENU = 29;
		public const int TYPE_BUILD_INVEST = 30;
		public const int TYPE_MAIL_BOX = 31;
		public const int TYPE_MAIL = 32;
		public const int TYPE_RESEARCHER_LEVEL_UP = 33;
		public const int TYPE_TRAIN_DEVELOP = 34;
		public const int TYPE_TRAIN_DEVELOP_CONFIRM = 35;
		public const int TYPE_TOWN_DEVELOP = 36;
		public const int TYPE_TOWN_DEVELOP_CONFIRM = 37;
		public const int TYPE_TARGET_CUSTOMER_SELECT = 38;
		public const int TYPE_CAMERA_MOVE = 39;
		public const int TYPE_CAR_PICTURE_BOOK = 40;
		public const int TYPE_BALANCE_REPORT = 41;
		public const int TYPE_MAP_LEVEL_UP = 42;
		public const int TYPE_YEARLY_REPORT = 43;
		public const int TYPE_NATIONAL_RANKING = 44;
		public const int TYPE_RECRUIT_SELECT = 45;
		public const int TYPE_ITEM_BUY = 46;
		public const int TYPE_ITEM_BOX = 47;
		public const int TYPE_ITEM_EQUIP = 48;
		public const int TYPE_HIGHSCORE = 49;
		public const int TYPE_MAP_LOAD = 50;
		public const int TYPE_TRADER_SELECT = 51;
		public const int TYPE_TRAIN_SET_APPLY = 52;
		public const int TYPE_MESSAGE_BOX = 53;
		public const int TYPE_SHOP_SELECT = 54;
		public const int TYPE_PLATFORM_SELECT = 55;
		public const int TYPE_RANKING_BONUS = 56;
		public const int TYPE_STATION_PROFITS = 57;
		public const int TYPE_SEASON_EVENT_SELECT = 58;
		public const int TYPE_SEASON_EVENT = 59;
		public const int TYPE_LOBI = 60;
		public const int TYPE_TOWN_DEVELOP_COMPLETE = 61;
		public const int TYPE_PAY_COST = 62;
		public const int TYPE_BACKGROUND_LOAD = 63;
		public const int TYPE_ENTRANCE_LOAD = 64;

		/// <summary>
		/// These are column indices into each configData_ row, so every row must hold four entries,
		/// with CONFIG_WINDOW_TYPE (3) as the last.
		/// </summary>
		private const int CONFIG_SOFT_L = 0;
		private const int CONFIG_SOFT_R = 1;
		private const int CONFIG_OFFSET = 2;
		private const int CONFIG_WINDOW_TYPE = 3;
		/// <summary>
		/// Rows follow TYPE_ order. For example, TYPE_MAIN_MENU (2) selects {7, 3, 3, 3}, so column
		/// CONFIG_SOFT_L reads 7 and column CONFIG_WINDOW_TYPE reads 3. TYPE_ENTRANCE_LOAD (64)
		/// selects the last row.
		/// </summary>
		private static readonly int[][] configData_ = new int[][] {
			new int[] { 0, 0, 13, 2 },
			new int[] { 0, 3, 13, 1 },
			new int[] { 7, 3, 3, 3 },
			new int[] { 0, 0, 13, 0 },
			new int[] { 0, 3, 12, 0 },
			new int[] { 0, 3, 13, 0 },
			new int[] { 0, 3, 13, 1 },
			new int[] { 0, 3, 13, 0 },
			new int[] { 0, 0, 13, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 0 },
			new int[] { 0, 3, 0, 1 },
			new int[] { 19, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 11, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 0 },
			new int[] { 0, 3, 0, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 20, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 18, 3, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 21, 0, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 3, 0, 1 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 3, 0, 0 },
			new int[] { 0, 0, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 0, 0, 0 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 0, 0, 3 },
			new int[] { 0, 0, 0, 3 },
		};
		/// <summary>
		/// The parameterless constructor leaves this at 0, which is TYPE_TALK. ToString prints this
		/// value.
		/// </summary>
		public int type_;
		/// <summary>
		/// Starts at -1, which is below every DLGID_ constant (87 to 99), so a fresh form matches
		/// none of them.
		/// </summary>
		public int dialogId_ = -1;
		public bool untilActiveHide_;
		public int select_;
		private int select2_;
		private int select3_;
		private int oldSelect_;
		private int x_;
		private int y_;
		private int loopCounter_;
		private int loopCounter2_;
		private int frame_;
		private int frame2_;
		private int frame3_;
		private int focus_;
		private TextLayout textLay_;
		private TextLayout[] textLays_;
		private int[] menus_;
		private int[] subMenus_;
		private int scrollValue_;
		private int value1_;
		private int value2_;
		private int value3_;
		private int value4_;
		private int value5_;
		private int value6_;
		private long longValue1_;
		private int[] array1_;
		private int[] array2_;
		private int[][] doubleArray_;
		private int[][][] tripleArray_;
		private long[] longArray1_;
		private long[][][] longTripleArray_;
		private object[] objects_;
		private int processStep_;
		private GameObject[] gameObjects_;
		private int mode_;
		private bool bool1_;
		private bool bool2_;
		private bool bool3_;
		private bool[] boolArray_;
		private int winFlag_;
		private bool save_;
		private system.form.BillingForm billingForm_;
		private string text_;
		private string[] textAry_;
		private string[] textAry2_;
		private int textIdx_;
		private string[] selectButtons_;
		private string[][] textTable_;
		private string[][] textTable2_;
		private string[][][] textTables_;
		private int[][] layoutParams_;
		public int humanCharaIndex_;
		private game.Map map_;
		private MapData mapData_;
		public MapChip mapchip_;
		private ChipModel chipModel_;
		private Building building_;
		private data.Character chara_;
		public Platform platform_;
		private Train train_;
		private TrainSet trainSet_;
		public ExpandableArea expandableArea_;
		private CarModel carModel_;
		private ResearchData research_;
		private Researcher researcher_;
		private ItemData item_;
		private PopEventData popEvent_;
		private RankingData ranking_;
		private Mail mail_;
		private RouteData route_;
		/// <summary>
		/// MENU_STR and MENU_STATES each have 25 entries in the order MENU_DEVELOP (0) to
		/// MENU_MISSION (24), and MENU_END (25) equals that length. For example, MENU_SAVE (18)
		/// reads MENU_STATES[18] = 0, while MENU_EXPAND (5) reads 1.
		/// </summary>
		private static readonly string[] MENU_STR = { "开发", "经营", "行动", "情报", "建筑", "站点延长", "站点增设", "研究", "车辆编成", "路线选择", "动向调查get", "道具选择", "去商店", "获取硬币", "攻略情报信息", "客人", "车辆图鉴", "收支报告", "保存", "设定变更", "方法", "最高分", "返回标题", "结束游戏", "任务" };
		public static readonly int[] MENU_STATES = { 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 };
		/// <summary>
		/// MAIN_MENU lists the four top-level MENU_ indices 0 to 3. SUB_MENU row i holds the MENU_
		/// indices under MAIN_MENU[i]. For example, row 0 {4, 5, 6} is MENU_BUILD, MENU_EXPAND and
		/// MENU_ADD_AREA, and row 3 ends with 23, MENU_EXIT.
		/// </summary>
		public static readonly int[] MAIN_MENU = { 0, 1, 2, 3 };
		public static readonly int[][] SUB_MENU = {
			new int[] { 4, 5, 6 }, new int[] { 7, 8, 9, 10 }, new int[] { 11, 12, 13, 14, 21 }, new int[] { 15, 16, 18, 19, 20, 23 }
		};
		/// <summary>
		/// Each value is a position in MENU_STR and MENU_STATES, so renumbering one shifts the
		/// label and state it reads.
		/// </summary>
		public const int MENU_DEVELOP = 0;
		public const int MENU_MANAGE = 1;
		public const int MENU_ACTION = 2;
		public const int MENU_INFO = 3;
		public const int MENU_BUILD = 4;
		public const int MENU_EXPAND = 5;
		public const int MENU_ADD_AREA = 6;
		public const int MENU_RESEARCH = 7;
		public const int MENU_TRAIN_SET = 8;
		public const int MENU_ROUTE_SELECT = 9;
		public const int MENU_TARGET_CUSTOMER = 10;
		public const int MENU_ITEM_BOX = 11;
		public const int MENU_SHOP_SELECT = 12;
		public const int MENU_INSTALL_BONUS = 13;
		public const int MENU_LOBI_CHAT = 14;
		public const int MENU_CUSTOMER_LIST = 15;
		public const int MENU_CAR_PICTURE_BOOK = 16;
		public const int MENU_BALANCE_REPORT = 17;
		public const int MENU_SAVE = 18;
		public const int MENU_CONFIG = 19;
		public const int MENU_MANUAL = 20;
		public const int MENU_HIGHSCORE = 21;
		public const int MENU_TITLE = 22;
		public const int MENU_EXIT = 23;
		public const int MENU_MISSION = 24;
		public const int MENU_END = 25;
		/// <summary>
		/// DIALOG_ values run from 0 to 7, with DIALOG_END (8) as their count. They are compared
		/// with dialogType_, which is separate from dialogId_.
		/// </summary>
		public const int DIALOG_NORMAL = 0;
		public const int DIALOG_SIDE_CHARAS = 1;
		public const int DIALOG_GET_COIN = 2;
		public const int DIALOG_TRAIN_SET = 3;
		public const int DIALOG_RESEARCH = 4;
		public const int DIALOG_SPEED_UP = 5;
		public const int DIALOG_RANKING_BONUS = 6;
		public const int DIALOG_HIGH_SPEED_MODE = 7;
		public const int DIALOG_END = 8;
		/// <summary>
		/// DLGID_ values count down from 99 to 87 with no repeats. A new id must avoid these and
		/// the -1 default of dialogId_.
		/// </summary>
		private const int DLGID_PURCHASE_HIGHSPEED_MODE = 99;
		private const int DLGID_EXIT = 98;
		private const int DLGID_TRAIN_SET_CONFIRM = 97;
		private const int DLGID_BACK_NO_CHANGE_TRAIN_SET = 96;
		private const int DLGID_SPEED_UP = 95;
		private const int DLGID_OPEN_RESEARCHER_SLOT = 94;
		private const int DLGID_LAYOFF = 93;
		private const int DLGID_INVEST_UNLOCK = 92;
		private const int DLGID_CHARA_LEVEL_UNLOCK = 91;
		private const int DLGID_RENEW = 90;
		private const int DLGID_RENEW_PAY = 89;
		private const int DLGID_HIGHSPEED_MODE_RENTAL = 88;
		private const int DLGID_24H_AD = 87;

		/// <summary>
		/// Two button labels separated by a tab, with いいえ first and はい second. Because it is a
		/// public const, other assemblies copy the value in at compile time.
		/// </summary>
		public const string ButtonHaiIIe = "いいえ\tはい";
		private const int DialogBoxWidth = 214;
		private const int DialogBoxHeight = 75;
		private const int DialogButtonW = 94;
		private const int DialogButtonH = 24;

		/// <summary>
		/// Delegate fields such as this one are null until assigned, and invoking one while null
		/// throws NullReferenceException.
		/// </summary>
		private DialogRenderMethod DialogRender;

		public int dialogType_;
		public string title_;
		public bool touchAnywhere_;
		public int charaId_;
		private int fontSize_;
		private int saveState_;
		private bool eventIsFullScreen_;
		private int eventType_;
		private string eventTitle_;
		private string eventText_;
		private int jingle_;

		/// <summary>
		/// EVENT_ values run from 0 to 15, with EVENT_END (16) as their count.
		/// </summary>
		public const int EVENT_HAPPY = 0;
		public const int EVENT_UNHAPPY = 1;
		public const int EVENT_NEW_CUSTOMER = 2;
		public const int EVENT_PRESENT = 3;
		public const int EVENT_REMOVAL_REQUEST = 4;
		public const int EVENT_RESEARCH_COMPLETE = 5;
		public const int EVENT_OPENING = 6;
		public const int EVENT_BUILDING_LEVEL_UP = 7;
		public const int EVENT_RANKING_ACHIEVEMENT = 8;
		public const int EVENT_NEW_BUILDING = 9;
		public const int EVENT_NEW_TRAIN = 10;
		public const int EVENT_NEW_MAP = 11;
		public const int EVENT_GET = 12;
		public const int EVENT_RECRUIT = 13;
		public const int EVENT_USE_ITEM = 14;
		public const int EVENT_MOVE = 15;
		public const int EVENT_END = 16;

		private const int EventBgWidth = 230;
		private const int EventBgHeight = 130;
		private const int EventTextWipeLength = 40;

		/// <summary>
		/// All three event delegates start null, so each must be set before it is called.
		/// </summary>
		private EventInitMethod EventInitializer;
		private EventUpdateMethod EventUpdater;
		private EventRenderMethod EventRender;

		private ResourceManager resEvent_;

		private const int ResearchCompleteEventStepMain = 0;
		private const int ResearchCompleteEventStepGet = 1;
		private const int RESEVENT_SEB_CHARA_00 = 0;
		private const int RESEVENT_SEB_BG_HAPPY_00 = 1;
		private const int RESEVENT_SEB_BG_NORMAL_00 = 2;
		private const int RESEVENT_SEB_PAPER_STORM = 3;
		private const int RESEVENT_SEB_FRAME = 4;
		private const int RESEVENT_SEB_GET_L = 6;
		private const int RESEVENT_SEB_OPENING_EVENT_TAPE_CUT = 9;
		private const int RESEVENT_SEB_OPENING_EVENT_TEXT_BOX = 10;
		private const int RESEVENT_SEB_BG_OPENING_00 = 11;
		private const int BUILD_TAB_WIDTH = 44;
		private const int BUILD_TAB_HEIGHT = 19;
		private const int BUILD_BUTTON_WIDTH = 102;
		private const int BUILD_BUTTON_HEIGHT = 57;
		/// <summary>
		/// EXPAND_TYPE_END (2) equals the length of EXPAND_TYPE_NAMES and EXPAND_EXPLAINS, which
		/// are indexed by EXPAND_TYPE_PLATFORM and EXPAND_TYPE_FLOOR.
		/// </summary>
		public const int EXPAND_TYPE_PLATFORM = 0;
		public const int EXPAND_TYPE_FLOOR = 1;
		public const int EXPAND_TYPE_END = 2;

		/// <summary>
		/// There are two modes, the same count as ADD_FLOOR_TITLES and ADD_FLOOR_EXPLAINS.
		/// </summary>
		public const int ADD_FLOOR_MODE_NORMAL = 0;
		public const int ADD_FLOOR_MODE_USE_ITEM = 1;

		public int arg1_;
		public int arg2_;
		public int wait_;
		public object arg_;
		private Image offscreen_;
		public long touchInvalidTime_;
		private Vector ary1_;
		private Vector ary2_;
		private Vector ary3_;
		private Vector ary4_;
		private Vector[] aryList_;
		private ScrollList scrollList_;

		/// <summary>
		/// Both fields share the ScrollListElementRenderMethod signature and stay null until
		/// assigned.
		/// </summary>
		private ScrollListElementRenderMethod ScrollListElementRender;
		private ScrollListElementRenderMethod ScrollListBgRender;

		private int winType_;
		private int winW_;
		private int winH_;

		/// <summary>
		/// CONFIG_QUALITY to CONFIG_SE (0 to 10) index the eleven-entry CONFIG_ tables, and
		/// CONFIG_END (11) is that length. CONFIG_ORIENTATION (12) lies beyond CONFIG_END, so none
		/// of those tables has an entry for it.
		/// </summary>
		private const int CONFIG_QUALITY = 0;
		private const int CONFIG_RESOLUTION = 1;
		private const int CONFIG_DRAW_WALL = 2;
		private const int CONFIG_DRAW_FUKIDASHI_HUMAN = 3;
		private const int CONFIG_DRAW_FUKIDASHI_BUILD = 4;
		private const int CONFIG_INFO = 5;
		private const int CONFIG_HUMAN_DRAW_CUT_RATE = 6;
		private const int CONFIG_DRAW = 7;
		private const int CONFIG_AUTO_SAVE = 8;
		private const int CONFIG_BGM = 9;
		private const int CONFIG_SE = 10;
		private const int CONFIG_END = 11;
		private const int CONFIG_ORIENTATION = 12;
		private const int NewsLines = 7;
		private const int ItemShopBoxWidth = 106;
		private const int ItemShopBoxHeight = 34;
		private const int CoinShopBoxWidth = 110;
		private const int CoinShopBoxHeight = 65;
		private const int LevelLimitUpCoinCost = 23;
		private const int SelectButtonWidth = 80;
		private const int SelectButtonHeight = 80;

		private static readonly string[] EXPAND_TYPE_NAMES = {
			"站点追加",
			"候车厅追加"
		};

		private static readonly string[] EXPAND_EXPLAINS = {
			"添加了火车站点。\n乘车数提升。",
			"设施设置追加了候车厅。\n来客数提升。"
		};

		/// <summary>
		/// There are three rows of three colours, plus three colours in AddFloorStrColors. Each
		/// colour is computed by Lib.GetColorOfRGB once, when the class is initialized.
		/// </summary>
		private static readonly int[][] AddFloorListBoxColors = {
			new [] {
				Lib.GetColorOfRGB(90, 90, 90),
				Lib.GetColorOfRGB(37, 38, 57),
				Lib.GetColorOfRGB(55, 56, 67)
			},
			new [] {
				Lib.GetColorOfRGB(246, 247, 255),
				Lib.GetColorOfRGB(106, 109, 162),
				Lib.GetColorOfRGB(156, 158, 190)
			},
			new [] {
				Lib.GetColorOfRGB(255, 253, 246),
				Lib.GetColorOfRGB(250, 231, 162),
				Lib.GetColorOfRGB(249, 226, 143)
			}
		};

		private static readonly int[] AddFloorStrColors = {
			Lib.GetColorOfRGB(55, 56, 67),
			Lib.GetColorOfRGB(248, 249, 255),
			Lib.GetColorOfRGB(40, 40, 40)
		};

		private static readonly string[] ADD_FLOOR_TITLES = {
			"楼层追加",
			"楼层选择"
		};

		/// <summary>
		/// Both entries contain a &lt;0&gt; marker.
		/// </summary>
		private static readonly string[] ADD_FLOOR_EXPLAINS = {
			"<0>追加了。\n进一步吸引乘客。",
			"<0>的库存回复了。"
		};

		/// <summary>
		/// Eleven names, one per setting from CONFIG_QUALITY to CONFIG_SE.
		/// </summary>
		private static readonly string[] CONFIG_NAMES = {
			"画面",
			"解像度",
			"墙壁",
			"人",
			"设施",
			"情报",
			"人省略",
			"描画",
			"ｵｰﾄｾｰﾌﾞ",
			"BGM",
			"效果音"
		};

		/// <summary>
		/// Row i lists value labels for setting i. Rows 0 to 8 hold as many labels as
		/// CONFIG_VALUE_MAX[i]; for example, CONFIG_RESOLUTION has three labels and a max of 3. The
		/// CONFIG_BGM and CONFIG_SE rows are empty although their max is 6.
		/// </summary>
		private static readonly string[][] CONFIG_VALUE_NAMES = {
			new [] {
				"画面优先",
				"速度优先"
			},
			new [] {
				"高",
				"中",
				"低"
			},
			new [] {
				"ON",
				"OFF"
			},
			new [] {
				"音效ON",
				"音效OFF"
			},
			new [] {
				"音效ON",
				"音效OFF"
			},
			new [] {
				"ON",
				"OFF"
			},
			new [] {
				"无",
				"50%",
				"30%"
			},
			new [] {
				"高",
				"低"
			},
			new [] {
				"多め",
				"少なめ"
			},
			new string[0],
			new string[0]
		};

		/// <summary>
		/// One entry per setting, in CONFIG_NAMES order.
		/// </summary>
		private static readonly int[] CONFIG_VALUES = {
			393216,
			2293760,
			2031616,
			2097152,
			2162688,
			2228224,
			2359296,
			2424832,
			2490368,
			524288,
			589824
		};

		/// <summary>
		/// Only the array is created, so all eleven entries are false. readonly fixes the array
		/// reference but not its elements.
		/// </summary>
		private static readonly bool[] CONFIG_VALUE_REVERSE = new bool[11];

		/// <summary>
		/// For example, CONFIG_HUMAN_DRAW_CUT_RATE (6) reads 3 here and has three labels in
		/// CONFIG_VALUE_NAMES.
		/// </summary>
		private static readonly int[] CONFIG_VALUE_MAX = {2, 3, 2, 2, 2, 2, 3, 2, 2, 6, 6};

		private string newsTitle_;

		private int page_;

		private int pagesNum_;
		private Vector<ItemData> itemList_;

		/// <summary>
		/// The explicit 0 matches the default for a long field.
		/// </summary>
		private long siteTouchBeginTime_ = 0;

		private string password_;

		/// <summary>
		/// Six strings in MapSelectMenuNewGame to MapSelectMenuNewMap order (0 to 5), and entries
		/// 3, 4 and 5 carry a &lt;0&gt; marker. Entry 3 is built by calling LT and appending a line
		/// break, so LT runs when the class is first initialized.
		/// </summary>
		private static readonly string[] MapSelectMenuStrs = {
			"从最初开始",
			"继续\n发展车站",
			"创作新车站",
			LT("创作新车站") + "\n<0>",
			"站名变更\n<0>",
			"<0>\n开发"
		};

		/// <summary>
		/// Six rows of four ints, one row per MapSelectMenu constant. Only row 4,
		/// MapSelectMenuNameEdit, starts with -1.
		/// </summary>
		private static readonly int[][] MapSelectMenuCharas = {
			new [] { 28, 69, 78, 2 },
			new [] { 28, 69, 78, 2 },
			new [] { 34, 11, 78, 1 },
			new [] { 34, 11, 78, 1 },
			new [] { -1, 11, 78, 1 },
			new [] { 28, 69, 78, 2 }
		};

		public const int MapSelectMenuNewGame = 0;
		public const int MapSelectMenuContinue = 1;
		public const int MapSelectMenuRenew = 2;
		public const int MapSelectMenuRenewPay = 3;
		public const int MapSelectMenuNameEdit = 4;
		public const int MapSelectMenuNewMap = 5;

		private int[] selectMenuList_;

		private const int InvestButtonW = 96;
		private const int InvestButtonH = 30;

		/// <summary>
		/// ResearchMenu values run from 0 to 5, and ResearcherLevelUpStep values run from 0 to 7 in
		/// a single sequence.
		/// </summary>
		private const int ResearchMenuTrain = 0;
		private const int ResearchMenuBuild = 1;
		private const int ResearchMenuTown = 2;
		private const int ResearchMenuLevelUp = 3;
		private const int ResearchMenuChange = 4;
		private const int ResearchMenuLayoff = 5;
		private const int ResearcherLevelUpStepMain = 0;
		private const int ResearcherLevelUpStepSelectItem = 1;
		private const int ResearcherLevelUpStepDownEmptySlots = 2;
		private const int ResearcherLevelUpStepLaunchItem = 3;
		private const int ResearcherLevelUpStepThrowItem = 4;
		private const int ResearcherLevelUpStepAddExp = 5;
		private const int ResearcherLevelUpStepLevelUp = 6;
		private const int ResearcherLevelUpStepResetItemSlots = 7;

		private const int RESEARCHER_LEVEL_UP_TEXT_MAIN = 0;
		private const int RESEARCHER_LEVEL_UP_TEXT_THROWING = 1;
		private const int RESEARCHER_LEVEL_UP_TEXT_LEVEL_UP = 2;

		/// <summary>
		/// The first index is a RESEARCHER_LEVEL_UP_TEXT_ value (0 to 2). Only the MAIN group has
		/// three lists, matching RESEARCHER_LEVEL_UP_TEXT_MAIN_NORMAL, _LEVEL_MAX and
		/// _NO_MORE_ITEM; the other groups hold one list of one line. The normal list has four
		/// lines, and the last has a &lt;0&gt; marker.
		/// </summary>
		private static readonly string[][][] RESEARCHER_LEVEL_UP_TEXTS = {
			new [] {
				new [] {
					"您好。\n您可以使用道具事半功倍。",
					"您表现得非常好。\n希望您能继续积累经验。",
					"道具最大所持数为5个\n积极使用来帮助成长！",
					"等级提升到了最大<0>。\n还有成长的空间！"
				},
				new [] {
					"您已经达到最高等级了。\n真是非常厉害。"
				},
				new [] {
					"现在看起来没什么道具。\n可以去商店进行购买。"
				}
			},
			new [] {
				new [] {
					"记得经常使用道具"
				}
			},
			new [] {
				new [] {
					"做得好。\nLV提升。"
				}
			}
		};

		private const int RESEARCHER_LEVEL_UP_TEXT_MAIN_NORMAL = 0;
		private const int RESEARCHER_LEVEL_UP_TEXT_MAIN_LEVEL_MAX = 1;
		private const int RESEARCHER_LEVEL_UP_TEXT_MAIN_NO_MORE_ITEM = 2;

		private const int RECRUIT_MODE_ADDITIONAL = 0;
		private const int RECRUIT_MODE_CHANGE = 1;
		private const int ITEM_BUY_STEP_FADE_IN = 0;
		private const int ITEM_BUY_STEP_FADE_WAITING = 1;
		private const int ITEM_BUY_STEP_FADE_OUT = 2;
		private const int ITEM_EQUIP_STEP_FADE_IN = 0;
		private const int ITEM_EQUIP_STEP_FADE_WAITING = 1;
		private const int ITEM_EQUIP_STEP_FADE_OUT = 2;

		private const int CUSTOMER_LIST_MODE_READ_ONLY = 0;
		private const int CUSTOMER_LIST_MODE_TARGET_SELECT = 1;
		private const int CUSTOMER_LIST_MODE_LEVEL_UP_SELECT = 2;
		private const int CUSTOMER_INFO_MODE_VIEW = 0;
		private const int CUSTOMER_INFO_MODE_TARGET_SELECT = 1;
		private const int MAP_LOAD_STEP_SAVE = 0;
		private const int MAP_LOAD_STEP_FADE_OUT = 1;
		private const int MAP_LOAD_STEP_LOAD = 2;
		private const int MAP_LOAD_STEP_FADE_IN = 3;

		private const int HISTORY_SRC_MODEL = 0;
		private const int HISTORY_DST_MODEL = 1;
		private const int HISTORY_PRICE = 2;
		private const int HISTORY_CURRENCY = 3;

		private const int TRAIN_SET_APPLY_STEP_FADE_IN = 0;
		private const int TRAIN_SET_APPLY_STEP_WAITING = 1;
		private const int TRAIN_SET_APPLY_STEP_FADE_OUT = 2;
		private const int MESSAGE_BOX_STEP_FADE_IN = 0;
		private const int MESSAGE_BOX_STEP_WAITING = 1;
		private const int MESSAGE_BOX_STEP_FADE_OUT = 2;
		private const int ITEM_BOX_MODE_NORMAL = 0;
		private const int ITEM_BOX_MODE_EQUIP = 1;
		private const int ITEM_BOX_MODE_LEVEL_UP = 2;

		private static readonly string[] PERIOD_NAMES = {
			"日间",
			"月间",
			"年间"
		};

		/// <summary>
		/// Six labels, with 小计 last after the five record names.
		/// </summary>
		private static readonly string[] BALANCE_RECORD_NAMES = {
			"建筑",
			"车辆",
			"人材",
			"投资",
			"事件",
			"小计"
		};

		/// <summary>
		/// SHOP_SELECT_MENU_NAMES, SHOP_SELECT_GRADE_COLORS and SHOP_SELECT_CHARAS each have two
		/// entries, for SHOP_SELECT_TYPE_ITEM (0) and SHOP_SELECT_TYPE_COIN (1).
		/// SHOP_SELECT_TYPE_END (2) is their count.
		/// </summary>
		private static readonly string[] SHOP_SELECT_MENU_NAMES = {
			"道具屋",
			"硬币屋"
		};

		/// <summary>
		/// Each row holds two colours from MyFormBase.Color with four components, the last always
		/// 255.
		/// </summary>
		private static readonly int[][] SHOP_SELECT_GRADE_COLORS = {
			new [] {
				MyFormBase.Color(226, 247, 255, 255),
				MyFormBase.Color(157, 232, 255, 255)
			},
			new [] {
				MyFormBase.Color(251, 255, 226, 255),
				MyFormBase.Color(245, 255, 157, 255)
			}
		};

		private static readonly int[] SHOP_SELECT_CHARAS = {
			6,
			2
		};

		private const int SHOP_SELECT_TYPE_ITEM = 0;
		private const int SHOP_SELECT_TYPE_COIN = 1;
		private const int SHOP_SELECT_TYPE_END = 2;
		private const int SHOP_SELECT_MENU_SIZE = 100;
		private const string INVEST_CHECK_TIMING_TEXT = "毎月15:00に条件はﾁｪｯｸされます。";
		private const string BUILD_DEVELOP_START_MESSAGE = "新しい施設の開発を\n開始しました。";
		private const string TRAIN_DEVELOP_START_MESSAGE = "新しい車両の開発を\n開始しました。";
		private const string TOWN_DEVELOP_START_MESSAGE = "周辺の開発を\n開始しました。";
		private const int RANKING_BONUS_SLIDE_INTERVAL = 5;
		/// <summary>
		/// Four entries; index 1 is -1 and the others are non-negative.
		/// </summary>
		private static readonly int[] RANKING_BONUS_ICON_SEBS = {
			34,
			-1,
			55,
			50
		};

		private const int CHECK_BOX_SLIDE_FRAME_LENGTH = 5;
		private const int SEASON_EVENT_STEP_CHARAS_COME_ON = 0;
		private const int SEASON_EVENT_STEP_SPECIAL_CHARA_COME_ON = 1;
		private const int TARGET_CUSTOMER_STEP_NORMAL = 0;
		private const int TARGET_CUSTOMER_STEP_AUTO_CHANGE = 1;
		private const int AUTO_CHANGE_FRAME_LENGTH = 5;

		private CameraMovedMethod OnCameraMoved;
		private PaidCostMethod OnPaidCost;
		private int blurFrame_;
		/// <summary>
		/// threadState_ takes THSTATE_ values. THSTATE_NONE is 0, the field default, so a new form
		/// starts in that state, and threadType_ starts at 0, which equals THTYPE_GIFT.
		/// </summary>
		private int threadState_;
		private int threadType_;
		private long threadBeginTime_;
		private int threadFrame_;
		private string error_;
		private JThread th_;
		private string[] gift_;

		private const int THTYPE_GIFT = 0;
		private const int THSTATE_NONE = 0;
		private const int THSTATE_RUN = 1;
		private const int THSTATE_SUCCESS = 2;
		private const int THSTATE_FAILURE = 3;
		private const int WAIT = 0;
		/// <summary>
		/// Being static, one list is created at class initialization and shared by every SubForm
		/// instance.
		/// </summary>
		private static Vector<string> tmpItemParamStrs_ = new Vector<string>();

		/// <summary>
		/// This is an instance field, not a constant, so each form starts at 100 and can hold its
		/// own value.
		/// </summary>
		private long RemovalRequestCost = 100L;

		/// <summary>
		/// Passes FORMID_SUB to the base and leaves type_, select_, x_ and y_ at 0, so the form is
		/// TYPE_TALK.
		/// </summary>
		public SubForm()
			: base(FORMID_SUB)
		{
			untilActiveHide_ = true;
			wait_ = 0;
		}

		/// <summary>
		/// Setting select_ to 0 restates its default. untilActiveHide_ is true after all three
		/// constructors, and x_ and y_ stay 0 here.
		/// </summary>
		public SubForm(int type)
			: base(FORMID_SUB)
		{
			type_ = type;
			select_ = 0;
			untilActiveHide_ = true;
			wait_ = 0;
		}

		/// <summary>
		/// Like the one-argument constructor, but it also stores the given x and y in x_ and y_.
		/// </summary>
		public SubForm(int type, int x, int y)
			: base(FORMID_SUB)
		{
			type_ = type;
			x_ = x;
			y_ = y;
			select_ = 0;
			untilActiveHide_ = true;
			wait_ = 0;
		}

		public override string ToString()
		{
			// For example, a form of TYPE_BUILD returns "SubForm:12".
			return ("SubForm:" + type_);
		}
	}
}
