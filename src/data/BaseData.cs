/*
 * Base for every data-table row. A subclass reads its row in Load, resets per-game state in
 * NewGame, and saves through the two serializer pairs. Each base virtual does nothing, so a row
 * overrides only what it keeps.
 */
namespace data {

  /// <summary>
  /// データ表の1行の基底。BootForm が Activator で作り、Load で1行を読む。
  /// Serialize はスロットごとのセーブ、SerializeShare は全スロットで共有するセーブ。
  /// </summary>
  public class BaseData {

    static public main.AppData apdat_ { get { return main.AppData.GetInstance(); } }

    public int id_;
    public long flag_;
    public bool share_;
    public bool new_;
    public bool deleteNew_;

    public BaseData() {
      }

    /// <summary>
    /// True when any bit of the mask is set in flag_; for example flag_ 3 with mask 1 gives true.
    /// </summary>
    public bool Check( long flag ) {
      return ( flag_ & flag ) != 0;
      }

    virtual public void Load( ext.util.StringArrayStream sa ) {
      }

    virtual public void NewGame() {
      }

    virtual public void Share() {
      }

    virtual public void Serialize( java.io.OutputStream stream ) {
      }

    virtual public void Deserialize( java.io.InputStream stream ) {
      }

    virtual public void SerializeShare( java.io.OutputStream stream ) {
      }

    virtual public void DeserializeShare( java.io.InputStream stream ) {
      }
    }

  }
