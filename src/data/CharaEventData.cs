namespace data {

  /// <summary>
  /// 客がレベル EVENT_LEVELS[i] に上がったときのイベント。script_[i] が空ならその段は無い。
  /// </summary>
  public class CharaEventData : BaseData {

    static public readonly int[] EVENT_LEVELS = { 3, 5, 10, 15, 20, 25, 30 };

    public string[] texts_;
    public int[][] script_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      texts_ = sa.GetStringArray();
      script_ = sa.GetIntDoubleArray();
      }

    /// <summary> 段 index のイベントの説明 </summary>
    public string GetEventText( int index ) {
      return texts_[index];
      }

    /// <summary> キャラ charaIndex (イベント charaEventId) がレベル level に上がった: その段のスクリプトを実行する </summary>
    static public void ExecEvent( int level, int charaEventId, int charaIndex ) {
      CharaEventData data = apdat_.charaEventData_[charaEventId];
      for( int i = 0; i < data.script_.Length; i++ ) {
        if( ( EVENT_LEVELS[i] == level ) && ( data.script_[i].Length > 0 ) )
          apdat_.ExecuteScript( data.script_[i], charaIndex, -1, string.Empty, -1 );
        }
      }
    }

  }
