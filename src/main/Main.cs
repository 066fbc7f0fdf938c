/*
 * Hosts the application's lifecycle callbacks. On creation it sets the viewport, shows the boot
 * form and loads text tables from stored record 1. Each update runs the form manager, counts down
 * the jingle hold and sets the engine's frame rate. Exceptions thrown during an update end in a
 * dialog and usually in removing all forms and terminating. SetJingle mutes the sound-effect
 * channel while a jingle is active, and OnUpdate restores the volume once the jingle has stopped
 * and its wait has run out.
 */
using System;
using java.lang;
using java.util;
using java.io;

using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;

using form;
using system;
using system.billing;
using game;
using native;
using analytics;

using Font = kairo.unity.ui.Font;
using FormBase = kairo.unity.form.FormBase;
using FormManagerBase = kairo.unity.form.FormManagerBase;
using IApplication = kairo.unity.ui.IApplication;

namespace main {
public class Main : IApplication {
	public static SoundBase jingle_ = null;
	/// <summary>
	/// Frames to keep the sound channel muted after the jingle stops, counted down in OnUpdate.
	/// </summary>
	public static int jingleWait_;
	
	public Main() {
		Init(this);
	}
	
	public static Main GetInstance() {
		return (Main)GetCurrentApp();
	}
	
	protected override void OnCreate() {
		base.OnCreate();
		AppPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
		
		SetViewport(240, 320);
		AppData apdat = AppData.GetInstance();
		Canvas canvas = Canvas.GetInstance();
		canvas.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
		
		FormManager formMgr = FormManager.GetInstance();
		canvas.SetDisplayCurrent(this);
		formMgr.ChangeCurrentForm(apdat.frmBoot_);
		
		JarInflater ji = null;
		try {
			// The archive is opened from record 1. Any failure while reading or parsing is
			// swallowed, and logged only when Config.PRINT is set. The finally block closes the
			// archive either way.
			ji = new JarInflater(RecordStore.ReadRecord(1, 0));
			string[] softText = StringUtil.LoadStringArray(ji, "YOUR_BASE64_PUBLIC_KEY");
			if (softText != null) {
				string[][] sls = new string[softText.Length][];
				for (int i = 0; i < sls.Length; ++i) {
					// Each soft-label line is split on tabs into its columns.
					sls[i] = StringUtil.Split(softText[i], "\t");
				}
				Language.SetSoftLabelTable(sls);
			}
			string[] text = StringUtil.LoadStringArray(ji, "text.txt");
			if (text != null) {
				string[][] strs = new string[text.Length][];
				for (int i = 0; i < strs.Length; ++i) {
					// Literal backslash-n sequences in text lines become real newlines before the
					// tab split, so a translation can span lines within one column.
					text[i] = StringUtil.Replace(text[i], "\\n", "\n");
					strs[i] = StringUtil.Split(text[i], "\t");
				}
				Language.SetTextTable(strs);
			}
		}
		catch (System.Exception e) {
			if (Config.PRINT) {
				Log.Info(e);
			}
		}
		finally {
			if (ji != null) {
				ji.Close();
			}
		}
	}
	
	/**
	 * メインループです
	 */
	protected override void OnUpdate() {
		AppData apdat = AppData.GetInstance();
		Canvas canvas = Canvas.GetInstance();
		FormManager formMgr = FormManager.GetInstance();
		
		try {
			
			// フォーム処理を実行
			formMgr.SetTargetFps(20);
			formMgr.Execute();
			
			if (jingle_ != null) {
				// Counts down only while the jingle is stopped or not yet started. With the
				// default wait of 20, the postfix decrement clears it on the 21st such frame.
				if (jingle_.GetState() == SoundBase.STOP || jingle_.GetState() == SoundBase.INIT) {
					if (jingleWait_-- <= 0) {
						SetJingle(null);
					}
				}
			}
			
			if (Config.FPS_UNLIMITED) {
				formMgr.SetTargetFps(120);
			}
			if (Config.DEBUG_FAST && canvas.CheckKeyState(Canvas.KEY_SELECT)) {
				formMgr.SetTargetFps(400);
			}
			if (Config.DEBUG_SLOW && canvas.CheckKeyState(Canvas.KEY_POUND)) {
				formMgr.SetTargetFps(2);
			}
			
			// FPSを調整
			UnityEngine.QualitySettings.vSyncCount = 0;
			UnityEngine.Application.targetFrameRate = formMgr.GetTargetFps();
		}
		catch (NotPermitException e) {
			Dialog dlg = new Dialog(Dialog.DIALOG_OK, "确认");
			dlg.SetText("起動できません。<br>権限：ストレージを許可して起動し直してください。\n※ゲームの保存に必要となります。");
			dlg.Show();
			formMgr.RemoveAllForms();
			if (formMgr.GetFormsNum() == 0) {
				Terminate();
			}
		}
		catch (System.Exception e) {
			if (Config.PRINT) {
				Log.Info(e);
			}
			bool needsSpForm = false;
			// With a loaded save, the exception and the names of all open forms are appended to a
			// stored error text. That text is cut to its last 10240 characters and saved, and
			// errors while saving are ignored.
			if (apdat.save_ != null) { // 通常発生
				string formList = string.Empty;
				for (int i = 0; i < formMgr.GetFormsNum(); ++i) {
					formList += formMgr.GetForm(i) + "\n";
				}
				apdat.sysSave_.strs[2] += "ver" + 113 + ", " + e.ToString() + ":" + formList;
				if (apdat.sysSave_.strs[2].Length > 10240) {
		       		apdat.sysSave_.strs[2] = apdat.sysSave_.strs[2].Substring(apdat.sysSave_.strs[2].Length - 10240);
		       	}
				try {
					apdat.SaveSystem();
				} catch (System.Exception e2) {
				}
				Dialog dlg = new Dialog(Dialog.DIALOG_OK, "错误");
				dlg.SetText("エラーが発生しました。\nアプリを消さずサポートに\nご連絡をお願い致します。" + 
					(Config.DEBUG ? ("\n" + e) : string.Empty));
				dlg.Show();
				// Holding the fourth soft key at this point switches to the special error form
				// instead of terminating.
				if ((canvas.GetKeypadState() & Canvas.KEY_MASK_SOFT4) != 0) {
					needsSpForm = true;
				}
			}
			else if (apdat.sysSave_ != null) { // ロード時
				Dialog dlg = new Dialog(Dialog.DIALOG_YESNO, "错误");
				dlg.SetText("位置错误。\n要发送问题吗？\n（※个人情报不会发出）");
				if (dlg.Show() == Dialog.BUTTON_YES) {
					try {
						apdat.AddErrorLog("国ｺｰﾄﾞ:" + JLocale.GetDefault().GetCountry() + "\n");
					} catch (System.Exception e2) {
					}
					apdat.AddErrorLog("e:" + e + "\n");
					apdat.AddErrorLog("http_utl:" + Http.GetErrorUrl() + "\n");
					apdat.AddErrorLog("http_err:" + Http.GetErrorText() + "\n");
					form.SpForm.Show(e);
					return;
				}
			}
			else { // データ読み込みに失敗
				if (apdat.sysSave_ == null) {
					Dialog dlg = new Dialog(Dialog.DIALOG_OK, "错误");
					dlg.SetText("エラーが発生しました。\nアプリを消さずサポートに\nご連絡をお願い致します。\n" + e);
					dlg.Show();
				}
				else {
					Dialog dlg = new Dialog(Dialog.DIALOG_OK, "错误");
					dlg.SetText("エラーが発生しました。\nアプリを消さずサポートに\nご連絡をお願い致します。" + (Config.DEBUG ? ("\n" + e) : string.Empty));
					dlg.Show();
				}
			}
			
			if (needsSpForm) {
				formMgr.RemoveAllForms();
				formMgr.Push(new form.SpForm(e));
			}
			else {
				formMgr.RemoveAllForms();
			}
			// Ends the app only when no form is left, for example when the special error form was
			// not pushed.
			if (formMgr.GetFormsNum() == 0) {
				Terminate();
			}
		}
	}
	
	/**
	 * 再描画イベント
	 */
	protected override void OnDraw() {
		try {
			FormManager formMgr = FormManager.GetInstance();
			formMgr.OnDraw();
		}
		catch (System.Exception e) {
			Log.Info(e);
		}
	}
	
	/**
	 * 再開時イベント
	 */
	protected override void OnResume() {
		// ゲーム中の場合はアプリの画面復帰時に購入処理を実行する
		if (GetFormManager().GetTopForm().GetId() == MyFormBase.FORMID_GAME) {
			MyBilling.GetInstance().UpdateApplyTask(true);
		}
		
		Canvas canvas = Canvas.GetInstance();
		canvas.GetStatusBarHeight();
		canvas.GetStatusBarPosition();
	}
	
	/**
	 * 中断時イベント
	 */
	protected override void OnSuspend() {
		// ページヒットの送信
		AnalyticsTracker.DispatchPageView();
	}
	
	protected override void OnDestroy() {
		AppPlugin.Finish();
	}
	
	/**
	 * サウンドを鳴らします
	 * @param  sound  ジングル
	 */
	public static void SetJingle(SoundBase sound, int wait = 20) {
		AppData apdat = AppData.GetInstance();
		SoundPlayer sp = SoundPlayer.GetInstance();
		jingle_ = sound;
		jingleWait_ = wait;
		if (jingle_ == null) {
			// Restores the effect channel to the saved level times 51, so level 5 gives 255; any
			// non-null jingle sets the channel to 0.
			sp.SetVolume(Config.CHANNEL_SOUND, apdat.sysSave_.ints[AppData.DATA_SE] * 51);
		}
		else {
			sp.SetVolume(Config.CHANNEL_SOUND, 0);
		}
	}
	
	public static SoundBase GetJingle() {
		return jingle_;
	}

	/**
	 * FormManagerを取得します
	 * @return FormManager
	 */
	public override FormManagerBase GetFormManager() {
		return FormManager.GetInstance();
	}
}

}
