/*
 * A named group of maps; Load reads its id, its name and the maps_ list.
 */
namespace data {

  /// <summary> マップのまとまり </summary>
  public class MapGroup : BaseData {

    public string name_;
    public int[] maps_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      maps_ = sa.GetIntArray();
      }
    }

  }
