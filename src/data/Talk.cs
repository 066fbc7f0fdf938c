/*
 * One talk entry; Load reads its id, the speaking character's index and the text.
 */
namespace data {

  /// <summary> 会話 (ページはタブ区切り) </summary>
  public class Talk : BaseData {

    public int charaIndex_;
    public string text_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      charaIndex_ = sa.GetInt();
      text_ = sa.GetString();
      }
    }

  }
