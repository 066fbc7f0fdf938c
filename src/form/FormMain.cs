/*
 * Drawing modes that GameForm.MakeZMapChips tests besides its own states (GameForm.STATE_*). GameForm never
 * enters them, so the values lie outside its states.
 */
namespace form
{
	public static class FormMain
	{
		public const int PT_DECO = 10;
		public const int PT_BLUEPRINT = 11;
		public const int PT_CONSTRUCT = 12;
	}
}
