/*
 * Turns Property trees into bytes and stores them as records in store 0. WriteProperty and
 * ReadProperty mirror each other field by field (ints, longs, then strings, byte arrays and child
 * properties, each group after its count), so a change to one order must be made in the other.
 * WriteSaveRecord puts the body's length in front, and ReadSaveRecord checks that length and
 * returns only the body.
 */
using System.Text;
using java.io;
using kairo.unity.io;
using kairo.unity.util;

namespace main
{

/// <summary>
/// セーブの記録係。AppData の基底。
/// レコードストア 0 のレコード 0 がシステムセーブ、レコード 1 + スロットがゲームセーブ。
/// レコードの中身は [長さ (4 バイト)][本体]。長さ 0 は空のレコード。
/// </summary>
public class SaveRecorder {
	
	public const int STORE_SAVE = 0;
	public const int RECORD_SYSTEM = 0;
	
	/// <summary> ゲームセーブ (スロットごと)。ゲーム外では null </summary>
	public Property save_;
	
	/// <summary> システムセーブ (全スロット共通) </summary>
	public Property sysSave_;
	
	/// <summary>
	/// The pros entries are left null; WriteProperty reads every child's arrays, so each needs a
	/// Property before the tree is written.
	/// </summary>
	public static Property NewProperty(int ints, int lngs, int strs, int bins, int pros)
	{
		var p = new Property();
		p.ints = new int[ints];
		p.lngs = new long[lngs];
		p.strs = new string[strs];
		for (var i = 0; i < strs; ++i)	{ p.strs[i] = string.Empty; }
		p.bins = new byte[bins][];
		for (var i = 0; i < bins; ++i)	{ p.bins[i] = new byte[0]; }
		p.pros = new Property[pros];
		return p;
	}
	
	public static void WriteProperty(OutputStream stream, Property p)
	{
		StreamUtil.WriteArray(stream, p.ints, 4);
		StreamUtil.WriteArray(stream, p.lngs, 8);
		StreamUtil.WriteInt(stream, p.strs.Length);
		foreach (var s in p.strs)
		{
			// A null string is written as empty, so it reads back as "" and not as null.
			StreamUtil.WriteArray(stream, Encoding.UTF8.GetBytes(s ?? string.Empty), 1);
		}
		StreamUtil.WriteInt(stream, p.bins.Length);
		foreach (var b in p.bins)
		{
			// A null byte array is written as empty in the same way.
			StreamUtil.WriteArray(stream, b ?? new byte[0], 1);
		}
		StreamUtil.WriteInt(stream, p.pros.Length);
		foreach (var child in p.pros)
		{
			WriteProperty(stream, child);
		}
	}
	
	public static Property ReadProperty(InputStream stream)
	{
		var p = new Property();
		p.ints = StreamUtil.ReadArray<int[]>(stream, 4);
		p.lngs = StreamUtil.ReadArray<long[]>(stream, 8);
		p.strs = new string[StreamUtil.ReadInt(stream)];
		for (var i = 0; i < p.strs.Length; ++i)
		{
			p.strs[i] = Encoding.UTF8.GetString(StreamUtil.ReadArray<byte[]>(stream, 1));
		}
		p.bins = new byte[StreamUtil.ReadInt(stream)][];
		for (var i = 0; i < p.bins.Length; ++i)
		{
			p.bins[i] = StreamUtil.ReadArray<byte[]>(stream, 1);
		}
		p.pros = new Property[StreamUtil.ReadInt(stream)];
		for (var i = 0; i < p.pros.Length; ++i)
		{
			// Children are read recursively in the same order WriteProperty wrote them.
			p.pros[i] = ReadProperty(stream);
		}
		return p;
	}
	
	/// <summary> レコードの本体。空なら null </summary>
	public static byte[] ReadSaveRecord(int record)
	{
		var data = RecordStore.ReadRecord(STORE_SAVE, record);
		if (data == null || data.Length < 4)	{ return null; }
		var stream = new ByteArrayInputStream(data);
		var length = StreamUtil.ReadInt(stream);
		// For example, a 10-byte record allows a length of up to 6. A larger length, or the 0
		// written by ClearSaveRecord, gives null, and any bytes past the length are ignored.
		if (length <= 0 || length > data.Length - 4)	{ return null; }
		var body = new byte[length];
		System.Array.Copy(data, 4, body, 0, length);
		return body;
	}
	
	public static void WriteSaveRecord(int record, byte[] body)
	{
		var stream = new ByteArrayOutputStream();
		StreamUtil.WriteInt(stream, body.Length);
		stream.Write(body);
		RecordStore.WriteRecord(STORE_SAVE, record, stream.ToByteArray());
	}
	
	public static void ClearSaveRecord(int record)
	{
		WriteSaveRecord(record, new byte[0]);
	}
}

}
