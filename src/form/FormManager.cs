/*
 * The game's form manager: the framework's FormManagerBase as one instance, plus the screen
 * capture that the photo mode and the SNS share use.
 */
using System;
using System.IO;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.util;

namespace form
{
	public class FormManager : FormManagerBase
	{
		private static FormManager instance_ = null;

		public static FormManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new FormManager();
			}
			return instance_;
		}

		/// <summary>
		/// Captures the view once per table entry "width:height,name" into the picture folder as
		/// name.png, then hands the file names to onCaptured.
		/// </summary>
		public void Capture(GameView view, string[] tables, Action<string[]> onCaptured)
		{
			string dir = UnityEngine.Application.persistentDataPath;
			int androidIndex = dir.IndexOf("/Android");
			dir = (androidIndex < 0 ? dir : dir.Substring(0, androidIndex)) + "/welmelia";
			Directory.CreateDirectory(dir);
			string[] files = new string[tables.Length];
			for (int i = 0; i < tables.Length; i++)
			{
				string[] table = StringUtil.Split(tables[i], ",");
				string[] size = StringUtil.Split(table[0], ":");
				files[i] = table[1] + ".png";
				view.Capture(int.Parse(size[0]), int.Parse(size[1]), dir + "/" + files[i]);
			}
			onCaptured(files);
		}
	}
}
