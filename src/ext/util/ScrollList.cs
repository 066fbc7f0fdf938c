/*
 * スクロールリスト: a grid of elements (width columns, height rows shown) that scrolls by a
 * pixel offset. The form draws the elements itself at (column, row) positions plus GetScroll();
 * the list keeps the offset within the content, draws the scroll bar, clips, and adds the touch
 * regions: the area (TOUCH_ID_AREA, dragged to scroll, see OnTouchEvent) and one per element
 * (touch id 11, value keys | index). Orientation 0 scrolls vertically, 1 horizontally.
 */
using java.util;
using kairo.unity.ui;
using kairo.unity.surface;
using main;

namespace ext.util
{
	public class ScrollList
	{
		/// <summary> Touch id of the list area; the form hands its events to OnTouchEvent. </summary>
		public const int TOUCH_ID_AREA = 12;

		/// <summary> Touch id of an element; the value is keys | index. </summary>
		public const int TOUCH_ID_ELEMENT = 11;

		/// <summary> Bits Update returns to turn the page: left (back) / right (on). </summary>
		public const int RESULT_PAGE_LEFT = 0x10000;

		public const int RESULT_PAGE_RIGHT = 0x40000;

		private const int KEY_UP = 0x20000;

		private const int KEY_DOWN = 0x80000;

		private const int KEY_LEFT = 0x10000;

		private const int KEY_RIGHT = 0x40000;

		private const int FLICK_LENGTH = 30;

		private static readonly int COLOR_BAR = Lib.GetColorOfRGB(120, 120, 120);

		private static readonly int COLOR_BAR_BACK = Lib.GetColorOfRGB(210, 210, 210);

		public int elementsNum;

		public int elementWidth;

		public int elementHeight;

		public int scrollBarOffset;

		public int Orientation { get; private set; }

		private int width_;

		private int height_;

		private int elementsMaxNum_;

		private int rowSpace_;

		private int columnSpace_;

		/// <summary> High bits of the element touch values. </summary>
		private int keys_;

		private bool touchScroll_;

		private bool drawsScrollBar_;

		private int listAreaWidthMax_;

		private int listAreaHeightMax_;

		private int listAreaOffsetX_;

		private int listAreaOffsetY_;

		private int touchOptionFlag_;

		/// <summary> 0 or less: how far the content is moved. </summary>
		private int scroll_;

		private int dragX_;

		private int dragY_;

		private int result_;

		public ScrollList(int width, int height, int elementsNum, int elementsMaxNum, int elementHeight, int rowSpace, int keys, int columnSpace, bool touchScroll = true)
		{
			width_ = width;
			height_ = height;
			this.elementsNum = elementsNum;
			elementsMaxNum_ = elementsMaxNum;
			this.elementHeight = elementHeight;
			elementWidth = elementHeight;
			rowSpace_ = rowSpace;
			keys_ = keys;
			columnSpace_ = columnSpace;
			touchScroll_ = touchScroll;
			drawsScrollBar_ = true;
			touchOptionFlag_ = 0;
			Orientation = 0;
		}

		//////////////////// 設定 ////////////////////

		public ScrollList SetElementSize(int w, int h)
		{
			elementWidth = w;
			elementHeight = h;
			return this;
		}

		public ScrollList SetScrollBarOffset(int offset)
		{
			scrollBarOffset = offset;
			return this;
		}

		public ScrollList SetListAreaWidthMax(int w)
		{
			listAreaWidthMax_ = w;
			return this;
		}

		public ScrollList SetListAreaHeightMax(int h)
		{
			listAreaHeightMax_ = h;
			ClampScroll();
			return this;
		}

		public ScrollList SetListAreaOffsetX(int x)
		{
			listAreaOffsetX_ = x;
			return this;
		}

		public ScrollList SetListAreaOffsetY(int y)
		{
			listAreaOffsetY_ = y;
			return this;
		}

		public ScrollList SetOrientation(int orientation)
		{
			Orientation = orientation;
			return this;
		}

		public ScrollList SetTouchOptionFlag(int flag)
		{
			touchOptionFlag_ = flag;
			return this;
		}

		public void SetDrawsScrollBar(bool draws)
		{
			drawsScrollBar_ = draws;
		}

		/// <summary> Rows shown. </summary>
		public void SetHeight(int height)
		{
			height_ = height;
			ClampScroll();
		}

		public void SetElementsNum(int n)
		{
			elementsNum = n;
			ClampScroll();
		}

		public void SetElementsMaxNum(int n)
		{
			elementsMaxNum_ = n;
		}

		public void ResetScroll()
		{
			scroll_ = 0;
		}

		//////////////////// 取得 ////////////////////

		/// <summary> Columns. </summary>
		public int GetWidth()
		{
			return width_;
		}

		/// <summary> Rows shown. </summary>
		public int GetHeight()
		{
			return height_;
		}

		public int GetColumnSpace()
		{
			return columnSpace_;
		}

		/// <summary> Row pitch: element height plus the space under it. </summary>
		public int GetElementHeight()
		{
			return elementHeight + rowSpace_;
		}

		/// <summary> {top, left}: how far the list area reaches beyond the elements. </summary>
		public int[] GetMargin()
		{
			return new int[] { -listAreaOffsetY_, -listAreaOffsetX_ };
		}

		/// <summary> Height of the shown rows, at most the list area's maximum. </summary>
		public int GetAreaHeight()
		{
			int h = height_ * GetElementHeight() - rowSpace_;
			if (Orientation == 0 && listAreaHeightMax_ > 0 && h > listAreaHeightMax_) {
				h = listAreaHeightMax_;
			}
			return h;
		}

		private int GetAreaWidth()
		{
			int w = width_ * (elementWidth + columnSpace_) - columnSpace_;
			if (listAreaWidthMax_ > 0 && w > listAreaWidthMax_) {
				w = listAreaWidthMax_;
			}
			return w;
		}

		public int GetScroll()
		{
			return scroll_;
		}

		public int GetTouchOptionFlag()
		{
			return touchOptionFlag_;
		}

		/// <summary> Length of all the content along the scrolling direction. </summary>
		private int GetContentLength()
		{
			if (Orientation == 0) {
				int rows = (elementsNum + width_ - 1) / width_;
				return rows * GetElementHeight() - rowSpace_;
			}
			int cols = (elementsNum + height_ - 1) / height_;
			return cols * (elementWidth + columnSpace_) - columnSpace_;
		}

		private int GetScrollMax()
		{
			int shown = Orientation == 0 ? GetAreaHeight() : GetAreaWidth();
			return AppData.ClampMin(GetContentLength() - shown, 0);
		}

		private void ClampScroll()
		{
			scroll_ = AppData.Clamp(scroll_, -GetScrollMax(), 0);
		}

		//////////////////// 更新 ////////////////////

		/// <summary>
		/// With keys, the up and down keys (left and right when horizontal) scroll by one row;
		/// pressed at the start or the end of the list they give RESULT_PAGE_LEFT or
		/// RESULT_PAGE_RIGHT, the value returned. On a vertical list the left and right keys
		/// give them too, as a sideways flick does.
		/// </summary>
		public int Update(bool keys = false)
		{
			if (keys) {
				Canvas canvas = Canvas.GetInstance();
				int pitch = Orientation == 0 ? GetElementHeight() : elementWidth + columnSpace_;
				if (canvas.CheckKeyRepeat(Orientation == 0 ? KEY_UP : KEY_LEFT)) {
					if (scroll_ < 0) {
						scroll_ += pitch;
					} else {
						result_ |= RESULT_PAGE_LEFT;
					}
				} else if (canvas.CheckKeyRepeat(Orientation == 0 ? KEY_DOWN : KEY_RIGHT)) {
					if (scroll_ > -GetScrollMax()) {
						scroll_ -= pitch;
					} else {
						result_ |= RESULT_PAGE_RIGHT;
					}
				} else if (Orientation == 0 && canvas.CheckKeyRepeat(KEY_LEFT)) {
					result_ |= RESULT_PAGE_LEFT;
				} else if (Orientation == 0 && canvas.CheckKeyRepeat(KEY_RIGHT)) {
					result_ |= RESULT_PAGE_RIGHT;
				}
			}
			ClampScroll();
			int result = result_;
			result_ = 0;
			return result;
		}

		/// <summary>
		/// Events of the area touch: a drag moves the content with the finger; a sideways flick
		/// on a vertical list sets the page bit Update returns next.
		/// </summary>
		public bool OnTouchEvent(TouchEvent e)
		{
			if (e.type == TouchEvent.DOWN) {
				dragX_ = 0;
				dragY_ = 0;
				return false;
			}
			dragX_ += e.dx;
			dragY_ += e.dy;
			if (touchScroll_) {
				scroll_ += Orientation == 0 ? e.dy : e.dx;
				ClampScroll();
			}
			if (Orientation == 0 && System.Math.Abs(dragX_) >= FLICK_LENGTH && System.Math.Abs(dragX_) > System.Math.Abs(dragY_) * 2) {
				result_ = dragX_ < 0 ? RESULT_PAGE_RIGHT : RESULT_PAGE_LEFT;
				dragX_ = 0;
			}
			return false;
		}

		//////////////////// 描画 ////////////////////

		public void DrawScrollBar(Graphics g, int x, int y)
		{
			int max = GetScrollMax();
			if (!drawsScrollBar_ || max <= 0) {
				return;
			}
			int len = Orientation == 0 ? GetAreaHeight() : GetAreaWidth();
			int thumb = AppData.ClampMin(len * len / (len + max), 8);
			int pos = (len - thumb) * -scroll_ / max;
			if (Orientation == 0) {
				g.SetColor(COLOR_BAR_BACK);
				g.FillRect(x, y, 3, len);
				g.SetColor(COLOR_BAR);
				g.FillRect(x, y + pos, 3, thumb);
			} else {
				g.SetColor(COLOR_BAR_BACK);
				g.FillRect(x, y, len, 3);
				g.SetColor(COLOR_BAR);
				g.FillRect(x + pos, y, thumb, 3);
			}
		}

		public void AddAreaTouch(Graphics g, int x, int y, int w)
		{
			TouchOption option = Orientation == 0 ? TouchOption.Drag(0, 1) : TouchOption.Drag(1, 0);
			GameView.AddTouch(g, TOUCH_ID_AREA, x + listAreaOffsetX_, y + listAreaOffsetY_, GetClipWidth(w), GetAreaHeight() - listAreaOffsetY_, 0, option);
		}

		public void ClipRect(Graphics g, int x, int y, int w)
		{
			g.ClipRect(x + listAreaOffsetX_, y + listAreaOffsetY_, GetClipWidth(w), GetAreaHeight() - listAreaOffsetY_, true);
		}

		private int GetClipWidth(int w)
		{
			return listAreaWidthMax_ > 0 && w > listAreaWidthMax_ ? listAreaWidthMax_ : w;
		}

		public void PopClip(Graphics g)
		{
			g.PopClip();
		}

		/// <summary> The element's touch, cut to the rows of the area (areaY, areaH). </summary>
		public void AddElementTouch(Graphics g, int x, int y, int w, int h, int areaY, int areaH, int index, int flag)
		{
			int top = AppData.ClampMin(y, areaY);
			int bottom = System.Math.Min(y + h, areaY + areaH);
			if (bottom > top) {
				GameView.AddTouch(g, TOUCH_ID_ELEMENT, x, top, w, bottom - top, keys_ | index, TouchOption.Create(flag).Margin(0, 0, 0, 0));
			}
		}

		/// <summary> The element's touch, cut to the columns of the area (areaX, areaW). </summary>
		public void AddElementTouchHorizontal(Graphics g, int x, int y, int w, int h, int areaX, int areaW, int index, int flag)
		{
			int left = AppData.ClampMin(x, areaX);
			int right = System.Math.Min(x + w, areaX + GetClipWidth(areaW));
			if (right > left) {
				GameView.AddTouch(g, TOUCH_ID_ELEMENT, left, y, right - left, h, keys_ | index, TouchOption.Create(flag).Margin(0, 0, 0, 0));
			}
		}
	}
}
