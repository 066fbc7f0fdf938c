/*
 * Holds one population event: a level, a population array and flags, where two bits mark
 * background and entrance level-ups.
 */
using main;

namespace data {

  public class PopEventData : BaseData {

    public const int FLAG_BACKGROUND_LEVEL_UP = 1;
    public const int FLAG_ENTRANCE_LEVEL_UP = 1 << 1;

    public int level_;
    public int[] population_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      level_ = sa.GetInt();
      population_ = sa.GetIntArray();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    }

  }
