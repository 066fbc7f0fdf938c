// Stand-in for the in-house framework's kairo.unity.util.JarInflater: reads the files of a zip
// archive held in memory (the data archive data.jar).
using System.IO;
using System.IO.Compression;

namespace kairo.unity.util {
	public class JarInflater {
		private ZipArchive zip_;

		public JarInflater(byte[] data) {
			zip_ = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
		}

		/// <summary>The bytes of the named file, or null when the archive has no such file.</summary>
		public byte[] Read(string name) {
			ZipArchiveEntry entry = zip_.GetEntry(name);
			if (entry == null) {
				return null;
			}
			using (Stream s = entry.Open()) {
				MemoryStream ms = new MemoryStream();
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		public void Close() {
			if (zip_ != null) {
				zip_.Dispose();
				zip_ = null;
			}
		}
	}
}
