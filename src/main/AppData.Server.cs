using System;
using System.Text;
using java.lang;
using kairo.unity.io;
using kairo.unity.util;

namespace main
{

/// <summary>
/// ゲームサーバーとのやり取り: 時刻合わせ、登録 (起動 30 回ごとの確認)、通信のエラー、資源の取り直し。
/// </summary>
public partial class AppData {
	
	/// <summary> サーバーの時刻 (1970 年からのミリ秒) に合わせる。取れなければこの機械の時刻のまま </summary>
	public void FetchServerTime(string host)
	{
		try
		{
			var server = long.Parse(Encoding.UTF8.GetString(Http.Get("http://" + host + "/time")).Trim());
			serverTimeOffset_ = server - JSystem.CurrentTimeMillis();
		}
		catch (System.Exception e)
		{
			Log.Info(e);
		}
	}
	
	/// <summary> 登録の CGI。返事 (1 行目はサーバーの版) を返す。断られたら例外 </summary>
	public byte[] CgiRegist(string userId, string flag)
	{
		var body = Encoding.UTF8.GetBytes(userId + "\n" + flag + "\n" + sysSave_.ints[0]);
		return Http.Post(system.KairoService.GetInstance().GetUrl("regist.cgi"), body);
	}
	
	public string GetHttpErrorText()
	{
		return Http.GetErrorText();
	}
	
	/// <summary> 読み込みに失敗した: 記録した資源の版を消し、次の起動で取り直す </summary>
	public void ResourceReDownload()
	{
		sysSave_.ints[0] = 0;
		SaveSystem();
	}
	
	/// <summary> 画像をまとめる下ごしらえ: 前の画面の画像を捨てる (ゲーム画面がまた作る) </summary>
	public void InitImageAtlas()
	{
		if (graOffScreen_ != null)
		{
			graOffScreen_.Dispose(false);
			graOffScreen_ = null;
		}
		if (imgOffScreen_ != null)
		{
			imgOffScreen_.Dispose();
			imgOffScreen_ = null;
		}
	}
}

}
