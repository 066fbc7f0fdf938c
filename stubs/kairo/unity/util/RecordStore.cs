// Stand-in for the in-house framework's kairo.unity.util.RecordStore (the phone's record store).
// Store 0 is the save store: each record is a file "0_<record>.rec" in the folder named by the
// environment variable PROGRAM_SAVE_DIR (default: ~/.program-save). Store 1 is the shipped data,
// read-only: record 0 is the data archive data.jar built beside the program from src/res; every
// other store-1 record is a resource pack that holds no art (a blank pack): the archive's
// "pack<record>.txt" where the game relies on the shape of a blank sprite, else empty.
using System;
using System.IO;

namespace kairo.unity.util {
	public class RecordStore {
		private static readonly object lock_ = new object();
		private readonly int store_;

		private RecordStore(int store) {
			store_ = store;
		}

		/// <summary>The folder of the save store (created when missing).</summary>
		public static string GetSaveDir() {
			string dir = Environment.GetEnvironmentVariable("PROGRAM_SAVE_DIR");
			if (string.IsNullOrEmpty(dir)) {
				dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program-save");
			}
			Directory.CreateDirectory(dir);
			return dir;
		}

		private static string RecordPath(int store, int rec) {
			return Path.Combine(GetSaveDir(), store + "_" + rec + ".rec");
		}

		/// <summary>Creates the save store empty: records left from an earlier install are removed.</summary>
		public static void CreateRecordStore() {
			lock (lock_) {
				foreach (string f in Directory.GetFiles(GetSaveDir(), "0_*.rec")) {
					File.Delete(f);
				}
			}
		}

		public static RecordStore OpenRecordStore(int store) {
			if (store != 0 && store != 1) {
				throw new IOException("no record store " + store);
			}
			return new RecordStore(store);
		}

		/// <summary>Bytes a record costs besides its data: a record is a plain file, so none.</summary>
		public static int GetRecordInfoSize() {
			return 0;
		}

		public static byte[] ReadRecord(int store, int rec) {
			if (store == 1) {
				if (rec == 0) {
					return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data.jar"));
				}
				return Storage.Read(0, false, "pack" + rec + ".txt");
			}
			lock (lock_) {
				string path = RecordPath(store, rec);
				if (!File.Exists(path)) {
					throw new IOException("no record " + rec + " in store " + store);
				}
				return File.ReadAllBytes(path);
			}
		}

		/// <summary>Replaces the data of an existing record of the save store.</summary>
		public static void WriteRecord(int store, int rec, byte[] data) {
			if (store != 0) {
				throw new IOException("store " + store + " is read-only");
			}
			lock (lock_) {
				string path = RecordPath(store, rec);
				if (!File.Exists(path)) {
					throw new IOException("no record " + rec + " in store " + store);
				}
				string tmp = path + ".tmp";
				File.WriteAllBytes(tmp, data);
				File.Move(tmp, path, true);
			}
		}

		/// <summary>Adds a record of size zero bytes and returns its number (0, 1, 2, ...).</summary>
		public int AddRecord(int size) {
			if (store_ != 0) {
				throw new IOException("store " + store_ + " is read-only");
			}
			lock (lock_) {
				int rec = 0;
				while (File.Exists(RecordPath(store_, rec))) {
					rec++;
				}
				File.WriteAllBytes(RecordPath(store_, rec), new byte[size]);
				return rec;
			}
		}

		/// <summary>Free bytes on the drive that holds the save folder.</summary>
		public int GetSizeAvailable() {
			long free = new DriveInfo(Path.GetFullPath(GetSaveDir())).AvailableFreeSpace;
			return (int)Math.Min(free, int.MaxValue);
		}

		public byte[] ReadRecord(int rec) {
			return ReadRecord(store_, rec);
		}

		public void WriteRecord(int rec, byte[] data) {
			WriteRecord(store_, rec, data);
		}

		public void CloseRecordStore() {
		}
	}
}
