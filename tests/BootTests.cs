using Xunit;

namespace tests {
	public class BootTests {
		[Fact]
		public void RegisteredBootReachesTitle() {
			Harness.BootToTitle();
			Assert.Same(Harness.Apdat.frmTitle_, Harness.Top);
			Harness.Frames(60);
			Assert.True(Harness.Shows("开始"));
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
