// Stand-in for the in-house framework's kairo.unity.util.Storage: reads a file the app ships.
// The shipped files are those of the data archive; a file it does not hold is an art pack,
// which carries no art here and reads as empty (a blank pack).
namespace kairo.unity.util {
	public static class Storage {
		public static byte[] Read(int location, bool external, string name) {
			JarInflater jar = new JarInflater(RecordStore.ReadRecord(1, 0));
			try {
				byte[] data = jar.Read(name);
				return data ?? new byte[0];
			}
			finally {
				jar.Close();
			}
		}
	}
}
