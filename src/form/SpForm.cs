/*
 * The error report: after a crash, when the player agreed to send the problem, all forms close
 * and this one shows the report (the crash log kept in sysSave_.strs[2] and the exception). OK
 * sends it to the support CGI and shows the outcome; OK again closes every form.
 */
using System.Text;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using main;

namespace form
{
	public class SpForm : MyFormBase
	{
		private const int STATE_CONFIRM = 0;
		private const int STATE_SENT = 1;
		private const int STATE_FAILED = 2;

		private System.Exception e_;
		private int state_;
		private string error_;

		public SpForm(System.Exception e) : base(3)
		{
			e_ = e;
		}

		/** 全てのフォームを閉じて問題報告を出す */
		public static bool Show(System.Exception e)
		{
			FormManager fm = FormManager.GetInstance();
			fm.RemoveAllForms();
			return fm.Push(new SpForm(e));
		}

		public override string ToString()
		{
			return "SpForm:" + state_;
		}

		public override bool Init()
		{
			base.Init();
			state_ = STATE_CONFIRM;
			SetSoftLabel(string.Empty, string.Empty, null, null);
			return true;
		}

		private string MakeReport()
		{
			AppData apdat = apdat_;
			string log = apdat.sysSave_ == null ? string.Empty : apdat.sysSave_.strs[2];
			return log + "\n" + e_;
		}

		public override bool Update()
		{
			base.Update();
			if (!canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
			{
				return true;
			}
			if (state_ != STATE_CONFIRM)
			{
				return formMan_.RemoveAllForms();
			}
			try
			{
				Http.Post(system.KairoService.GetInstance().GetUrl("report.cgi"), Encoding.UTF8.GetBytes(MakeReport()));
				state_ = STATE_SENT;
			}
			catch (System.Exception ex)
			{
				error_ = Http.GetErrorText();
				if (error_ == null || error_.Length == 0)
				{
					error_ = ex.Message;
				}
				state_ = STATE_FAILED;
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, w, h);
			g.SetColor(255, 255, 255);
			g.DrawString(LT("问题报告"), 8, 8);
			string[] lines;
			if (state_ == STATE_CONFIRM)
			{
				lines = MakeReport().Split('\n');
			}
			else if (state_ == STATE_SENT)
			{
				lines = new string[] { LT("发送完成。"), LT("非常感谢。") };
			}
			else
			{
				lines = new string[] { LT("发送失败。"), error_ };
			}
			int y = 28;
			for (int i = 0; i < lines.Length && y < h - 40; i++)
			{
				g.DrawString(lines[i], 8, y);
				y += 14;
			}
			g.DrawString(state_ == STATE_CONFIRM ? LT("按下决定键发送") : LT("按下决定键结束"), w / 2, h - 24, Graphics.HCENTER);
			GameView.AddTouch(2);
		}
	}
}
