/*
 * Describes one mail entry loaded from master data: its type and category, the sender character, a
 * script of {kind, value} rows, body text and popup text. It also has a found/unfound state that
 * NewGame resets to unfound.
 */
namespace data {

  public class MailData : BaseData {

    public const int TypeReport = 0;
    public const int TypeResearch = 1;
    public const int TypeNews = 2;
		public const int TypeEnd = 3;

		public const int CategoryAddFloor = 0;
		public const int CategoryResearchReport = 1;
		public const int CategoryResearchComplete = 2;
		public const int CategoryGeneral = 3;
		/// <summary> システムからのお知らせ: メールボックスの先頭に置く </summary>
		public const int CATEGORY_SYSTEM = 4;

    // script_ の各行 {種類, 値} の種類 (MailManager.ExecScript、AppData.ExecuteScript と同じ番号)
    public const int TYPE_MONEY = 3;    // お金
    public const int TYPE_CREDIT = 4;   // コイン
    public const int TYPE_FP = 5;       // ポイント
    public const int TYPE_ITEM_L = 15;  // アイテム itemData_[値] を1つ
    public const int TYPE_NEWS = 17;    // ニュース news_[値] を開く

    public const int FLAG_READ_DELETE = 1;

    public const int STATE_UNFOUND = 0;
    public const int STATE_FOUND = 1;

    /// <summary>
    /// Three labels, indexed by TypeReport, TypeResearch and TypeNews; TypeEnd (3) equals the
    /// length.
    /// </summary>
    static public readonly string[] MailStrs = new string[] { "报告", "研究", "新闻" };

    public string name_;
    public int type_;
    public int category_;
    public int chara_;
    public int[][] script_;
    public string text_;
    public string popup_;

    public int state_;

    /// <summary>
    /// Fields are read in exactly this order; share_ is the last column.
    /// </summary>
    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      category_ = sa.GetInt();
      chara_ = sa.GetInt();
      script_ = sa.GetIntDoubleArray();
      text_ = sa.GetString();
      popup_ = sa.GetString();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    override public void NewGame() {
      state_ = STATE_UNFOUND;
      }
    }

  }
