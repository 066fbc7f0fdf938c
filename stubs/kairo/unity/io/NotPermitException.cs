// Stand-in for the in-house framework's kairo.unity.io.NotPermitException: thrown when the app
// lacks the permission to use storage.
namespace kairo.unity.io {
	public class NotPermitException : System.Exception {
		public NotPermitException(string message) : base(message) {
		}
	}
}
