/*
 * 遅延イベント: a script to be run after wait_ frames. AppData puts one in AppData.delayEvents_;
 * GameForm counts wait_ down each frame and then runs script_ with argi_ and line_ through
 * AppData.ExecuteScript.
 */
namespace game
{
	public class DelayEvent
	{
		public int wait_;

		/// <summary> The script: {Script.Type, args...}. </summary>
		public int[] script_;

		public int argi_;

		public int line_;

		public DelayEvent(int wait, int[] script, int argi, int line)
		{
			wait_ = wait;
			script_ = script;
			argi_ = argi;
			line_ = line;
		}
	}
}
