/*
 * Holds one seasonal bonus: the season it applies to, a collect type (rent, point, population or
 * charge), its value and an effect limit.
 */
namespace data {

  public class SeasonBonusData : BaseData {

    public const int TYPE_COLLECT_RENT_UP = 0;
    public const int TYPE_COLLECT_POINT_UP = 1;
    public const int TYPE_COLLECT_POPULATION_UP = 2;
    public const int TYPE_COLLECT_CHARGE_UP = 3;

    public int season_;
    public int type_;
    public int value_;
    public int effectLimit_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      season_ = sa.GetInt();
      type_ = sa.GetInt();
      value_ = sa.GetInt();
      effectLimit_ = sa.GetInt();
      }
    }

  }
