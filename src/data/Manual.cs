/*
 * One help page; Load reads its id and text from a row.
 */
namespace data {

  /// <summary> 遊び方の1ページ </summary>
  public class Manual : BaseData {

    public string text_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      text_ = sa.GetString();
      }
    }

  }
