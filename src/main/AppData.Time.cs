using System;
using java.lang;

namespace main
{

/// <summary>
/// 時計: save_.ints[13] はその日の秒 (0-86399)。1 日が過ぎると 1 か月 (save_.ints[10]) 進み、
/// 12 か月で 1 年 (save_.ints[11])。季節は save_.ints[9] (0 春 1 夏 2 秋 3 冬)。
/// </summary>
public partial class AppData {
	
	/// <summary> save_.ints: 年 (0 から) </summary>
	public const int DATA_YEAR = 11;
	
	/// <summary> 1 フレームで進む秒 </summary>
	public const int ADD_TIME = 30;
	
	/// <summary> サーバーの時刻 - この機械の時刻 </summary>
	private static long serverTimeOffset_;
	
	public int GetAddTime()
	{
		return ADD_TIME;
	}
	
	public int GetHour()
	{
		return save_.ints[13] / 3600;
	}
	
	public int GetMinute()
	{
		return save_.ints[13] / 60 % 60;
	}
	
	public int GetMonth()
	{
		return save_.ints[DATA_MONTH];
	}
	
	public int GetYear()
	{
		return save_.ints[DATA_YEAR];
	}
	
	public void AddYear(int year)
	{
		save_.ints[DATA_YEAR] += year;
		if (map_ != null)
		{
			GetSysGame(map_.GetMapData().id_).ints[2] = save_.ints[DATA_YEAR];
		}
	}
	
	public int GetSeason()
	{
		return save_.ints[9];
	}
	
	/// <summary> 月 (1-12) の季節: 3-5 月 春, 6-8 月 夏, 9-11 月 秋, 12-2 月 冬 </summary>
	public int GetSeason(int month)
	{
		return (month / 3 + 3) % 4;
	}
	
	public bool IsSeason(int season)
	{
		return save_.ints[9] == season;
	}
	
	/// <summary>
	/// 時間帯: 0 明け方 (5-7 時), 1 朝 (7-10 時), 2 昼 (10-16 時), 3 夕方 (16-19 時), 4 宵 (19-21 時), 5 夜
	/// </summary>
	public int GetTimeZone()
	{
		var hour = GetHour();
		if (hour < 5)	{ return 5; }
		if (hour < 7)	{ return 0; }
		if (hour < 10)	{ return 1; }
		if (hour < 16)	{ return 2; }
		if (hour < 19)	{ return 3; }
		if (hour < 21)	{ return 4; }
		return 5;
	}
	
	/// <summary> 明かりが灯る時間帯 </summary>
	public bool IsNight()
	{
		var zone = GetTimeZone();
		return zone == 0 || zone == 4 || zone == 5;
	}
	
	/// <summary> サーバーに合わせた今の時刻 (ミリ秒) </summary>
	public static long GetTimeMillis()
	{
		return JSystem.CurrentTimeMillis() + serverTimeOffset_;
	}
	
	private static DateTime GetRealDate(long millis)
	{
		return DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime;
	}
	
	public int GetRealMonth()
	{
		return GetRealDate(GetTimeMillis()).Month;
	}
	
	public int GetRealDay()
	{
		return GetRealDay(GetTimeMillis());
	}
	
	public int GetRealDay(long millis)
	{
		return GetRealDate(millis).Day;
	}
	
	/// <summary> 0 日曜 - 6 土曜 </summary>
	public int GetRealDayOfWeek()
	{
		return (int)GetRealDate(GetTimeMillis()).DayOfWeek;
	}
	
	/// <summary> 遊んだ時間 (ミリ秒): sysSave_.lngs[8] までの分 + GameForm を始めた sysSave_.lngs[7] からの分 </summary>
	public long GetPlayTime()
	{
		var time = sysSave_.lngs[8];
		if (sysSave_.lngs[7] > 0)
		{
			time += GetTimeMillis() - sysSave_.lngs[7];
		}
		return time;
	}
	
	/// <summary> 遊んだ時間を sysSave_.lngs[8] にまとめる </summary>
	private void StorePlayTime()
	{
		var now = GetTimeMillis();
		sysSave_.lngs[8] = GetPlayTime();
		if (sysSave_.lngs[7] > 0)
		{
			sysSave_.lngs[7] = now;
		}
	}
	
	/// <summary> 広告を見ると決めてから遊んだ時間 </summary>
	public long GetAdElapsedTimeMillis()
	{
		return GetPlayTime() - sysSave_.lngs[6];
	}
	
	/// <summary> 24 時間の広告の期間中 </summary>
	public bool IsAdEnabled()
	{
		return sysSave_.lngs[6] > 0 && sysSave_.ints[20] == 0 && sysSave_.ints[34] == 0
			&& GetAdElapsedTimeMillis() < AD_TIME_MILLIS;
	}
}

}
