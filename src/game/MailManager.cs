/*
 * Keeps the game's mailbox as one ordered list held by a single static instance and reached only
 * through static methods. New mails are stamped with the current year and month and placed so that
 * system-category mails stay in front and the rest run from newest to oldest. ExecScript turns a
 * mail's script rows into reward and news events pushed onto the app data. The list is saved as
 * two streams, ordinary mails and shared mails, and each load re-inserts every mail through the
 * same ordering rule.
 */
using System.Collections.Generic;
using System.Linq;
using kairo.unity.io;
using kairo.unity.util;
using kairo.unity.math;
using java.lang;
using java.util;
using java.io;
using ext.util;

using main;
using data;
using form;

namespace game {
public class MailManager {
	private static MailManager instance_ = new MailManager();
	private static AppData apdat_ = AppData.GetInstance();
		
	/// <summary>
	/// Ordered list: every system-category mail first, then the others by descending (year, month).
	/// </summary>
	private Vector<Mail> mailList_;
	
	private MailManager() {
		_Init();
	}
	
	/// <summary>
	/// Drops every mail by replacing the list with an empty one.
	/// </summary>
	public static void Init() {
		instance_._Init();
	}
	
	private void _Init() {
		mailList_ = new Vector<Mail>();
	}
	
	/**
		* 新しくメールを生成して送信する
		* @param	mailDataId	メールデータ番号
		* @param	charaDataId	送信者キャラクターデータ番号
		* @param	researchId	研究番号
		*/
	public static void AddMail(int mailDataId, int charaDataId, int researchId = -1, string args = "") {
		// The year comes from GetYear while the month is read straight from the save slot, so both
		// must already be set up before a mail is sent.
		int year = apdat_.GetYear();
		int month = apdat_.save_.ints[AppData.DATA_MONTH];
		AddMail(new Mail(year, month, mailDataId, charaDataId, researchId, args));
	}
	
	/**
		* メールボックスに新しい項目を与える
		* @param	mail	メール
		*/
	private static void AddMail(Mail mail) {
		// An empty list needs no position search.
		if (instance_.mailList_.IsEmpty()) {
			instance_.mailList_.Add(mail);
			return;
		}
		// A new system mail goes in front of every existing mail, so the newest system mail is
		// always first.
		if (mail.mailData_.category_ == MailData.CATEGORY_SYSTEM) {
			instance_.mailList_.InsertElementAt(mail, 0);
			return;
		}
		// Counts the mails that must stay ahead of the new one: system mails and strictly newer
		// mails. For example, with [system, 2021/5, 2021/3], a 2021/4 mail counts 2 and lands
		// between 2021/5 and 2021/3. A mail from the same month goes ahead of the ones already
		// there. The count is only a valid position while the list is already ordered.
		int index = 0;
		for (int i = 0; i < instance_.mailList_.Size(); ++i) {    // 既に挿入されているメールを探査する
			var m = GetMail(i);
			if (m.mailData_.category_ == MailData.CATEGORY_SYSTEM) {    // システムメールは先頭に固定する
				index++;
			}
			else if (m.year_ > mail.year_) {
				index++;
			}
			else if (m.year_ == mail.year_ && m.month_ > mail.month_) {
				index++;
			}
		}
		instance_.mailList_.InsertElementAt(mail, AppData.ClampMin(index, 0));
	}

	/**
		* メールボックスからメールを削除する
		* @param	mail	メール
		* @return	成功か否か
		*/
	public static bool RemoveMail(Mail mail) {
		if (mail == null) {
			return false;
		}
		return instance_.mailList_.Remove(mail);
	}
	
	/**
		* メールボックスからメールを削除する
		* @param	mailDataId	メールデータ番号
		* @return	成功か否か
		*/
	public static bool RemoveMail(int mailDataId) {
		// Removes only the first mail with that data number; the loop stops at the removal, so it
		// never goes on over a changed list.
		foreach (Mail mail in instance_.mailList_) {
			if (mail.mailDataId_ == mailDataId) {
				return RemoveMail(mail);
			}
		}
		return false;
	}

	/**
		* メールボックスからメールを検索して削除する
		* @param	category	カテゴリ
		* @return	成功か否か
		*/
	public static bool RemoveMailCategoryOf(int category) {
		// Scans from the end, so only the last mail of the category is removed, and at most one
		// per call.
		for (int i = instance_.mailList_.Size() - 1; i >= 0; --i) {
			Mail mail = instance_.mailList_.ElementAt(i);
			if (mail.mailData_.category_ == category) {
				return RemoveMail(mail);
			}
		}
		return false;
	}
	
	/**
		* 研究回ごとに送られるメールの削除用
		* @param	category	カテゴリ
		* @param	sender	送り主
		* @return	成功か否か
		*/
	public static bool RemoveResearchMail(int category, Researcher sender) {
		// Removes only the first mail that matches both the category and the sender's character
		// id.
		foreach (Mail mail in instance_.mailList_) {
			if (mail.mailData_.category_ != category) {
				continue;
			}
			if (mail.charaDataId_ != sender.GetCharacter().id_) {
				continue;
			}
			return RemoveMail(mail);
		}
		return false;
	}

	/**
		* メールボックスをリセットする
		*/
	public static void RemoveAllMails() {
		instance_.mailList_.RemoveAllElements();
	}

	public static int GetMailsNumTypeOf(int mailType) {
		int ct = 0;
		foreach (Mail mail in instance_.mailList_) {
			if (mail.mailData_.type_ == mailType) {
				ct++;
			}
		}
		return ct;
	}
	
	/**
		* メールの数を取得する
		*/
	public static int GetAllMailsNum() {
		return instance_.mailList_.Size();
	}

	/**
		* 未読のメールの数を取得する
		*/
	public static int GetUnreadMailsNum() {
		int ct = 0;
		foreach (Mail mail in instance_.mailList_) {
			if (!mail.read_) ct++;
		}
		return ct;
	}

	/**
		* 任意のメールを取得する
		* @param	index
		* @return	メール
		*/
	public static Mail GetMail(int index) {
		// Returns null instead of throwing when Lib.CheckLength rejects the index.
		if (!Lib.CheckLength<Mail>(instance_.mailList_, index)) {
			return null;
		}
		return instance_.mailList_.ElementAt(index);
	}

	/**
		* メールで指定されたスクリプトの実行
		* @param	mail	メール
		* @param	execNews	ニュース
		*/
	public static void ExecScript(Mail mail, bool execNews = true) {
		MailData md = mail.mailData_;
		// An empty script returns here without setting itemReceived_.
		if (md.script_.Length == 0) {
			return;
		}
		// Each script row is an int array: element 0 is the row type and element 1 is its argument
		// (item data number, amount or news number).
		int[] script;
		ItemData item;
		for (int s = 0; s < md.script_.Length; s++) {
			script = md.script_[s];
			int scriptType = script[0];
			// Once a mail's rewards have been received, only news rows can run again, so items,
			// money, credit and FP are granted just once per mail.
			if (scriptType != MailData.TYPE_NEWS && mail.itemReceived_) {
				continue;
			}
			if (scriptType == MailData.TYPE_ITEM_L) {
				int itemDataId = script[1];
				item = apdat_.itemData_[itemDataId];
				apdat_.Push(SubForm.MakeGetEvent(SubForm.GET_ITEM, item.id_, 1, false));
			}
			else if (scriptType == MailData.TYPE_MONEY) {
				apdat_.Push(SubForm.MakeGetEvent(SubForm.GET_MONEY, -1, script[1], false));
			}
			else if (scriptType == MailData.TYPE_CREDIT) {
				apdat_.Push(SubForm.MakeGetEvent(SubForm.GET_CREDIT, -1, script[1], false));
			}
			else if (scriptType == MailData.TYPE_FP) {
				apdat_.Push(SubForm.MakeGetEvent(SubForm.GET_FP, -1, script[1], false));
			}
			else if (scriptType == MailData.TYPE_NEWS && execNews) {
				apdat_.Push(SubForm.MakeNews(script[1], null, mail));
			}
		}
		// Set after every row is queued, so a later call replays only the news rows, and only when
		// execNews is true.
		mail.itemReceived_ = true;
	}

	/**
		* メールボックスのセーブ
		* @param	stream	出力ストリーム
		*/
	public static void Serialize(OutputStream stream) {
		// Writes the count of non-shared mails first, so that Deserialize knows how many records
		// follow.
		int n = 0;
		foreach (Mail mail in instance_.mailList_) {
			if (!mail.mailData_.share_) {
				n++;
			}
		}
		StreamUtil.WriteInt(stream, n);
		foreach (Mail mail in instance_.mailList_) {
			if (mail.mailData_.share_) {
				continue;
			}
			mail.Serialize(stream);
		}
	}

	/**
		* メールボックスのロード
		* @param	stream	入力ストリーム
		*/
	public static void Deserialize(InputStream stream) {
		// Adds to whatever the list already holds, and AddMail re-derives each mail's position, so
		// the stream order does not matter.
		int n = StreamUtil.ReadInt(stream);
		for (int i = 0; i < n; ++i) {
			Mail mail = new Mail();
			mail.Deserialize(stream);
			AddMail(mail);
		}
	}
	
	/**
		* 共有メールのセーブ
		* @param	stream	出力ストリーム
		*/
	public static void SerializeShare(OutputStream stream) {
		// Mirror of Serialize that writes only shared mails, each preceded by the shared count.
		int n = 0;
		foreach (Mail mail in instance_.mailList_) {
			if (mail.mailData_.share_) {
				n++;
			}
		}
		StreamUtil.WriteInt(stream, n);
		foreach (Mail mail in instance_.mailList_) {
			if (!mail.mailData_.share_) {
				continue;
			}
			mail.Serialize(stream);
		}
	}
	
	/**
		* 共有メールのロード
		* @param	stream	入力ストリーム
		*/
	public static void DeserializeShare(InputStream stream) {
		// Shared mails loaded here merge into the same ordered list as ordinary mails.
		int n = StreamUtil.ReadInt(stream);
		for (int i = 0; i < n; ++i) {
			Mail mail = new Mail();
			mail.Deserialize(stream);
			AddMail(mail);
		}
	}
}
}
