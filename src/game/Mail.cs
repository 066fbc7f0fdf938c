/*
 * Holds one mail received in the mailbox. Its ids, receive year and month and body arguments come
 * from the constructor or from Deserialize, and Bind then looks the ids up in the shared AppData
 * tables. Serialize and Deserialize must keep the same field order.
 */
using java.io;
using kairo.unity.util;
using main;
using data;

namespace game {
/**
 * メールボックスに届いたメール
 */
public class Mail {
	private static AppData apdat_ = AppData.GetInstance();

	public int mailDataId_;
	public int charaDataId_;
	public int researchId_;
	public int year_;
	public int month_;
	public string args_;
	public bool read_;
	public bool itemReceived_;

	public MailData mailData_;
	public Character charaData_;
	public ResearchData researchData_;

	/** ロード用 */
	public Mail() {
		// -1 means no research, so Bind leaves researchData_ null.
		researchId_ = -1;
		args_ = string.Empty;
	}

	/**
	 * @param	year	受信年
	 * @param	month	受信月
	 * @param	mailDataId	メールデータ番号
	 * @param	charaDataId	送信者キャラクターデータ番号
	 * @param	researchId	研究番号（-1 でなし）
	 * @param	args	本文の引数
	 */
	public Mail(int year, int month, int mailDataId, int charaDataId, int researchId, string args) {
		year_ = year;
		month_ = month;
		mailDataId_ = mailDataId;
		charaDataId_ = charaDataId;
		researchId_ = researchId;
		// Null args are stored as empty, so Serialize always has a string to write.
		args_ = args ?? string.Empty;
		Bind();
	}

	private void Bind() {
		mailData_ = apdat_.mailData_[mailDataId_];
		charaData_ = apdat_.characters_[charaDataId_];
		researchData_ = (researchId_ == -1) ? null : apdat_.researchData_[researchId_];
	}

	public void Serialize(OutputStream stream) {
		StreamUtil.WriteInt(stream, mailDataId_);
		StreamUtil.WriteInt(stream, charaDataId_);
		StreamUtil.WriteInt(stream, researchId_);
		StreamUtil.WriteInt(stream, year_);
		StreamUtil.WriteInt(stream, month_);
		StreamUtil.WriteString(stream, args_);
		StreamUtil.WriteBoolean(stream, read_);
		StreamUtil.WriteBoolean(stream, itemReceived_);
	}

	/// <summary>
	/// Fields are read in the order Serialize wrote them. Bind runs last, so the stored ids must
	/// still index the AppData tables.
	/// </summary>
	public void Deserialize(InputStream stream) {
		mailDataId_ = StreamUtil.ReadInt(stream);
		charaDataId_ = StreamUtil.ReadInt(stream);
		researchId_ = StreamUtil.ReadInt(stream);
		year_ = StreamUtil.ReadInt(stream);
		month_ = StreamUtil.ReadInt(stream);
		args_ = StreamUtil.ReadString(stream);
		read_ = StreamUtil.ReadBoolean(stream);
		itemReceived_ = StreamUtil.ReadBoolean(stream);
		Bind();
	}
}
}
