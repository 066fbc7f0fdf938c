/*
 * Helper methods that read shared map state, game data and the saved int arrays (save_, sysSave_).
 * They compute per-car-model affinities from a platform's route and floor, look up images, menus,
 * item lists and map texts, and decide whether a neighbouring map chip counts as a wall. They also
 * apply the resolution and human draw-cut settings, and do coin price arithmetic.
 */
using java.util;
using ext.util;
using kairo.unity.ui;
using kairo.unity.math;
using kairo.unity.util;
using data;
using game;
using form;

namespace main
{

/// <summary>
/// アプリデータ
/// セーブ可能
/// </summary>
public partial class AppData : SaveRecorder {
	
	/// <summary>
	/// 地上車種ごとの成約係数取得。(地下鉄は除く想定)
	/// </summary>
	public int[]			GetGroundUnderAffinities(int[] carModelIds, int platformNo, bool checkRoute, bool checkFloor)
	{
		var values = new int[carModels_.Length]; Lib.InitArray(values, 0);
		var platform = map_.GetPlatform(platformNo);
		// With no platform, or with route -1, the all-zero array is returned as it is.
		if (platform == null || platform.Route == -1)
		{
			return values;
		}
		var route = apdat_.routeData_[platform.Route];
		var isMetroRoute = route.Check(RouteData.FLAG_METRO);
		// A floor index below the ground floor index counts as underground.
		var isUnderFloor = platform.floor_ < map_.GetGroundFloorIndex();
		for (var i = 0; i < carModelIds.Length; ++i)
		{
			values[i] = GetGroundUnderAffinity(carModelIds[i], isMetroRoute, isUnderFloor, checkRoute, checkFloor);
		}
		return values;
	}
	
	/// <summary>
	/// SEBが参照する画像オブジェクトを取得(ベタ書きの参照先情報を排除するため、必要です)
	/// </summary>
	public Image GetImage(Seb seb, int frame)
	{
		//切り出し情報
		var sprite = seb.GetSprite(frame, 0);
		// Entry 1 of the sprite data picks the manager image; -1 means there is no image, so the
		// result is null.
		var part = sprite[1];
		if (part == -1)	{ return null; }
		return seb.GetManager().img[part];
	}
	
	public int GetTownLevel()
	{
		return save_.ints[22];
	}
	
	public int GetMainMenu(int subMenu)
	{
		// Returns the index of the first SUB_MENU group that lists subMenu. MENU_MISSION falls
		// back to MENU_ACTION only when no group lists it; anything else unlisted gives -1.
		for (var i = 0; i < SubForm.SUB_MENU.Length; ++i)
		{
			foreach (int menu in SubForm.SUB_MENU[i])
			{
				if (menu == subMenu)	{ return i; }
			}
		}
		if (subMenu == SubForm.MENU_MISSION)
		{
			return SubForm.MENU_ACTION;
		}
		return -1;
	}
	
	public Vector MakeItemList(bool equipmentOnly)
	{
		var inStockItems = new Vector<ItemData>();
		var outOfStockItems = new Vector<ItemData>();
		foreach (var itemData in itemData_)
		{
			// Items with state_ 0 or a nonzero category_ are skipped; with equipmentOnly, items
			// with a nonzero type_ are skipped as well.
			if (itemData.state_ == 0)	{ continue; }
			if (itemData.category_ != 0)	{ continue; }
			if (
				equipmentOnly &&
				(itemData.type_ != 0)
			)
			{
				continue;
			}
			if (itemData.GetStock() > 0)
			{
				inStockItems.Add(itemData);
			}
			else
			{
				outOfStockItems.Add(itemData);
			}
		}
		// In-stock items come first, then out-of-stock ones, each group in itemData_ order.
		var list = new Vector();
		foreach (var itemData in inStockItems)
		{
			list.Add(itemData);
		}
		foreach (var itemData in outOfStockItems)
		{
			list.Add(itemData);
		}
		return list;
	}
	
	public Vector<MapTextData> MakeMapTextVector(int[] mapTexts, int termYear)
	{
		var mapTextsList = new Vector<MapTextData>();
		for (var i = 0; i < mapTexts.Length; ++i)
		{
			var mapTextNo = mapTexts[i];
			var mapTextData = mapTextData_[mapTextNo];
			// The first entry with termYears_ at least termYear is added, then every later entry
			// with termYears_ at most termYear, and the scan stops.
			if (mapTextData.termYears_ >= termYear)
			{
				mapTextsList.Add(mapTextData);
				for (var j = i + 1; j < mapTexts.Length; ++j)
				{
					var mapTextNo2 = mapTexts[j];
					var mapTextData2 = mapTextData_[mapTextNo2];
					if (mapTextData2.termYears_ <= termYear)
					{
						mapTextsList.Add(mapTextData2);
					}
				}
				break;
			}
		}
		// When nothing matched, the last entry is used, so mapTexts must not be empty.
		if (mapTextsList.IsEmpty())
		{
			var last = mapTexts.Length - 1;
			var mapTextNo = mapTexts[last];
			mapTextsList.Add(mapTextData_[mapTextNo]);
		}
		return mapTextsList;
	}
	
	public bool CheckWall(MapChip chip, MapChip neighborChip, int dir)
	{
		// A missing neighbour counts as a wall.
		if (neighborChip == null)	{ return true; }
		
		//チップ上物の背後の壁と成約した場合、その家を消す
		var neighborLayer0Type = neighborChip.GetModelType(false);
		if (neighborLayer0Type == 7)	{ return false; }
		
		//家がチップに跨っている場合で、重複する位置に居る場合、壁と見なさない
		if (neighborLayer0Type == 2)	{ return false; }
		var neighborLayer1Type = neighborChip.GetModelType(true);
		if (neighborLayer1Type == 6)
		{
			var neighborFrame = neighborChip.GetFrame();
			// The neighbour's frame divided by 2 gives its direction; for example, frame 5 gives
			// direction 2.
			var neighborDir = (neighborFrame / 2);
			if (neighborDir == dir)	{ return false; }
		}
		
		//マンションの家が壁に成約できない不具合対応
	    //マンションの前に家建てた場合、家が消えてしまうバグフィックス
		if (chip.GetModelType(false) == 2)
		{
			if ((chip.GetFrame(false) == 1) && (neighborLayer0Type == 1))	{ return false; }
			if ((chip.GetFrame(false) == 2) && (neighborLayer0Type == 1))	{ return false; }
			if (neighborChip.xi_ != chip.xi_ && neighborLayer1Type != 6)
			{
				return false;
			}
		}
		
		//建設中は壁扱いしない。
		if (neighborChip.GetModel(false).Check(32))	{ return false; }
		
		// None of the exceptions above applied, so the neighbour is a wall.
		return true;
	}
	
	/// <summary>
	/// 解像度を設定値に合わせる (ゲーム起動時、オプションの設定変更時、GameScreenへ遷移する時に呼ぶ)
	/// </summary>
	public void ChangeResolution()
	{
		int resolution = save_.ints[MyFormBase.DATA_RESOLUTION];
		var app = IApplication.GetCurrentApp();
		// Settings 0, 1 and 2 give 100, 75 and 50; any other value leaves the scale untouched.
		if (resolution == 0)
		{
			app.SetResolutionScaleRatio(100.0f);
		}
		else if (resolution == 1)
		{
			app.SetResolutionScaleRatio(75.0f);
		}
		else if (resolution == 2)
		{
			app.SetResolutionScaleRatio(50.0f);
		}
	}
	
	public void ChangeHumanDrawCut()
	{
		var lv = sysSave_.ints[MyFormBase.SAVE_INTS_HUMAN_DRAW_CUT];
		int drawPercent;
		if (lv == 0)
		{
			drawPercent = 100;
		}
		else if (lv == 1)
		{
			drawPercent = 50;
		}
		else
		{
			drawPercent = 30;
		}
		foreach (var human in map_.allHumans_)
		{
			// A true Lib.Hits result clears the draw-cut bit and a false one sets it; any level
			// above 1 uses 30.
			if (Lib.Hits(drawPercent))
			{
				human.BitOff(Human.BIT_DRAW_CUT);
			}
			else
			{
				human.BitOn(Human.BIT_DRAW_CUT);
			}
		}
	}
	
	public static int GetBuildCoinPrice(long moneyPrice)
	{
		// Integer division by 10 with a minimum of 1: 25 gives 2, and 5 gives 1.
		return ClampMin((int)(moneyPrice / 10), 1);
	}
	
	public int GetCoinPrice()
	{
		return 50 + (GetYear() * 10);
	}
	
	public int GetCoinPrice(int num)
	{
		// Year 2 gives 70 per coin, so 3 coins cost 210; with rate 100 halved to 50 during season
		// 3, the result is 105.
		var price = GetCoinPrice() * num;
		var rate = game_.costRates_[3];
		if (IsSeason(3))
		{
			rate = rate * 50 / 100;
		}
		rate = ClampMin(rate, 1);
		
		return (price * rate / 100);
	}
	
	public int GetMoneyProxyCoin(int money)
	{
		// Money 95 gives 9 coins; anything below 20 gives 1.
		return ClampMin(money / 10, 1);
	}
	
	public int GetPointProxyCoin(int point)
	{
		// Points convert to coins one to one.
		return point;
	}
}

}
