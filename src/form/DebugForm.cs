/*
 * The debug screen that GameForm opens with key 1 in DEBUG_CMD builds only (the release
 * config has DEBUG_CMD false). Nothing more than its caller needs.
 */
namespace form
{
	public class DebugForm : MyFormBase
	{
		public DebugForm() : base(3)
		{
		}
	}
}
