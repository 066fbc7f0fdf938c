/*
 * Draws the game's graphics and on-screen notices for AppData. Grid cells map to isometric screen
 * points and back, and multi-layer sprites are drawn scaled for bodies, faces, cars, bitmap-font
 * numbers, meters, windows and speech bubbles. Depth-sorted objects are collected by the Insert
 * methods, ordered by Zsort and drawn by DrawZSortObjects, which draws in list order, so Zsort
 * must run between inserting and drawing to get back-to-front order. Each notice has an Update
 * method that advances its frame counters and drops expired entries, and a Draw method that
 * renders the current entries.
 */
using java.util;
using ext.util;
using kairo.unity.ui;
using kairo.unity.surface;
using data;
using game;

namespace main
{

/// <summary>
/// 描画の道具: 数字の画像、メーター、人や車両、吹き出し、窓、奥行きで並べて描く物の列、
/// 地面の座標 (1 マスは 60x30 のひし形)、ゲーム画面の知らせ (客のレベルアップ、運賃アップ、プレゼント、家賃)。
/// 文字は Graphics.DrawString で描く。
/// </summary>
public partial class AppData {
	
	//------------------------------------------------------------------
	// 地面の座標
	
	public int GetIsometricX(int xi, int yi)	{ return (xi - yi) * 30; }
	
	/// <summary>
	/// Together with GetIsometricX this gives a cell's top corner: a step in xi moves (30, 15) and
	/// a step in yi moves (-30, 15), so cell (2, 1) maps to (30, 45).
	/// </summary>
	public int GetIsometricY(int xi, int yi)	{ return (xi + yi) * 15; }
	
	public int[] GetIsometric(int xi, int yi)
	{
		return new int[] { GetIsometricX(xi, yi), GetIsometricY(xi, yi) };
	}
	
	/// <summary>
	/// The center is the corner plus half of the 60x30 diamond, so cell (0, 0) has its center at
	/// (30, 15).
	/// </summary>
	public int[] GetCellCenter(int xi, int yi)
	{
		return new int[] { GetIsometricX(xi, yi) + 30, GetIsometricY(xi, yi) + 15 };
	}
	
	/// <summary> 点 (x, y) のあるマス {xi, yi} </summary>
	public int[] GetCellLocation(int x, int y)
	{
		// This inverts GetCellCenter: at a cell center a equals xi - yi and b equals xi + yi, and
		// rounding to the nearest integer picks the closest cell.
		var a = (x - 30) / 30.0;
		var b = (y - 15) / 15.0;
		// For the point (60, 60), a = 1 and b = 3, which gives xi = floor(2.5) = 2 and yi =
		// floor(1.5) = 1. Floor is used instead of a cast so that negative coordinates round the
		// same way.
		return new int[] { (int)System.Math.Floor((a + b) / 2 + 0.5), (int)System.Math.Floor((b - a) / 2 + 0.5) };
	}
	
	/// <summary> ひし形が軸にそろう向きに回した座標 </summary>
	public int[] TransformTopView(int x, int y)
	{
		// The xi step (30, 15) becomes (60, 0) and the yi step (-30, 15) becomes (0, 60), so each
		// diamond turns into a 60x60 square.
		return new int[] { x + 2 * y, 2 * y - x };
	}
	
	//------------------------------------------------------------------
	// 画面の位置
	
	public static void SetOffsetPosCenter(Graphics g, int w, int h, int dy = 0)
	{
		var view = GameView.GetInstance();
		// Centers a w x h box on the game screen, and dy moves it down.
		g.SetOrigin((view.GetGameWidth() - w) / 2, (view.GetGameHeight() - h) / 2 + dy);
	}
	
	/// <summary> 大きさ size の箱を (x, y) から幅 area に anchor で置いて原点に。{原点 x, 原点 y} </summary>
	public static int[] SetOffsetPos(Graphics g, int x, int size, int y, int area, int anchor)
	{
		// Only ANCHOR_HEIGHT_CENTER moves the box, and x is never adjusted. For area 100 and size
		// 40, y grows by 30.
		if (anchor == Lib.ANCHOR_HEIGHT_CENTER)	{ y += (area - size) / 2; }
		g.SetOrigin(x, y);
		return new int[] { x, y };
	}
	
	/// <summary> left から right を count 個に (間 margin) 分けた index 番目の {左, 右} </summary>
	public int[] GetEvenlyDivisionArea(int left, int right, int margin, int index, int count)
	{
		// Leftover pixels from the integer division fall at the right end, and count must be
		// positive.
		var w = (right - left - margin * (count - 1)) / count;
		// For left 0, right 100, margin 4 and count 3, w is (100 - 8) / 3 = 30, and index 2 gives
		// {68, 98}.
		var x = left + index * (w + margin);
		return new int[] { x, x + w };
	}
	
	//------------------------------------------------------------------
	// スプライト
	
	/// <summary> スプライトの全部の層を囲む {x, y, 幅, 高さ} </summary>
	public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
	{
		// From how the entries are used, s[4] and s[5] are a layer's size and s[6] and s[7] are
		// its offset from the sprite origin. The union of all layers is taken, including layers
		// without an image.
		int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
		for (var l = 0; l < seb.GetLayersNum(); ++l)
		{
			var s = seb.GetSprite(frame, l);
			left = System.Math.Min(left, s[6]);
			top = System.Math.Min(top, s[7]);
			right = System.Math.Max(right, s[6] + s[4]);
			bottom = System.Math.Max(bottom, s[7] + s[5]);
		}
		// This case is reached only when the sprite has zero layers, and it returns an empty box
		// at (x, y).
		if (left == int.MaxValue)	{ return new int[] { x, y, 0, 0 }; }
		return new int[] { x + left, y + top, right - left, bottom - top };
	}
	
	/// <summary> スプライトを大きさ w x h に伸ばして描く </summary>
	public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int w, int h)
	{
		// The box is measured at origin (0, 0), so rect[0] and rect[1] are the offset of the box's
		// top-left corner.
		var rect = GetBRectSeb(seb, 0, 0, frame);
		if (rect[2] <= 0 || rect[3] <= 0)	{ return; }
		// Each axis is scaled separately so the box becomes w x h, and the origin is shifted so
		// the box's corner lands on (x, y). For rect {-10, -20, 40, 80} and w 20, the scale is 50%
		// and x becomes x + 5, so a layer at -10 is drawn at x.
		DrawSebLayers(g, x - rect[0] * w / rect[2], y - rect[1] * h / rect[3], seb, frame, w * 100 / rect[2], h * 100 / rect[3], null);
	}
	
	/// <summary> スプライトを scale % で描く </summary>
	public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int scale)
	{
		// Here (x, y) is the sprite origin, not the corner of its bounding box.
		DrawSebLayers(g, x, y, seb, frame, scale, scale, null);
	}
	
	/// <summary> 層を縦横 sx, sy % で描く (img があればその画像で) </summary>
	private void DrawSebLayers(Graphics g, int x, int y, Seb seb, int frame, int sx, int sy, Image img)
	{
		var res = seb.GetManager();
		for (var l = 0; l < seb.GetLayersNum(); ++l)
		{
			var s = seb.GetSprite(frame, l);
			// A negative image index marks a layer with nothing to draw.
			if (s[1] < 0)	{ continue; }
			// When img is given it replaces the image of every layer. The source rectangle always
			// starts at (0, 0) with the layer's unscaled size.
			g.DrawScaledImage(img ?? res.img[s[1]], x + s[6] * sx / 100, y + s[7] * sy / 100, s[4] * sx / 100, s[5] * sy / 100, 0, 0, s[4], s[5]);
		}
	}
	
	/// <summary> 体 (resBody_ の seb) に顔 (resHead_ の img) </summary>
	public void DrawChara(Graphics g, int x, int y, int seb, int frame, int img, int scale = 100)
	{
		var s = resBody_.seb[seb];
		// The body is drawn first, then the same layers are drawn again at the same places using
		// the head image, so the face lies on top.
		DrawSebScale(g, x, y, s, frame, scale);
		DrawSebLayers(g, x, y, s, frame, scale, scale, resHead_.img[img]);
	}
	
	/// <summary> 町の人の姿: 動き motion の体を画像 img で </summary>
	public void DrawHumanImg(Graphics g, int x, int y, int motion, int frame, int img, int scale = 100, int color = -1)
	{
		// A color of -1 means no tint. Any other value sets a tinted render mode, which the next
		// line but one restores.
		if (color != -1)	{ g.SetRenderMode(1, 255, color); }
		DrawSebLayers(g, x, y, resBody_.seb[motion], frame, scale, scale, resBody_.img[img]);
		if (color != -1)	{ g.SetRenderMode(); }
	}
	
	public void DrawHuman(Graphics g, int x, int y, int motion, int frame, Character chara, int scale = 100, int color = -1)
	{
		// The character's id_ is used as the index of the body image.
		DrawHumanImg(g, x, y, motion, frame, chara.id_, scale, color);
	}
	
	public void DrawHuman(Graphics g, int x, int y, int motion, int frame, int charaIndex, int scale = 100, int color = -1)
	{
		DrawHuman(g, x, y, motion, frame, characters_[charaIndex], scale, color);
	}
	
	/// <summary> イベント用の大きな絵 (resHead_ の img) を足元 (x, y) に </summary>
	public void DrawEventChara(Graphics g, int x, int y, Character chara, bool reverse)
	{
		var img = resHead_.img[chara.imgId_];
		var w = img.GetWidth();
		var h = img.GetHeight();
		if (reverse)
		{
			// With a negative width the image is mirrored. For w = 80 it spans x - 40 to x + 40
			// with (x, y) as the bottom center.
			g.DrawScaledImage(img, x + w / 2, y - h, -w, h, 0, 0, w, h);
		}
		else
		{
			g.DrawImage(img, x - w / 2, y - h);
		}
	}
	
	/// <summary> 車両 (resTrain_ の seb) を scale % で。車体の画像があればそれで </summary>
	public void DrawCar(Graphics g, int x, int y, int seb, int frame, CarModel model, int scale)
	{
		var s = resTrain_.seb[seb];
		// A negative imgBody_ keeps the sprite's own layer images.
		DrawSebLayers(g, x, y, s, frame, scale, scale, model.imgBody_ >= 0 ? resTrain_.img[model.imgBody_] : null);
	}
	
	//------------------------------------------------------------------
	// 数字の画像 (resCom_ の seb: 文字ごとのコマ)
	
	private const string NUM_CHARS = "0123456789,+-:/%万人";
	
	private string NumText(string text, bool isMinus)
	{
		// When isMinus is false every '-' is removed, so "-120" is drawn as "120".
		return isMinus ? text : text.Replace("-", string.Empty);
	}
	
	public int GetNumImageWidth(string text, int font, int scale)
	{
		var seb = resCom_.seb[font];
		var w = 0;
		foreach (var c in text)
		{
			// A character's frame is its position in NUM_CHARS. Characters outside that list add
			// no width.
			var frame = NUM_CHARS.IndexOf(c);
			if (frame >= 0)	{ w += seb.GetSprite(frame, 0)[4]; }
		}
		// The scale is applied once to the summed width.
		return w * scale / 100;
	}
	
	public int GetNumImageWidth(long value, int font, int scale)
	{
		return GetNumImageWidth(value.ToString(), font, scale);
	}
	
	/// <summary> 数字を画像の文字で描き、幅を返す。isMinus でない字体では '-' を描かない </summary>
	public int DrawNumImage(Graphics g, string value, int font, int x, int y, int anchor, bool isMinus = false, int scale = 100)
	{
		var text = NumText(value, isMinus);
		var w = GetNumImageWidth(text, font, scale);
		var left = x;
		// With RIGHT the run ends at x, with HCENTER it is centered on x, and otherwise it starts
		// at x.
		if ((anchor & Graphics.RIGHT) != 0)	{ left = x - w; }
		else if ((anchor & Graphics.HCENTER) != 0)	{ left = x - w / 2; }
		var seb = resCom_.seb[font];
		foreach (var c in text)
		{
			var frame = NUM_CHARS.IndexOf(c);
			if (frame < 0)	{ continue; }
			// Each glyph is drawn at its running left edge, which then advances by that glyph's
			// scaled width.
			resCom_.DrawSeb(g, left, y, font, frame, -1, scale);
			left += seb.GetSprite(frame, 0)[4] * scale / 100;
		}
		g.DrawString(text, x, y, anchor);
		// Returns the width of the filtered text, not of the original value.
		return w;
	}
	
	public int DrawNumImage(Graphics g, long value, int font, int x, int y, int anchor, bool isMinus = false, int scale = 100)
	{
		return DrawNumImage(g, value.ToString(), font, x, y, anchor, isMinus, scale);
	}
	
	/// <summary> 丸の中の数 </summary>
	public void DrawNumberCircle(Graphics g, int x, int y, int n)
	{
		// Sprite 60 is the circle, and the number is centered 7 px in from its top-left corner.
		resCom_.DrawSeb(g, x, y, 60);
		g.SetColor(ColorWhite);
		g.DrawString(n, x + 7, y + 7, Graphics.HCENTER | Graphics.VCENTER);
	}
	
	//------------------------------------------------------------------
	// メーター、窓、吹き出し、印
	
	/// <summary> 横のメーター: コマ 0 が枠、コマ 1 が rate % だけ見える中身 </summary>
	public void DrawHorizontalMeter(Graphics g, ResourceManager res, int seb, int x, int y, int rate)
	{
		// Frame 0, the frame of the meter, is drawn whole and unclipped under the bar.
		res.DrawSeb(g, x, y, seb, 0);
		DrawMeterBar(g, res, seb, x, y, rate);
	}
	
	public void DrawHorizontalMeter(Graphics g, int seb, int x, int y, int rate)
	{
		DrawHorizontalMeter(g, resCom_, seb, x, y, rate);
	}
	
	private void DrawMeterBar(Graphics g, ResourceManager res, int seb, int x, int y, int rate)
	{
		var s = res.seb[seb].GetSprite(1, 0);
		// The clip keeps rate% of frame 1's width, with rate clamped to 0-100. For an 80 px bar, a
		// rate of 25 shows 20 px. This call must stay paired with the PopClip below.
		g.ClipRect(x + s[6], y + s[7], s[4] * Clamp(rate, 0, 100) / 100, s[5], true);
		res.DrawSeb(g, x, y, seb, 1);
		g.PopClip();
	}
	
	/// <summary> SubForm の窓: 大きさ WINDOW_SIZES[type]、上に題 </summary>
	public void DrawWindow(Graphics g, int winType, string title, int ofy, int alpha, int flag)
	{
		var w = WINDOW_SIZES[winType][0];
		var h = WINDOW_SIZES[winType][1];
		// The alpha applies to both the box and the title, and the line below SetRenderMode()
		// resets it. The window always starts at x = 0, with its top at ofy.
		g.SetRenderMode(1, alpha);
		Lib.FillBox(g, 0, ofy, w, h, ColorDarkGray, ColorWhite);
		if (!string.IsNullOrEmpty(title))
		{
			g.SetColor(ColorWhite);
			g.DrawStringBold(title, w / 2, ofy + 4, ColorBlack, Graphics.HCENTER | Graphics.TOP);
		}
		g.SetRenderMode();
	}
	
	/// <summary> 選んでいる枠 (四隅の印) </summary>
	public void DrawCursorRect(Graphics g, int x, int y, int w, int h, int frame)
	{
		// d switches between 0 and 1 every 5 frames (frames 0-4 give 0, frames 5-9 give 1), so the
		// four corner marks pulse outward by 1 px.
		var d = frame / 5 % 2;
		// Frames 0 to 3 of sprite 3 are the four corners, each anchored to its own corner of the
		// rectangle.
		resCom_.DrawSebAnchor(g, x - d, y - d, 3, 0, Graphics.LEFT | Graphics.TOP);
		resCom_.DrawSebAnchor(g, x + w + d, y - d, 3, 1, Graphics.RIGHT | Graphics.TOP);
		resCom_.DrawSebAnchor(g, x - d, y + h + d, 3, 2, Graphics.LEFT | Graphics.BOTTOM);
		resCom_.DrawSebAnchor(g, x + w + d, y + h + d, 3, 3, Graphics.RIGHT | Graphics.BOTTOM);
	}
	
	/// <summary> 吹き出しの枠: (x, y) から w x h、しっぽは左から tail (flip で上に) </summary>
	public void DrawFukidashi(Graphics g, int x, int y, int w, int h, int tail, int anchor, bool flip = false, int style = 0)
	{
		Lib.FillBox(g, x, y, w, h, ColorBlack, ColorWhite);
		// The tail sits tail px from the left edge, on the bottom edge normally or on the top edge
		// with frame 1 when flip is set.
		resFukidashi_.DrawSeb(g, x + tail, flip ? y : y + h, style, flip ? 1 : 0);
	}
	
	/// <summary> 吹き出しと文字 (枠の中の anchor の位置に) </summary>
	public void DrawFukidashi(Graphics g, string text, int color, int x, int y, int w, int h, int tail, int anchor, bool flip = false, int style = 0)
	{
		DrawFukidashi(g, x, y, w, h, tail, anchor, flip, style);
		// The text is inset 4 px from the chosen side edge, or centered horizontally.
		var tx = (anchor & Graphics.HCENTER) != 0 ? x + w / 2 : (anchor & Graphics.RIGHT) != 0 ? x + w - 4 : x + 4;
		// Vertically the inset is 2 px from the chosen edge, or the text is centered.
		var ty = (anchor & Graphics.VCENTER) != 0 ? y + h / 2 : (anchor & Graphics.BOTTOM) != 0 ? y + h - 2 : y + 2;
		g.SetColor(color);
		g.DrawString(text, tx, ty, anchor);
	}
	
	/// <summary> メールの印 (左上、メールがある間)。未読の数を添える。blink で点滅 </summary>
	public void DrawMailIcon(Graphics g, bool blink = true)
	{
		// Nothing is drawn while there are no mails at all.
		if (MailManager.GetAllMailsNum() <= 0)	{ return; }
		// While blink is on, the frame toggles every 10 ticks of windowFrame_.
		resCom_.DrawSeb(g, 4, 4, 48, blink ? windowFrame_ / 10 % 2 : 0);
		var n = MailManager.GetUnreadMailsNum();
		if (n > 0)	{ DrawNumberCircle(g, 18, 0, n); }
	}
	
	/// <summary> 3 倍速ボタン (右下)。押すとキー 27 </summary>
	public void DrawGameSpeedButton(Graphics g)
	{
		var view = GameView.GetInstance();
		var x = view.GetGameWidth() - 50 - g.GetOriginX();	// 原点を動かした画面でも右下に
		var y = view.GetGameHeight() - 26 - g.GetOriginY();
		// The button shows as on only if high-speed mode is open and sysSave_.ints[23] is 1.
		var on = IsHighspeedModeOpen() && sysSave_.ints[23] == 1;
		resCom_.DrawSeb(g, x, y, 17, on ? 1 : 0);
		g.SetColor(on ? ColorYellow : ColorWhite);
		g.DrawString(on ? "x3" : "x1", x + 24, y + 12, Graphics.HCENTER | Graphics.VCENTER);
		// Registers a 48x24 touch area over the button that reports the speed button key.
		GameView.AddTouch(g, 3, x, y, 48, 24, 0x10000 | form.GameForm.KEYID_GAME_SPEED_BUTTON);
	}
	
	//------------------------------------------------------------------
	// 奥行きで並べて描く物
	
	/// <summary> {種類 0 スプライト 1 メーター 2 数字, key, kind, depth, seb, frame, x, y, layer, alpha, addColor, 順} と文字 </summary>
	private Vector<int[]> zObjects_ = new Vector<int[]>();
	/// <summary>
	/// Holds the text for each entry of zObjects_ at the same index, so the two lists must always
	/// be changed together.
	/// </summary>
	private Vector<string> zTexts_ = new Vector<string>();
	
	public void ClearZSortObjects()
	{
		// Both lists are cleared together to keep their indices aligned.
		zObjects_.RemoveAllElements();
		zTexts_.RemoveAllElements();
	}
	
	private void InsertZSort(int type, int key, int kind, int depth, int seb, int frame, int x, int y, int layer, int alpha, int addColor, string text)
	{
		// The last slot stores the insertion index. Zsort uses it to break ties and to find the
		// matching text.
		zObjects_.Add(new int[] { type, key, kind, depth, seb, frame, x, y, layer, alpha, addColor, zObjects_.Size() });
		zTexts_.Add(text);
	}
	
	/// <summary> alpha は 1000 を足すと半透明 (値 - 1000)、addColor は重ねる色 </summary>
	public void InsertZSortObject(int key, int kind, int depth, int seb, int frame, int x, int y, int layer = 0, int alpha = 255, int addColor = -1)
	{
		InsertZSort(0, key, kind, depth, seb, frame, x, y, layer, alpha, addColor, null);
	}
	
	/// <summary> メーター (rate %)。withFrame なら枠も </summary>
	public void InsertZSortGauge(int key, int kind, int depth, int seb, int x, int y, int rate, bool withFrame)
	{
		// The frame slot holds the withFrame flag and the layer slot holds rate.
		InsertZSort(1, key, kind, depth, seb, withFrame ? 1 : 0, x, y, rate, 255, -1, null);
	}
	
	/// <summary> 数字の画像 (font は resCom_ の字体) </summary>
	public void InsertZSortNum(int key, int kind, int depth, int font, int x, int y, string text, int anchor)
	{
		// The seb slot holds the font and the layer slot holds the anchor.
		InsertZSort(2, key, kind, depth, font, 0, x, y, anchor, 255, -1, text);
	}
	
	/// <summary> 奥から手前へ (同じ奥行きは入れた順) </summary>
	public void Zsort()
	{
		var order = new System.Collections.Generic.List<int[]>();
		foreach (var o in zObjects_)	{ order.Add(o); }
		// Objects are sorted by depth and then by insertion index, smallest first, so lower depths
		// are drawn first. Inserting A (depth 5), B (2) and C (5) gives the order B, A, C.
		order.Sort((a, b) => a[3] != b[3] ? a[3].CompareTo(b[3]) : a[11].CompareTo(b[11]));
		var texts = new Vector<string>();
		zObjects_.RemoveAllElements();
		foreach (var o in order)
		{
			// The text is fetched with the old index before that slot is overwritten on the next
			// line. Reversing the two lines would pair objects with the wrong texts.
			texts.Add(zTexts_.ElementAt(o[11]));
			// After sorting, the slot holds the object's new position in the list.
			o[11] = zObjects_.Size();
			zObjects_.Add(o);
		}
		zTexts_ = texts;
	}
	
	public void DrawZSortObjects(Graphics g)
	{
		var mm = g.GetMeshManager();
		var layer = 0;
		for (var i = 0; i < zObjects_.Size(); ++i)
		{
			var o = zObjects_.ElementAt(i);
			var res = GetResourceManager(o[2]);
			// Every object gets its own depth layer, numbered from 1, including objects that are
			// later skipped for zero alpha.
			mm.SetDepthLayer(++layer);
			if (o[0] == 1)
			{
				// The gauge's frame is drawn only when withFrame was set.
				if (o[5] == 1)	{ res.DrawSeb(g, o[6], o[7], o[4], 0); }
				DrawMeterBar(g, res, o[4], o[6], o[7], o[8]);
				continue;
			}
			if (o[0] == 2)
			{
				// The text comes from zTexts_ at the same index, and the layer slot is passed as
				// the anchor.
				DrawNumImage(g, zTexts_.ElementAt(i), o[4], o[6], o[7], o[8]);
				continue;
			}
			// Values of 1000 and above have 1000 removed, so 1128 draws at alpha 128.
			var alpha = o[9] >= 1000 ? o[9] - 1000 : o[9];
			// Objects with zero or negative alpha are skipped.
			if (alpha <= 0)	{ continue; }
			g.SetRenderMode(1, alpha, o[10]);
			var img = GetZSortImage(o[1], o[2]);
			if (img == null)
			{
				res.DrawSeb(g, o[6], o[7], o[4], o[5], o[8]);
			}
			else
			{
				var s = res.seb[o[4]].GetSprite(o[5], o[8]);
				// A replacement image is drawn at the sprite layer's offset, using that layer's
				// unscaled size.
				g.DrawImage(img, o[6] + s[6], o[7] + s[7], 0, 0, s[4], s[5]);
			}
			g.SetRenderMode();
		}
		// depthLayerMax_ records the highest layer number used in this pass.
		depthLayerMax_ = layer;
	}
	
	/// <summary> 列車は車両ごとの車体 (key) と明かり (key + 1000) の画像で描く </summary>
	private Image GetZSortImage(int key, int kind)
	{
		// Only train objects get a replacement image.
		if (kind != ST_TRAIN)	{ return null; }
		var model = carModels_[key % 1000];
		// Keys of 1000 and above select the light image. Key 1003 uses the imgLight_ of
		// carModels_[3].
		var img = key >= 1000 ? model.imgLight_ : model.imgBody_;
		// A negative image id returns null, so the object falls back to its sprite.
		return img < 0 ? null : resTrain_.img[img];
	}
	
	//------------------------------------------------------------------
	// ゲーム画面の知らせ
	
	private const int POPUP_FRAMES = 60;
	
	/// <summary> 料金アップ {乗り場, 上がった額, コマ} </summary>
	private Vector<int[]> fareUpPopups_ = new Vector<int[]>();
	/// <summary> 家賃 {階, xi, yi, 額, コマ} </summary>
	private Vector<int[]> collectFukidashi_ = new Vector<int[]>();
	/// <summary> プレゼントの出た施設 {階, xi, yi, コマ} </summary>
	private Vector<int[]> presentPopups_ = new Vector<int[]>();
	/// <summary>
	/// Counts the frames shown for the first entry of customerLevelUpPopupBuffer_.
	/// </summary>
	private int levelUpFrame_;
	
	private void ClearPopups()
	{
		fareUpPopups_.RemoveAllElements();
		collectFukidashi_.RemoveAllElements();
		presentPopups_.RemoveAllElements();
		levelUpFrame_ = 0;
	}
	
	/// <summary> 先頭の知らせのコマを進め、終わったら外す </summary>
	private static void StepFirst(Vector<int[]> list, int frameIndex)
	{
		// Only the first entry advances, so notices are shown one at a time.
		if (list.IsEmpty())	{ return; }
		var p = list.FirstElement();
		// An entry that starts at 0 is removed on the 61st call.
		if (++p[frameIndex] > POPUP_FRAMES)	{ list.RemoveElementAt(0); }
	}
	
	/// <summary> 客のレベルアップ (customerLevelUpPopupBuffer_ の {id, level}) を 1 つずつ見せる </summary>
	public void UpdateCustomerLevelUpPopup()
	{
		if (customerLevelUpPopupBuffer_.IsEmpty())	{ return; }
		// All level-ups share this one counter, which restarts at 0 for the next entry.
		if (++levelUpFrame_ > POPUP_FRAMES)
		{
			customerLevelUpPopupBuffer_.RemoveElementAt(0);
			levelUpFrame_ = 0;
		}
	}
	
	public void DrawCustomerLevelUpPopup(Graphics g)
	{
		if (customerLevelUpPopupBuffer_.IsEmpty())	{ return; }
		var p = customerLevelUpPopupBuffer_.FirstElement();
		var chara = characters_[p[0]];
		// The panel slides up from y 70 to y 60 over the first 10 frames, then stays still.
		var y = 70 - ClampMax(levelUpFrame_, 10);
		resCom_.DrawSeb(g, 20, y, 87);
		DrawHuman(g, 36, y + 30, 1, levelUpFrame_, chara);
		g.SetColor(ColorWhite);
		// The name and the level are joined with a tab so they fill <0> and <1>.
		g.DrawStringBold(LT("<0> 升到Lv<1>了！", chara.name_ + "\t" + p[1]), 56, y + 10, ColorBlack);
	}
	
	public void UpdateFareUpPopup()
	{
		// The frame counter of a fare-up entry is in slot 2.
		StepFirst(fareUpPopups_, 2);
	}
	
	public void DrawFareUpPopup(Graphics g)
	{
		if (fareUpPopups_.IsEmpty())	{ return; }
		var p = fareUpPopups_.FirstElement();
		// The text rises from y 100 to y 90 over the first 10 frames.
		var y = 100 - ClampMax(p[2], 10);
		g.SetColor(ColorYellow);
		// The platform index is shown counting from 1.
		g.DrawStringBold(LT("<0>号站台 票价上涨 +<1>", (p[0] + 1) + "\t" + p[1]), 120, y, ColorBlack, Graphics.HCENTER);
	}
	
	/// <summary> 報酬がいっぱいになったプレゼントの施設 (報酬の種類 3) に道具を置く </summary>
	public void UpdatePresentPopup()
	{
		// The counter at the front of the list is advanced before new presents are added.
		StepFirst(presentPopups_, 3);
		foreach (var b in map_.facilities_)
		{
			// Only facilities with reward type 3, no present yet (-1) and a full gauge get a
			// present.
			if (b.GetRewardType() != 3 || b.present_ != -1 || b.GetRewardGaugeRate() < 100)	{ continue; }
			var items = new Vector<int>();
			foreach (var item in itemData_)
			{
				if (item.category_ == 0)	{ items.Add(item.id_); }
			}
			// With no category-0 items the method returns, which also skips any facilities that
			// remain.
			if (items.IsEmpty())	{ return; }
			// The present is a random category-0 item id, and the reward is then collected.
			b.present_ = items.ElementAt(Lib.Random(items.Size()));
			b.CollectReward(0);
			presentPopups_.Add(new int[] { b.mapchip_.floor_, b.mapchip_.xi_, b.mapchip_.yi_, 0 });
		}
	}
	
	public void DrawPresentPopup(Graphics g, int offX, int offY)
	{
		if (presentPopups_.IsEmpty())	{ return; }
		var p = presentPopups_.FirstElement();
		var chip = map_.GetMapChipAt(p[0], p[1], p[2]);
		g.SetColor(ColorYellow);
		// The text rises by p[3] / 3, up to 20 px over the life of the notice.
		g.DrawStringBold(LT("礼物！"), chip.drawX_ + offX + 30, chip.drawY_ + offY - 40 - p[3] / 3, ColorBlack, Graphics.HCENTER);
	}
	
	public void UpdateCollectFukidashi()
	{
		// All entries advance together, so entries appended in order expire from the front.
		foreach (var p in collectFukidashi_)	{ p[4]++; }
		while (!collectFukidashi_.IsEmpty() && collectFukidashi_.FirstElement()[4] > POPUP_FRAMES)
		{
			collectFukidashi_.RemoveElementAt(0);
		}
	}
	
	/// <summary> 集めた家賃を施設の上に (奥行きの列へ) </summary>
	public void DrawCollectFukidashi(int offX, int offY, int loopCounter)
	{
		foreach (var p in collectFukidashi_)
		{
			var chip = map_.GetMapChipAt(p[0], p[1], p[2]);
			if (chip == null)	{ continue; }
			var x = chip.drawX_ + offX + 30;
			// The amount rises by p[4] / 4, up to 15 px, and bobs by 1 px every 10 loopCounter
			// ticks.
			var y = chip.drawY_ + offY - 30 - p[4] / 4 + loopCounter / 10 % 2;
			// Kind 3 draws from resCom_. Adding 999 to the depth sorts the icon and the amount
			// together well past the chip's own depth.
			InsertZSortObject(0, 3, chip.depth_ + 999, 34, 0, x - 12, y);
			// The amount is drawn with font 26 as "+" followed by the value and the 万 suffix.
			InsertZSortNum(0, 3, chip.depth_ + 999, 26, x, y, "+" + p[3] + "万", Graphics.LEFT);
		}
	}
}

}
