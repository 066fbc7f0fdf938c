/*
 * One falling piece of the paper storm in the opening event (SubForm.InitEventOpening): position and speed in
 * 1/4096 pixels, and the sprite line and frame it shows.
 */
namespace form
{
	public class GameObject
	{
		public int x_;
		public int y_;
		public int speed_;
		public int sebLine_;
		public int sebFrame_;
	}
}
