// Stand-in for the in-house framework's kairo.unity.graphics.Offscreen: an off-screen render
// target (a Unity component with a camera). Its dynamic render method runs each frame before the
// screen is drawn, and its static one when asked (RenderStatics); Render draws into an image once.
// Nothing is drawn: the methods run against a Graphics whose strings are recorded as offscreen.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.graphics {
	public class Offscreen : UnityEngine.MonoBehaviour {
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);

		public delegate void LayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filter);

		private static readonly List<Offscreen> live_ = new List<Offscreen>();

		private RenderMethod dynamic_, static_;
		private Image image_;
		private readonly Graphics g_ = new Graphics(true);
		private bool empty_ = true;

		public Image Image {
			get { return image_; }
		}

		/// <summary>True until something has been rendered.</summary>
		public bool IsEmpty {
			get { return empty_; }
		}

		public static Offscreen CreateOffscreen(RenderMethod dynamicRender, RenderMethod staticRender, LayoutMethod layout, int depth) {
			UnityEngine.GameObject go = new UnityEngine.GameObject("Offscreen");
			go.AddComponent<UnityEngine.Camera>();
			Offscreen o = go.AddComponent<Offscreen>();
			o.dynamic_ = dynamicRender;
			o.static_ = staticRender;
			layout(out int w, out int h, out Image.Format format, out Image.Filter filter);
			o.image_ = Image.CreateImage(w, h, format, filter);
			lock (live_) {
				live_.Add(o);
			}
			return o;
		}

		/// <summary>Renders into the image once with the method.</summary>
		public static bool Render(Image image, RenderMethod method) {
			Offscreen o = new Offscreen();
			o.image_ = image;
			return method(o.g_, o);
		}

		/// <summary>Runs every live offscreen's dynamic render method (called by the framework once a frame).</summary>
		internal static void RenderAll() {
			Offscreen[] all;
			lock (live_) {
				all = live_.ToArray();
			}
			foreach (Offscreen o in all) {
				o.g_.Reset();
				if (o.dynamic_ != null && o.dynamic_(o.g_, o)) {
					o.empty_ = false;
				}
			}
		}

		/// <summary>Places the static layer (offset x, y, depth z, scale sx, sy); nothing is drawn.</summary>
		public void SetStaticsTransform(int x, int y, int z, float sx, float sy) {
		}

		/// <summary>Renders the static layer now.</summary>
		public void RenderStatics() {
			if (static_ != null && static_(g_, this)) {
				empty_ = false;
			}
		}

		public void Dispose() {
			lock (live_) {
				live_.Remove(this);
			}
			Destroy(gameObject);
		}
	}
}
