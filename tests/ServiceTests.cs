using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace tests {
	public class ServiceTests {
		/// <summary>Runs the Player (the README's start) on a save folder with the given commands; returns what it printed.</summary>
		private static string RunPlayer(string saveDir, string commands) {
			ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + typeof(player.Program).Assembly.Location + "\"") {
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			psi.Environment["PROGRAM_SAVE_DIR"] = saveDir;
			using (Process p = Process.Start(psi)) {
				p.ErrorDataReceived += (s, e) => { };
				p.BeginErrorReadLine();
				p.StandardInput.Write(commands);
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(120000));
				return output;
			}
		}

		[Fact]
		public void FreshInstallStopsAtTheRegistrationError() {
			string dir = Path.Combine(Path.GetTempPath(), "program-fresh-" + Guid.NewGuid().ToString("N"));
			string output = RunPlayer(dir, "wait 100\nyes\nwait 5\nscreen\nquit\n");
			Assert.Contains("[dialog] 错误: 注册认证失败。", output);
			Assert.DoesNotContain("=== screen", output);	// the game ended there
			// Nothing passes the check: the next boot registers again and stops at the same error.
			Assert.Contains("注册认证失败", RunPlayer(dir, "wait 100\nno\nquit\n"));
		}

		[Fact]
		public void CoinPurchaseThroughBillingLeavesTheCoins() {
			Harness.NewGame(0);
			int coins = Harness.Apdat.sysSave_.ints[16];
			Harness.Forms.Push(new form.SubForm(form.SubForm.TYPE_COIN_SHOP));
			for (int i = 0; i < 50 && Harness.Top.ToString() != "SubForm:17"; i++) {
				Harness.Ok();
			}
			int purchases = system.billing.MyBilling.Calls.Count(c => c.StartsWith("Purchase item_"));
			// The first entry is the coin pack sold for real money: OK buys it through billing.
			for (int i = 0; i < 10 && system.billing.MyBilling.Calls.Count(c => c.StartsWith("Purchase item_")) == purchases; i++) {
				Harness.Ok();
				Harness.Frame();
			}
			Assert.Equal(purchases + 1, system.billing.MyBilling.Calls.Count(c => c.StartsWith("Purchase item_")));
			Assert.Equal("SubForm:17", Harness.Top.ToString());
			Assert.Equal(coins, Harness.Apdat.sysSave_.ints[16]);
		}
	}
}
