/*
 * Holds one map text entry: a character image, name, text and a term in years, where -1 is named
 * TERM_YEAR_UNDEVELOPED.
 */
namespace data {

  public class MapTextData : BaseData {

    public const int TERM_YEAR_UNDEVELOPED = -1;

    public int charaImg_;
    public string name_;
    public string text_;
    public int termYears_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      charaImg_ = sa.GetInt();
      name_ = sa.GetString();
      text_ = sa.GetString();
      termYears_ = sa.GetInt();
      }
    }

  }
