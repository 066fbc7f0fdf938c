/*
 * Captures the game view at canvas size, builds the image's path from the first returned file
 * name, and starts a coroutine on a throwaway object that waits each frame until the file exists,
 * shares it through SocialConnector, then destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;


namespace ext.util {

	public static class SNSShareUtil {
		public static void ShareScreenshot(string text, string url){
			// A null text or link becomes an empty string before sharing.
			text     = string.IsNullOrEmpty(text)     ? string.Empty : text;
			url      = string.IsNullOrEmpty(url)      ? string.Empty : url;
			form.FormManager.GetInstance().Capture(
				kairo.unity.surface.GameView.GetInstance(),
				GetCaptureTables(),
				delegate(string[] files) {
					if(files == null || files.Length == 0){
						return;
					}
					
					string textureFile = files[0];
					
					string capturePath = Application.persistentDataPath;
					// Keeps the persistent data path up to where "/Android" begins; a path without
					// that segment (iOS, the editor) is kept whole.
					int androidIndex = capturePath.IndexOf("/Android");
					capturePath = androidIndex < 0 ? capturePath : capturePath.Substring(0, androidIndex);
					capturePath = capturePath + "/" + "welmelia";
					string textureUrl = capturePath + "/" + textureFile;
					
					Log.Println("textureUrl = " + textureUrl);
					
					GameObject obj = new GameObject("SNSShare");
					MonoBehaviour script = obj.AddComponent<ShareBehaviour>();
					script.StartCoroutine(Share(obj, text, url, textureUrl));
				}
			);
		}
		
		// The engine adds no bare MonoBehaviour, so the coroutine runs on this empty subclass.
		private class ShareBehaviour : MonoBehaviour {
		}
		
		private static IEnumerator Share(GameObject obj, string text, string url, string textureUrl) {
			do {
				yield return new WaitForEndOfFrame();
			} while(!File.Exists(textureUrl));
			// Waits one more frame after the file appears before sharing.
			yield return new WaitForEndOfFrame();
			
			SocialConnector.Share(text, url, textureUrl);
			Object.Destroy(obj);
		}
		
		private static string[] GetCaptureTables(){
			kairo.unity.ui.Canvas canvas = kairo.unity.ui.Canvas.GetInstance();
			int width     = canvas.GetWidth();
			int height    = canvas.GetHeight();
			// One capture entry, for example "1280:720,_share_screenshot" for a 1280 by 720
			// canvas.
			return new string[] {
				width + ":" + height + ",_share_screenshot"
			};
		}
	}
}
