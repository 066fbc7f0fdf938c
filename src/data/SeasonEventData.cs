/*
 * Describes one seasonal event: its month, cost type and range, target generation and gender,
 * count range, a basis attribute with its value range, a special character and explain text.
 * NewGame clears the state and execution count, then marks events flagged FLAG_INIT_FIND as found,
 * which also sets new_. Only state and execution count are written per game.
 */
namespace data {

  public class SeasonEventData : BaseData {

    public const int TYPE_SEASON_EVENT = 0;

    public const int FLAG_INIT_FIND = 1;

    public const int STATE_UNFOUND = 0;
    public const int STATE_FOUND = 1;

    public string name_;
    public int type_;
    public int month_;
    public int costType_;
    public int costMin_;
    public int costMax_;
    public int targetGeneration_;
    public int targetGender_;
    public int numMin_;
    public int numMax_;
    public int basisAttribute_;
    public int basisAttributeValueMin_;
    public int basisAttributeValueMax_;
    public int specialChara_;
    public string explain_;

    public int state_;
    public int execNum_;

    /// <summary>
    /// Unlike most models here, no share column is read, so share_ keeps its prior value.
    /// </summary>
    public override void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      month_ = sa.GetInt();
      costType_ = sa.GetInt();
      costMin_ = sa.GetInt();
      costMax_ = sa.GetInt();
      targetGeneration_ = sa.GetInt();
      targetGender_ = sa.GetInt();
      numMin_ = sa.GetInt();
      numMax_ = sa.GetInt();
      basisAttribute_ = sa.GetInt();
      basisAttributeValueMin_ = sa.GetInt();
      basisAttributeValueMax_ = sa.GetInt();
      specialChara_ = sa.GetInt();
      explain_ = sa.GetString();
      flag_ = sa.GetInt();
      }

    public override void NewGame() {
      state_ = STATE_UNFOUND;
      execNum_ = 0;

      if( Check( FLAG_INIT_FIND ) )
        ChangeState( STATE_FOUND );
      }

    /// <summary>
    /// Only the unfound-to-found step sets new_; any other change just stores the state.
    /// </summary>
    public void ChangeState( int state ) {
      if( ( state_ == STATE_UNFOUND ) && ( state == STATE_FOUND ) )
        new_ = true;

      state_ = state;
      }

    public override void Serialize( java.io.OutputStream stream ) {
      kairo.unity.util.StreamUtil.WriteInt( stream, state_ );
      kairo.unity.util.StreamUtil.WriteInt( stream, execNum_ );
      }

    public override void Deserialize( java.io.InputStream stream ) {
      state_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      execNum_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      }
    }

  }
