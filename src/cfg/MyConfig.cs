namespace cfg
{

/// <summary>
/// ゲームの設定。広告の切り替えはフレームワークの kairo.common.cfg.Config.ADMOB_ENABLE の一つだけ。
/// </summary>
public static class MyConfig {
	
	/// <summary> ゲームサーバーの CGI の置き場所 (KairoService.Init) </summary>
	public const string ROOT = "/program/";
	
	/// <summary> ゲーム画面のデバッグ表示 (製品版は切る) </summary>
	public static readonly bool DEBUG_GAME_FORM = false;
}

}
