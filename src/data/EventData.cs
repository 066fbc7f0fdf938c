namespace data {

  /// <summary>
  /// AppData.ExecEvent(id…) で起きるイベント。会話・イベント画面を出し、スクリプトを実行する。
  /// FLAG_REPEAT の無いものはゲーム中に1度だけ (state_ で覚える)。
  /// </summary>
  public class EventData : BaseData {

    public const int FLAG_REPEAT = 1;

    public const int STATE_UNDONE = 0;
    public const int STATE_DONE = 1;

    /// <summary> SubForm.MakeGetEvent の種類 (0 お金 1 コイン 2 ポイント 3 車両 4 チップ 5 アイテム) ごとの eventMsgs_ の id </summary>
    static public readonly int[] GET_EVENT_MESSAGES = { 20, 21, 22, 23, 24, 25 };

    /// <summary> 順に出す talks_ の id </summary>
    public int[] talks_;
    /// <summary> 出す eventMsgs_ の id (-1 なし) </summary>
    public int eventMsg_;
    /// <summary> 最後に実行するスクリプト (AppData.ExecuteScript) </summary>
    public int[][] script_;
    /// <summary> 鳴らす効果音 (AppData.SE の番号、-1 なし) </summary>
    public int se_;

    public int state_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      talks_ = sa.GetIntArray();
      eventMsg_ = sa.GetInt();
      script_ = sa.GetIntDoubleArray();
      se_ = sa.GetInt();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    override public void NewGame() {
      state_ = STATE_UNDONE;
      }

    override public void Serialize( java.io.OutputStream stream ) {
      kairo.unity.util.StreamUtil.WriteInt( stream, state_ );
      }

    override public void Deserialize( java.io.InputStream stream ) {
      state_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      }
    }

  }
