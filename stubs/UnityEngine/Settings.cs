// Stand-in for the Unity engine's QualitySettings, Application, Shader and Input: only the
// members the game calls. Values are kept; Input.touchCount is fed by the framework stand-in.
using System;
using System.IO;

namespace UnityEngine {
	public static class QualitySettings {
		public static int vSyncCount { get; set; }
	}

	public static class Application {
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The app's writable data folder, laid out as on an Android phone under the save folder.</summary>
		public static string persistentDataPath {
			get {
				string path = Path.Combine(kairo.unity.util.RecordStore.GetSaveDir(), "sdcard", "Android", "data", "program", "files");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	public class Shader : Object {
		public static Shader Find(string name) {
			return new Shader();
		}
	}

	public static class Input {
		/// <summary>Number of fingers on the screen now (the framework sets it while a touch is held).</summary>
		public static int touchCount { get; internal set; }
	}
}

namespace UnityStandardAssets.ImageEffects {
	/// <summary>Stand-in for the Standard Assets blur image effect: its settings are kept, nothing is drawn.</summary>
	public class Blur : UnityEngine.MonoBehaviour {
		public UnityEngine.Shader blurShader;
		public float blurSpread;
		public int iterations;
	}
}
