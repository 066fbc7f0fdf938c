/*
 * Reads and writes two kinds of record: one system record and one game record per map slot. The
 * system record holds settings, per-map summaries and the state shared across slots. SaveGame
 * writes the slot record as a fixed sequence of sections, then refreshes the shared bytes in
 * bins[1] and the slot summary, then saves the system record, and LoadGame must read the sections
 * in the same order. NewGame resets every manager, reapplies shared state, builds save_ and the
 * map, and saves at once. Rankings mix each saved map's high score with rival scores scaled by the
 * current map's rate.
 */
using System;
using java.io;
using kairo.unity.util;
using system.billing;
using data;
using game;

namespace main
{

/// <summary>
/// セーブ。
/// システムセーブ sysSave_ (レコード 0): ints/lngs/strs/bins と、マップ (スロット) ごとの pros[id]。
/// bins[0] は KairoService、bins[1] は全スロットで共有するゲームの部分 (全部の行の SerializeShare)。
/// ゲームセーブ (レコード 1 + スロット): マップ id, save_, マップ, データ表, Game, 列車, メール, 管理者たち。
/// </summary>
public partial class AppData {
	
	public const int SYS_INTS = 64;
	public const int SAVE_INTS = 100;
	public const int SLOT_NUM = 10;
	
	/// <summary> 始めのお金 (万) </summary>
	public const int START_MONEY = 1000;
	/// <summary> 始めの時刻 (8 時) </summary>
	public const int START_TIME = 8 * 3600;
	
	//------------------------------------------------------------------
	// システムセーブ
	
	public bool LoadSystem()
	{
		try
		{
			// A missing record returns false, and so does any exception while reading, leaving the
			// caller to build a new system save.
			var body = ReadSaveRecord(RECORD_SYSTEM);
			if (body == null)	{ return false; }
			sysSave_ = ReadProperty(new ByteArrayInputStream(body));
			return true;
		}
		catch (Exception)
		{
			return false;	// 無い、または読めないシステムセーブ: 新しく作る
		}
	}
	
	public void SaveSystem()
	{
		var stream = new ByteArrayOutputStream();
		WriteProperty(stream, sysSave_);
		WriteSaveRecord(RECORD_SYSTEM, stream.ToByteArray());
	}
	
	/// <summary> 新しいシステムセーブ。起動回数 ints[5] は 0 のまま (初回の起動で登録する) </summary>
	public void InitSystemSaveData()
	{
		// Each slot summary is allocated before InitSysGame because that method reads the name
		// from the existing entry.
		sysSave_ = NewProperty(SYS_INTS, 16, 8, 4, SLOT_NUM);
		sysSave_.ints[form.MyFormBase.SAVE_INTS_BGM] = 3;
		sysSave_.ints[DATA_SE] = 3;
		sysSave_.ints[18] = 1;	// レビュー未
		sysSave_.ints[19] = 1;	// レビューのコイン未
		sysSave_.ints[28] = 1;	// ハイスコア既読
		for (var i = 0; i < SLOT_NUM; ++i)
		{
			sysSave_.pros[i] = NewProperty(16, 4, 2, 0, 0);
			InitSysGame(i);
		}
	}
	
	/// <summary> マップごとの記録を空に (名前は残す) </summary>
	private void InitSysGame(int mapId)
	{
		// The station name is read before the entry is replaced and then written back, so a reset
		// keeps the chosen name.
		var name = sysSave_.pros[mapId].strs[0];
		sysSave_.pros[mapId] = NewProperty(16, 4, 2, 0, 0);
		var p = sysSave_.pros[mapId];
		p.strs[0] = name;
		p.ints[1] = -1;	// セーブなし
		p.ints[5] = int.MaxValue;	// 順位なし
		// 100 is the rate used by GetMapLastProfits and the ranking, so a fresh map starts
		// unscaled.
		p.ints[7] = 100;
	}
	
	/// <summary>
	/// マップ (スロット) ごとの記録: ints[1] セーブ数 (-1 なし), [2] 年, [3] 最高点, [5] 順位, [6] 年間利益,
	/// [7] 利益の揺れ (%), [8] 昨年の点数, [9] [10] 設備の空き/最大, [11] 人口。strs[0] 駅名
	/// </summary>
	public Property GetSysGame(int mapId)
	{
		return sysSave_.pros[mapId];
	}
	
	public void AddErrorLog(string text)
	{
		sysSave_.strs[2] += text;
		// Keeps only the newest 10240 characters by cutting from the front, then saves
		// immediately.
		if (sysSave_.strs[2].Length > 10240)
		{
			sysSave_.strs[2] = sysSave_.strs[2].Substring(sysSave_.strs[2].Length - 10240);
		}
		SaveSystem();
	}
	
	//------------------------------------------------------------------
	// 駅名、点数、順位
	
	public string GetStationName(int mapId)
	{
		return GetSysGame(mapId).strs[0];
	}
	
	public void SetStationName(int mapId, string name)
	{
		GetSysGame(mapId).strs[0] = name;
		// Also updates save_ when the named map is the one loaded, so the game record stays in
		// step.
		if (save_ != null && map_ != null && map_.GetMapData().id_ == mapId)
		{
			save_.strs[SAVES_NAME] = name;
		}
	}
	
	public int GetMapHighscore(int mapId)
	{
		return GetSysGame(mapId).ints[3];
	}
	
	public void UpdateMapHighscore(int mapId, int score)
	{
		GetSysGame(mapId).ints[3] = score;
	}
	
	public int GetCurrentMapHighscore()
	{
		return GetMapHighscore(map_.GetMapData().id_);
	}
	
	public int GetHighScore()
	{
		return sysSave_.ints[27];
	}
	
	public void SetHighScore(int score)
	{
		sysSave_.ints[27] = score;
	}
	
	public int GetMapRank(int mapId)
	{
		return GetSysGame(mapId).ints[5];
	}
	
	public int GetCurrentMapRank()
	{
		return GetMapRank(map_.GetMapData().id_);
	}
	
	/// <summary> 順位表 {0 自分のマップ / 1 ライバル, マップ id / RankingData の id, 点数, 順位} </summary>
	public int[][] ranking_;
	
	/// <summary> ライバルの点数の率 (今のマップの揺れ) </summary>
	private int GetRankingRate()
	{
		return GetSysGame(map_.GetMapData().id_).ints[7];
	}
	
	/// <summary> 自分のマップ (最高点) とライバルを点数で並べ、上位 rankingData_ の数だけ ranking_ に </summary>
	public void UpdateRanking()
	{
		var rate = GetRankingRate();
		var rows = new System.Collections.Generic.List<int[]>();
		foreach (var md in mapList_)
		{
			// Every map's rank is reset first, so maps without a save, or with a high score of 0,
			// stay unranked at int.MaxValue.
			GetSysGame(md.id_).ints[5] = int.MaxValue;
			if (SaveDataExists(md.id_) && GetMapHighscore(md.id_) > 0)
			{
				rows.Add(new int[] { 0, md.id_, GetMapHighscore(md.id_), 0 });
			}
		}
		foreach (var rd in rankingData_)
		{
			// Rival scores are scaled by the current map's rate, so ranks shift with the map that
			// is loaded.
			rows.Add(new int[] { 1, rd.id_, rd.GetRankPoint(rate), 0 });
		}
		// OrderByDescending is stable, so on equal scores the player's maps, added first, rank
		// above rivals.
		var sorted = new System.Collections.Generic.List<int[]>(System.Linq.Enumerable.OrderByDescending(rows, r => r[2]));
		for (var i = 0; i < sorted.Count; ++i)
		{
			// Ranks are 1-based over all rows, but only the first rankingData_.Length rows are
			// kept, and IsRankIn uses the same count. Example: rivals at 300, 200 and 100 and one
			// map at 250 give the map rank 2.
			sorted[i][3] = i + 1;
			if (sorted[i][0] == 0)
			{
				GetSysGame(sorted[i][1]).ints[5] = i + 1;
			}
		}
		ranking_ = sorted.GetRange(0, Math.Min(sorted.Count, rankingData_.Length)).ToArray();
	}
	
	public bool IsRankIn(int rank)
	{
		return rank <= rankingData_.Length;
	}
	
	/// <summary> 点数で抜いた一番上のライバル (その賞品がボーナス)。抜いていなければ null </summary>
	public RankingData GetRankingData(int score)
	{
		var rate = GetRankingRate();
		RankingData best = null;
		foreach (var rd in rankingData_)
		{
			// Picks the highest rival score that does not exceed score. Example: rivals at 100,
			// 200 and 300 with score 250 return the 200 rival, and a score below all of them
			// returns null.
			if (score >= rd.GetRankPoint(rate) && (best == null || rd.GetRankPoint(rate) > best.GetRankPoint(rate)))
			{
				best = rd;
			}
		}
		return best;
	}
	
	/// <summary> マップの昨年の利益 (万) × 揺れ </summary>
	public int GetMapLastProfits(int mapId)
	{
		var p = GetSysGame(mapId);
		// Widened to long before multiplying. Example: profit 1200 at rate 90 gives 1080.
		return (int)((long)p.ints[6] * p.ints[7] / 100);
	}
	
	/// <summary> 他のマップの利益のうち rate % の 1 か月分 </summary>
	public int TotalOtherMapLastProfits(int rate)
	{
		var current = map_.GetMapData().id_;
		long total = 0;
		foreach (var md in mapList_)
		{
			if (md.id_ == current || !SaveDataExists(md.id_))	{ continue; }
			// Example: 1080 at rate 50 gives 540, then 45 for one month; integer division
			// truncates at each step.
			total += (long)GetMapLastProfits(md.id_) * rate / 100 / 12;
		}
		return (int)total;
	}
	
	/// <summary> シナリオ再開の課金アイテム </summary>
	public int GetMapRestartBillingItemId(int mapId)
	{
		return mapList_[mapId].restartCostBilling_;
	}
	
	public string GetMapRestartBillingPrice(int mapId)
	{
		var price = MyBilling.GetInstance().GetItem(GetMapRestartBillingItemId(mapId)).GetPrice();
		return string.IsNullOrEmpty(price) ? "---" : price;
	}
	
	//------------------------------------------------------------------
	// ゲームセーブ
	
	public bool SaveDataExists(int slot)
	{
		// -1 in the save count marks an empty slot, and SaveGame raises it to at least 1.
		return GetSysGame(slot).ints[1] != -1;
	}
	
	/// <summary> データ表と管理者を新しいゲームの状態に </summary>
	public void InitGameData()
	{
		ForEachRow(row => row.NewGame());
		game_ = new Game();
		customerLevelUpPopupBuffer_.RemoveAllElements();
		delayEvents_.RemoveAllElements();
		ClearEvents();
		ClearPopups();
		MailManager.Init();
		TrainManager.GetInstance().Init();
		TrainSetManager.GetInstance().Init();
		BalanceRecordManager.GetInstance().Init();
		ResearchManager.GetInstance().Init();
		TutorialManager.GetInstance().Init();
		MissionManager.GetInstance().Init();
		PopupSystem.GetInstance().Init();
		SeasonEventManager.GetInstance().Init();
		EffectManager.GetInstance().Init();
		FukidashiSystem.GetInstance().Init();
		ParticleSystem.GetInstance().Init();
	}
	
	/// <summary> ゲームを全部捨てる (マップ、ゲーム画面も) </summary>
	public void AllInit()
	{
		InitGameData();
		map_ = null;
		maps_[0] = null;
		frmGame_ = new form.GameForm();
		ClearZSortObjects();
		reservedAllInit_ = false;
	}
	
	/// <summary>
	/// マップ mapId で新しくゲームを始めてセーブする。firstGame なら全部のセーブと共有の記録を消してから。
	/// 共有の記録 (他のマップで見つけたもの) は引き継ぐ。
	/// </summary>
	public bool NewGame(int mapId, bool firstGame)
	{
		try
		{
			if (firstGame)
			{
				for (var i = 0; i < SLOT_NUM; ++i)
				{
					InitSysGame(i);
					ClearSaveRecord(1 + i);
				}
				// Emptying bins[1] makes the Length check below skip loading shared state.
				sysSave_.bins[1] = new byte[0];
			}
			currentSaveSlot_ = mapId;
			sysSave_.ints[form.MyFormBase.SAVE_INTS_SLOT] = mapId;
			InitGameData();
			// Shared state is read into the freshly reset rows, then each row flagged share_
			// applies it.
			if (sysSave_.bins[1].Length > 0)
			{
				ReadShare(new ByteArrayInputStream(sysSave_.bins[1]));
				ForEachRow(row => { if (row.share_)	{ row.Share(); } });
			}
			var md = mapList_[mapId];
			save_ = NewProperty(SAVE_INTS, 4, 4, 0, 0);
			save_.lngs[0] = START_MONEY;
			save_.ints[13] = START_TIME;
			save_.ints[DATA_MONTH] = 0;
			save_.ints[9] = GetSeason(1);
			save_.ints[18] = md.population_;
			save_.ints[22] = 1;
			if (GetStationName(mapId).Length == 0)	{ SetStationName(mapId, md.stationName_); }
			save_.strs[SAVES_NAME] = GetStationName(mapId);
			InitTargetCustomers();
			OpenMenusOfLevel(1, false);
			map_ = new Map(mapId);
			maps_[0] = map_;
			// The saved view position starts at the centre of the map's view rectangle.
			save_.ints[1] = map_.viewX_ + map_.viewW_ / 2;
			save_.ints[2] = map_.viewY_ + map_.viewH_ / 2;
			GetSysGame(mapId).ints[11] = save_.ints[18];
			// OnGameLoaded runs before the first save, so that record already has the season, fare
			// ranges and slot applied.
			OnGameLoaded();
			SaveGame();
			RunEvent(0, string.Empty, -1, true);
			return true;
		}
		catch (Exception e)
		{
			Log.Info(e);
			// On failure save_ is cleared so that no half-built game is treated as loaded.
			save_ = null;
			return false;
		}
	}
	
	public void SaveGame()
	{
		// saveLine_ marks how far the save got, and OnSaveGame writes it to the error log if a
		// step throws.
		saveLine_ = 0;
		StorePlayTime();
		var slot = currentSaveSlot_;
		var stream = new ByteArrayOutputStream();
		// The section order must match LoadGame exactly: map id, save_, map, rows, game, trains,
		// mail, balance, research, tutorial.
		StreamUtil.WriteInt(stream, map_.GetMapData().id_);
		WriteProperty(stream, save_);
		saveLine_ = 1;
		map_.Serialize(stream);
		saveLine_ = 2;
		ForEachRow(row => row.Serialize(stream));
		saveLine_ = 3;
		game_.Serialize(stream);
		TrainManager.GetInstance().Serialize(stream);
		MailManager.Serialize(stream);
		saveLine_ = 4;
		BalanceRecordManager.GetInstance().Serialize(stream);
		ResearchManager.GetInstance().Serialize(stream);
		TutorialManager.GetInstance().Serialize(stream);
		saveLine_ = 5;
		WriteSaveRecord(1 + slot, stream.ToByteArray());
		saveLine_ = 6;
		var share = new ByteArrayOutputStream();
		WriteShare(share);
		sysSave_.bins[1] = share.ToByteArray();
		var sys = GetSysGame(slot);
		// ClampMin turns the empty marker -1 into 0 before counting, so the first save records 1.
		sys.ints[1] = ClampMin(sys.ints[1], 0) + 1;
		sys.ints[2] = GetYear();
		sys.ints[11] = save_.ints[18];
		sysSave_.ints[form.MyFormBase.SAVE_INTS_SLOT] = slot;
		saveLine_ = 7;
		SaveSystem();
		saveLine_ = 8;
	}
	
	public void LoadGame(int slot)
	{
		var body = ReadSaveRecord(1 + slot);
		// Unlike LoadSystem, a missing record throws, so callers must catch.
		if (body == null)	{ throw new System.IO.IOException("no save data: " + slot); }
		var stream = new ByteArrayInputStream(body);
		var mapId = StreamUtil.ReadInt(stream);
		save_ = ReadProperty(stream);
		map_ = new Map(mapId);
		maps_[0] = map_;
		map_.Deserialize(stream);
		ForEachRow(row => row.Deserialize(stream));
		// game_ is not created here; it must already exist, as InitGameData leaves it.
		game_.Deserialize(stream);
		TrainManager.GetInstance().Deserialize(stream);
		MailManager.Deserialize(stream);
		BalanceRecordManager.GetInstance().Deserialize(stream);
		ResearchManager.GetInstance().Deserialize(stream);
		TutorialManager.GetInstance().Deserialize(stream);
		// Shared state is read after the per-slot rows, so it overwrites their shared parts.
		if (sysSave_.bins[1].Length > 0)
		{
			ReadShare(new ByteArrayInputStream(sysSave_.bins[1]));
		}
		currentSaveSlot_ = slot;
	}
	
	/// <summary> 共有の部分: データ表の全部の行の共有の状態 (見つけたもの、レベル), ミッション, 共有メール </summary>
	private void WriteShare(OutputStream stream)
	{
		// ReadShare must read these three parts in the same order.
		ForEachRow(row => row.SerializeShare(stream));
		game_.SerializeShare(stream);
		MailManager.SerializeShare(stream);
	}
	
	private void ReadShare(InputStream stream)
	{
		ForEachRow(row => row.DeserializeShare(stream));
		game_.DeserializeShare(stream);
		MailManager.DeserializeShare(stream);
	}
	
	/// <summary> 始めた、または読み込んだゲームの準備 </summary>
	public void OnGameLoaded()
	{
		sysSave_.ints[form.MyFormBase.SAVE_INTS_SLOT] = currentSaveSlot_;
		ChangeSeasonChip(GetSeason());
		ChangeResolution();
		ChangeHumanDrawCut();
		UpdateFareRange();
		// Fare ranges are recomputed on load and the popups that produces are discarded, so
		// loading shows no fare-up notice.
		fareUpPopups_.RemoveAllElements();
		ClearZSortObjects();
	}
	
	/// <summary> 途中のセーブ (オートセーブ、タイトルへ)。失敗はエラーログに </summary>
	public void OnSaveGame(bool popup)
	{
		try
		{
			SaveGame();
			if (popup)
			{
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, LT("游戏保存完成"), false, string.Empty);
			}
		}
		catch (Exception e)
		{
			Log.Info(e);
			// The exception is logged and swallowed, and saveLine_ shows the step that failed.
			AddErrorLog("save[" + saveLine_ + "]:" + e + "\n");
		}
	}
}

}
