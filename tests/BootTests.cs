/*
 * Smoke tests: a registered boot reaches a title showing 开始, and new game 0 opens the play screen
 * with 1000 money shown as 1,000万.
 */
using Xunit;

namespace tests {
	public class BootTests {
		[Fact]
		public void RegisteredBootReachesTitle() {
			Harness.BootToTitle();
			Assert.Contains("开始", Harness.TitleTexts);
		}

		[Fact]
		public void NewGameOpensThePlayScreen() {
			Harness.NewGame(0);
			Assert.Same(Harness.Apdat.frmGame_, Harness.Top);
			Assert.Equal(1000, Harness.Apdat.GetMoney());
			Harness.Frame();
			Assert.True(Harness.Shows("1,000万"));
		}
	}
}
