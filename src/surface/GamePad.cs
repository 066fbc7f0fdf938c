/*
 * The on-screen pad. The game shows none, so it stays hidden; GameForm reads hide_ to leave out
 * debug drawing under it.
 */
namespace surface
{
	public class GamePad
	{
		private static GamePad instance_ = null;

		public bool hide_ = true;

		public static GamePad GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GamePad();
			}
			return instance_;
		}
	}
}
