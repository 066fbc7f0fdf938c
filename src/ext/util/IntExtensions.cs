/*
 * 拡張メソッド: int.IsAny, Vector の検索と抽選, ResourceManager のスプライト描画 (拡大率, 画像差し替え).
 */
using System;
using java.util;
using kairo.unity.ui;

namespace ext.util
{
	public static class IntExtensions
	{
		/// <summary> Whether the value equals any of the given ones. </summary>
		public static bool IsAny(this int value, params int[] values)
		{
			return Array.IndexOf(values, value) >= 0;
		}

		/// <summary> Index of the first element that passes the test, or -1. </summary>
		public static int IndexOf<T>(Vector<T> vector, Func<T, bool> test)
		{
			for (int i = 0; i < vector.Size(); i++) {
				if (test(vector.ElementAt(i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary> The elements that pass the test, in order. </summary>
		public static Vector<T> Where<T>(Vector<T> vector, Func<T, bool> test)
		{
			Vector<T> result = new Vector<T>();
			foreach (T o in vector) {
				if (test(o)) {
					result.Add(o);
				}
			}
			return result;
		}

		/// <summary> A random element, or the default value (null) for an empty vector. </summary>
		public static T Random<T>(Vector<T> vector)
		{
			return Lib.RandomElement(vector);
		}

		/// <summary> Draws the sprite (all its lines) at scale percent. </summary>
		public static void DrawSebScale(this ResourceManager res, Graphics g, int x, int y, int seb, int frame, int scale)
		{
			DrawSebScaleLine(res, g, x, y, seb, frame, -1, scale);
		}

		/// <summary> Draws one line (layer; -1 all) of the sprite at scale percent. </summary>
		public static void DrawSebScaleLine(this ResourceManager res, Graphics g, int x, int y, int seb, int frame, int line, int scale)
		{
			res.DrawSeb(g, x, y, seb, frame, line, scale);
		}

		/// <summary>
		/// Draws image imgId of the pack in the place and size that the sprite's frame (and line,
		/// when not -1) gives its own image: a frame filled with another picture.
		/// </summary>
		public static void DrawSebImg(this ResourceManager res, Graphics g, int x, int y, int seb, int imgId, int frame, int line)
		{
			int[] sprite = res.seb[seb].GetSprite(frame, line < 0 ? 0 : line);
			g.DrawImage(res.img[imgId], x, y, 0, 0, sprite[4], sprite[5]);
		}
	}
}
