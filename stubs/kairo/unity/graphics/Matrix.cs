// Stand-in for the in-house framework's kairo.unity.graphics.Matrix (a 2D transform) and
// MeshManager (the mesh batching of the graphics): the values are kept, nothing is drawn.
namespace kairo.unity.graphics {
	public class Matrix {
		public float rotation, centerX, centerY;

		/// <summary>A rotation by degree degrees around (cx, cy).</summary>
		public void SetRotate(float degree, float cx, float cy) {
			rotation = degree;
			centerX = cx;
			centerY = cy;
		}
	}

	public class MeshManager {
		public int depthLayer;

		public void SetDepthLayer(int layer) {
			depthLayer = layer;
		}
	}
}
