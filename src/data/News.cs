/*
 * A news item; Load reads its id, title and body text from one row, in that order.
 */
namespace data {

  /// <summary> ニュース記事 </summary>
  public class News : BaseData {

    public string title_;
    public string text_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      title_ = sa.GetString();
      text_ = sa.GetString();
      }
    }

  }
