/*
 * 矩形 (マップのセル単位など): x, y, width, height.
 */
namespace ext.util
{
	public class Rect
	{
		public int x;

		public int y;

		public int width;

		public int height;

		public Rect(int x, int y, int width, int height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary> Whether the cell (xi, yi) lies inside. </summary>
		public bool Contains(int xi, int yi)
		{
			return xi >= x && xi < x + width && yi >= y && yi < y + height;
		}

		/// <summary>
		/// The same rectangle with its origin moved to its last cell (x 4 and width 3 give x 6),
		/// as the callers that anchor areas at the down-right corner use.
		/// </summary>
		public Rect ToDownRightAnchor()
		{
			return new Rect(x + width - 1, y + height - 1, width, height);
		}
	}
}
