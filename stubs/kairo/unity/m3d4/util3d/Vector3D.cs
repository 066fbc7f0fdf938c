// Stand-in for the in-house framework's kairo.unity.m3d4.util3d.Vector3D: a 3-float vector.
namespace kairo.unity.m3d4.util3d {
	public class Vector3D {
		private float x_, y_, z_;

		public Vector3D() {
		}

		public float GetX() { return x_; }
		public float GetY() { return y_; }
		public float GetZ() { return z_; }

		public void Set(float x, float y, float z) {
			x_ = x;
			y_ = y;
			z_ = z;
		}

		public void SetX(float x) { x_ = x; }
		public void SetZ(float z) { z_ = z; }

		public void Add(Vector3D v) {
			Add(v.x_, v.y_, v.z_);
		}

		public void Add(float x, float y, float z) {
			x_ += x;
			y_ += y;
			z_ += z;
		}
	}
}
