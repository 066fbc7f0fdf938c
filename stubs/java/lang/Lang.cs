// Stand-in for the Java-style library layer (java.lang): system time, threads, Runnable, String/Integer helpers.
using System;
using System.Globalization;
using System.Text;

namespace java.lang
{
	public interface JRunnable
	{
		void Run();
	}

	public static class JSystem
	{
		public static long CurrentTimeMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	}

	// A thread that runs a JRunnable. As in Java, an exception left uncaught ends only this thread (it is printed).
	public class JThread
	{
		private readonly JRunnable target_;
		private readonly System.Threading.Thread thread_;

		public JThread(JRunnable target)
		{
			target_ = target;
			thread_ = new System.Threading.Thread(Body) { IsBackground = true };
		}

		private void Body()
		{
			try {
				target_.Run();
			}
			catch (System.Exception e) {
				Console.Error.WriteLine("Exception in thread: " + e);
			}
		}

		public void Start() { thread_.Start(); }

		public static void Sleep(long millis) { System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis)); }
	}

	public static class JString
	{
		// new String(bytes): the bytes decoded as UTF-8.
		public static string New(byte[] bytes) { return Encoding.UTF8.GetString(bytes); }
	}

	public static class JInteger
	{
		public static int ParseInt(string s) { return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture); }
	}
}
