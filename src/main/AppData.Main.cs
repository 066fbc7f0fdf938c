using System.Text;
using kfw.panel;
using java.util;
using ext.util;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using data;
using game;
using form;

namespace main
{

/// <summary>
/// アプリデータ: インスタンス、フォーム、リソース、データ表、定数、共通の小道具
/// </summary>
public partial class AppData : SaveRecorder {
	
	private static AppData instance_;
	
	public static AppData GetInstance()
	{
		if (instance_ == null)
		{
			instance_ = new AppData();
			instance_.Setup();
		}
		return instance_;
	}
	
	/// <summary> AppData.cs の中で使う自分自身 </summary>
	private AppData apdat_ { get { return this; } }
	
	private AppData()
	{
	}
	
	private void Setup()
	{
		frmBoot_ = new BootForm();
		frmTitle_ = new TitleForm();
		frmGame_ = new GameForm();
		game_ = new Game();
		maps_ = new Map[1];
		customerLevelUpPopupBuffer_ = new Vector<int[]>();
		delayEvents_ = new Vector<DelayEvent>();
	}
	
	//------------------------------------------------------------------
	// フォーム
	public BootForm frmBoot_;
	public TitleForm frmTitle_;
	public GameForm frmGame_;
	
	//------------------------------------------------------------------
	// ゲーム
	public Game game_;
	/// <summary> 読み込んだマップ ([0] が今のマップ = map_) </summary>
	public Map[] maps_;
	public Map map_;
	
	public Vector<int[]> customerLevelUpPopupBuffer_;
	public Vector<DelayEvent> delayEvents_;
	
	/// <summary> 次にタイトルから続けるときに AllInit する </summary>
	public bool reservedAllInit_;
	
	/// <summary> 今のゲームのスロット (= マップ id) </summary>
	public static int currentSaveSlot_;
	
	/// <summary> セーブの進み具合 (失敗したときの表示用) </summary>
	public int saveLine_;
	
	public int windowFrame_;
	public int depthLayerMax_;
	public Graphics graOffScreen_;
	public Image imgOffScreen_;
	/// <summary> デバッグ表示: 人の HP コスト </summary>
	public bool showHpCost_;
	
	/// <summary> 時間帯で背景色を変える (save_.ints[3] が 1 なら変えない) </summary>
	public bool timezoneColorEnable_ { get { return save_ == null || save_.ints[3] != 1; } }
	
	//------------------------------------------------------------------
	// リソース
	public ResourceManager resCom_;
	public ResourceManager resBody_;
	public ResourceManager resHead_;
	public ResourceManager resTrain_;
	public ResourceManager resFukidashi_;
	public ResourceManager resGame_;
	public ResourceManager resGadget_;
	public ResourceManager resChip_;
	public ResourceManager resSound_;
	public ResourceManager[] resSeasonChips_;
	
	/// <summary> 描画の種類 (レコード番号) からリソース </summary>
	public ResourceManager GetResourceManager(int res)
	{
		switch (res)
		{
			case 3:	return resCom_;
			case 4:	return resChip_;
			case 5:	return resBody_;
			case 6:	return resHead_;
			case ST_TRAIN:	return resTrain_;
			case 8:	return resFukidashi_;
			case 9:	return resGame_;
			case 14:	return resGadget_;
		}
		return null;
	}
	
	//------------------------------------------------------------------
	// データ表 (BootForm が読む)
	public ChipModel[] chipModels_;
	public MapData[] mapList_;
	public EventMessage[] eventMsgs_;
	public Talk[] talks_;
	public News[] news_;
	public Manual[] manuals_;
	public ItemData[] itemData_;
	public Character[] characters_;
	public CharaEventData[] charaEventData_;
	public MailData[] mailData_;
	public CarModel[] carModels_;
	public EventData[] eventData_;
	public RouteData[] routeData_;
	public ResearchData[] researchData_;
	public AffinityData[] affinityData_;
	public MapGroup[] mapGroup_;
	public TraderData[] traders_;
	public SkillData[] skillData_;
	public RankingData[] rankingData_;
	public PopEventData[] popEventData_;
	public MissionData[] missionData_;
	public SeasonBonusData[] seasonBonusData_;
	public SeasonEventData[] seasonEventData_;
	public MapTextData[] mapTextData_;
	public TutorialData[] tutorialData_;
	/// <summary> チップモデルごとの AffinityData の id </summary>
	public int[][] affinityTable_;
	
	public int hideChip_;
	public int wildChip_;
	public int expandableChip_;
	public int floorChip_;
	public int atriumChip_;
	public int destructChip_;
	
	/// <summary> 全データ表 (BootForm の順) </summary>
	private BaseData[][] AllTables()
	{
		return new BaseData[][] {
			chipModels_, mapList_, eventMsgs_, talks_, news_, manuals_, itemData_, characters_,
			charaEventData_, mailData_, carModels_, eventData_, routeData_, researchData_, affinityData_,
			mapGroup_, traders_, skillData_, rankingData_, popEventData_, missionData_, seasonBonusData_,
			seasonEventData_, mapTextData_, tutorialData_
		};
	}
	
	/// <summary> 全データ表の全部の行 (空いた id の null は飛ばす) に action </summary>
	private void ForEachRow(System.Action<BaseData> action)
	{
		foreach (var table in AllTables())
		{
			foreach (var row in table)
			{
				if (row != null)	{ action(row); }
			}
		}
	}
	
	//------------------------------------------------------------------
	// 定数
	
	/// <summary> save_.ints: 月 (0-11) </summary>
	public const int DATA_MONTH = 10;
	/// <summary> sysSave_.ints: 効果音の音量 (0-5, MyFormBase.SAVE_INTS_SE と同じ) </summary>
	public const int DATA_SE = form.MyFormBase.SAVE_INTS_SE;
	/// <summary> save_.ints: 作った編成の数 </summary>
	public const int DATA_TRAINSET_NUM = 40;
	/// <summary> save_.ints: 列車の最多乗客数 </summary>
	public const int DATA_TRAIN_PAX_MAX = 41;
	/// <summary> save_.strs: 駅の名前 </summary>
	public const int SAVES_NAME = 0;
	/// <summary> GetPriority: 画面優先 </summary>
	public const int LOADLIMIT_NORMAL = 0;
	/// <summary> InsertZSortObject の種類: 列車 (resTrain_) </summary>
	public const int ST_TRAIN = 7;
	/// <summary> 広告を見る期間 (24 時間のプレイ) </summary>
	public const long AD_TIME_MILLIS = 24L * 60 * 60 * 1000;
	
	/// <summary> ソフトキーの表示 (0 は表示なし) </summary>
	public static readonly string[] softLabels_ = {
		"", "是", "结束", "返回", "否", "下一个", "上一个", "保存", "菜单", "选择", "取消", "网站",
		"建造", "撤去", "移动", "信息", "变更", "决定", "解除", "切换", "还原", "下一步", "完成", "店铺代码"
	};
	
	/// <summary> [0] セーブのレコード名, [1] レコードストア 1 のレコード名 (読み込み時間の表示, [1][2] は音) </summary>
	public static readonly string[][] RSFILENAMESS = {
		new string[] { "system", "slot" },
		new string[] { "data.jar", "", "sound.dat", "com", "chip_spring", "body", "head", "train", "fukidashi", "game",
			"chip_summer", "chip_autumn", "chip_winter", "", "gadget" }
	};
	
	/// <summary> BGM の音 (4 は 1 回だけ) </summary>
	public static readonly int[] BGM = { 0, 1, 2, 3, 4, 5 };
	/// <summary> ジングル 6-9, 効果音 10-25 </summary>
	public static readonly int[] SE = { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25 };
	/// <summary> 季節 (春夏秋冬) のチップのレコード </summary>
	public static readonly int[] SEASON_CHIPS = { 4, 10, 11, 12 };
	
	public static readonly string[] ATTRIBUTE_PIC_KEYS = { "", "attr_1", "attr_2", "attr_3", "attr_4", "attr_5", "attr_6" };
	public static readonly string[] AttributeStrs = { "无", "便利", "美食", "时尚", "娱乐", "商务", "观光" };
	public static readonly string[] SEASON_STRS = { "春", "夏", "秋", "冬" };
	public static readonly string[] ResearchStrs = { "车辆开发", "设施投资", "周边开发" };
	/// <summary> 通貨 (0 ポイント, 1 お金, 2 コイン) のアイコン (resCom_) </summary>
	public static readonly int[] CURRENCY_ICONS = { 50, 34, 55 };
	/// <summary> SubForm のウィンドウの大きさ {幅, 高さ} </summary>
	public static readonly int[][] WINDOW_SIZES = {
		new int[] { 230, 280 }, new int[] { 230, 200 }, new int[] { 230, 132 }, new int[] { 240, 320 }
	};
	
	public static readonly int ColorWhite = Graphics.GetColorOfRGB(255, 255, 255);
	public static readonly int ColorBlack = Graphics.GetColorOfRGB(0, 0, 0);
	public static readonly int ColorRed = Graphics.GetColorOfRGB(230, 0, 18);
	public static readonly int ColorBlue = Graphics.GetColorOfRGB(0, 84, 200);
	public static readonly int ColorYellow = Graphics.GetColorOfRGB(255, 228, 0);
	public static readonly int ColorGray = Graphics.GetColorOfRGB(128, 128, 128);
	public static readonly int ColorLightGray = Graphics.GetColorOfRGB(200, 200, 200);
	public static readonly int ColorDarkGray = Graphics.GetColorOfRGB(64, 64, 64);
	public static readonly int ColorBrown = Graphics.GetColorOfRGB(120, 76, 40);
	public static readonly int DEF_COLOR_WHITE = ColorWhite;
	public static readonly int DEF_COLOR_BLACK = ColorBlack;
	
	//------------------------------------------------------------------
	// 小道具
	
	/// <summary> 0 から n - 1 の乱数 </summary>
	public static int Random(int n)
	{
		return Lib.Random(n);
	}
	
	/// <summary> 描画の優先 (設定「画面」, sysSave_.ints[35]): 0 画面優先 (LOADLIMIT_NORMAL), 1 速度優先 </summary>
	public int GetPriority()
	{
		return sysSave_.ints[form.MyFormBase.SAVE_INTS_QUALITY];
	}
	
	/// <summary> 駅名を入れる </summary>
	public void ShowStationNameInputPanel(int mapId)
	{
		new InputPanel(LT("输入站名"), GetStationName(mapId), 8, 0, LT("站名")).Show(Canvas.GetInstance(), delegate(string name) {
			if (!string.IsNullOrEmpty(name))
			{
				SetStationName(mapId, name);
				SaveSystem();
			}
		});
	}
	
	/// <summary> 編成の名前を入れる </summary>
	public void ShowTrainSetNameInputPanel(TrainSet trainSet)
	{
		if (trainSet == null)	{ return; }
		new InputPanel(LT("输入车辆名"), trainSet.name_, 10, 0, LT("车辆名")).Show(Canvas.GetInstance(), delegate(string name) {
			if (!string.IsNullOrEmpty(name))	{ trainSet.name_ = name; }
		});
	}
	
	public static int Clamp(int value, int min, int max)
	{
		if (value < min)	{ return min; }
		if (value > max)	{ return max; }
		return value;
	}
	
	public static int ClampMin(int value, int min)
	{
		return (value < min) ? min : value;
	}
	
	public static int ClampMax(int value, int max)
	{
		return (value > max) ? max : value;
	}
	
	/// <summary>
	/// 文言: 文字表で訳し、&lt;0&gt;, &lt;1&gt;… を引数で置き換える (タブで区切った 1 つの文字列も引数の並び)。
	/// 書式が空なら引数だけ。
	/// </summary>
	public static string LT(string fmt, params object[] args)
	{
		if (string.IsNullOrEmpty(fmt))
		{
			return string.Join(string.Empty, SplitArgs(args));
		}
		return Format(Language.GetText(fmt), SplitArgs(args));
	}
	
	/// <summary> 文中の &lt;n&gt; を arg (タブ区切り) の n 番目で置き換える </summary>
	public string Replace(string text, string arg)
	{
		return Format(text, SplitArgs(new object[] { arg }));
	}
	
	private static string[] SplitArgs(object[] args)
	{
		var list = new System.Collections.Generic.List<string>();
		if (args != null)
		{
			foreach (var arg in args)
			{
				if (arg == null)	{ continue; }
				list.AddRange(arg.ToString().Split('\t'));
			}
		}
		return list.ToArray();
	}
	
	private static string Format(string text, string[] args)
	{
		if (text == null)	{ return string.Empty; }
		var sb = new StringBuilder(text);
		for (var i = 0; i < args.Length; ++i)
		{
			sb.Replace("<" + i + ">", args[i]);
		}
		return sb.ToString();
	}
	
	/// <summary> 階の表記: 地下は pre + 階, 地上は 階 + post (地上階が 1) </summary>
	public string MakeFloorStr(Map map, int floor, string pre, string post)
	{
		var n = floor - map.GetGroundFloorIndex();
		if (n < 0)
		{
			return pre + (-n);
		}
		return (n + 1) + post;
	}
	
	//------------------------------------------------------------------
	// 音
	
	private int bgmNo_ = -1;
	
	/// <summary> BGM を鳴らす (鳴っていれば何もしない。ジングルの間は待つ) </summary>
	public void PlayBgm(int no)
	{
		if (resSound_ == null || Main.GetJingle() != null)	{ return; }
		var sound = resSound_.sound[no];
		if (bgmNo_ == no && (IsPlaying(sound) || no == 4))	{ return; }
		if (bgmNo_ != -1 && bgmNo_ != no)
		{
			resSound_.sound[bgmNo_].Stop();
		}
		bgmNo_ = no;
		sound.Play();
	}
	
	/// <summary> ジングルを鳴らす: BGM を止め、鳴っている間は効果音を消す </summary>
	public void PlayJingle(int no)
	{
		if (resSound_ == null)	{ return; }
		if (bgmNo_ != -1)
		{
			resSound_.sound[bgmNo_].Stop();
			bgmNo_ = -1;
		}
		var sound = resSound_.sound[no];
		sound.Play();
		Main.SetJingle(sound);
	}
	
	/// <summary> 効果音 (SE の番号) </summary>
	public void PlaySe(int no)
	{
		if (resSound_ == null || Main.GetJingle() != null)	{ return; }
		resSound_.sound[SE[no]].Play();
	}
	
	private static bool IsPlaying(SoundBase sound)
	{
		var state = sound.GetState();
		return state != SoundBase.STOP && state != SoundBase.INIT;
	}
}

}
