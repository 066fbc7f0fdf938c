/*
 * Holds one person's table row together with their per-game progress. Money, HP, property and
 * salary each come from a two-value pair in the row, passed to Graph.Easing with the current
 * level's position, so they change with level. LevelUp raises the level one step but stops at
 * levelMax_ and at levelLimit_, and UnlockLevel moves that limit up by LEVEL_LOCK_STEP. State,
 * level, experience and the limit are saved as shared data, and the remaining progress is saved
 * per slot.
 */
using kairo.unity.graph;
using kairo.unity.util;

namespace data {

  /// <summary>
  /// 登場人物。type_ 0 は職員など、1 は客、2 は研究員。
  /// 客はレベルが上がると所持金・体力・財産が増え、LEVEL_LOCK_STEP ごとにレベル上限で止まる (UnlockLevel で解除)。
  /// researcherCharaId_ が -1 でない客は、見つかると研究員 (その id の人物) として雇える。
  /// </summary>
  public class Character : BaseData {

    public const int TYPE_STAFF = 0;
    public const int TYPE_CUSTOMER = 1;
    public const int TYPE_RESEARCHER = 2;

    public const int FLAG_INIT_FIND = 1;

    public const int STATE_UNFOUND = 0;
    public const int STATE_FOUND = 1;
    /// <summary> 研究員を辞めた (もう雇えない) </summary>
    public const int STATE_LEFT = 2;

    public const int LEVEL_LOCK_STEP = 10;

    static public readonly string[] GENERATION_STRS = { "学生", "成人", "老人", "贵宾" };
    static public readonly string[] GENDER_STRS = { "男性", "女性" };

    public string name_;
    public int type_;
    public int generation_;
    public int gender_;
    public int attribute_;
    public int season_;
    public int imgId_;
    public string text_;
    public int levelMax_;
    int expBase_;
    int[] money_;
    int[] hp_;
    int[] property_;
    int satisfactionToExp_;
    public int charaEvent_;
    public int[] talks_;
    public int researcherCharaId_;
    public int recruitCost_;
    int[] salary_;
    int skill_;

    public int state_;
    public int level_;
    public int exp_;
    /// <summary>
    /// Level cap that LevelUp stops at until UnlockLevel raises it; NewGame starts it at
    /// LEVEL_LOCK_STEP.
    /// </summary>
    int levelLimit_;
    /// <summary>
    /// Added on top of the level-based property in GetProperty; saved per slot.
    /// </summary>
    int extraProperty_;
    public bool isResidents_;
    public bool newEmploy_;
    public int getDownNumYearly_;
    public int enterNumYearly_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      generation_ = sa.GetInt();
      gender_ = sa.GetInt();
      attribute_ = sa.GetInt();
      season_ = sa.GetInt();
      imgId_ = sa.GetInt();
      text_ = sa.GetString();
      levelMax_ = sa.GetInt();
      expBase_ = sa.GetInt();
      money_ = sa.GetIntArray();
      hp_ = sa.GetIntArray();
      property_ = sa.GetIntArray();
      satisfactionToExp_ = sa.GetInt();
      charaEvent_ = sa.GetInt();
      talks_ = sa.GetIntArray();
      researcherCharaId_ = sa.GetInt();
      recruitCost_ = sa.GetInt();
      salary_ = sa.GetIntArray();
      skill_ = sa.GetInt();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    override public void NewGame() {
      state_ = STATE_UNFOUND;
      level_ = 1;
      exp_ = 0;
      levelLimit_ = LEVEL_LOCK_STEP;
      extraProperty_ = 0;
      isResidents_ = false;
      newEmploy_ = false;
      getDownNumYearly_ = 0;
      enterNumYearly_ = 0;

      // State was just reset to unfound, so going through ChangeState here also raises new_ for
      // characters flagged as found from the start.
      if( Check( FLAG_INIT_FIND ) )
        ChangeState( STATE_FOUND );
      }

    public void ChangeState( int state ) {
      // new_ is raised only on the unfound-to-found step; setting LEFT or setting FOUND again
      // leaves it as it is.
      if( ( state_ == STATE_UNFOUND ) && ( state == STATE_FOUND ) )
        new_ = true;

      state_ = state;
      }

    int LevelEasing( int[] range ) {
      // The level is passed as a zero-based position out of levelMax_ - 1. For example, with
      // levelMax_ 30, level 1 gives 0 of 29 and level 30 gives 29 of 29.
      return Graph.Easing( range[0], range[1], levelMax_ - 1, level_ - 1 );
      }

    /// <summary> 所持金 (円) </summary>
    public int GetMoney() { return LevelEasing( money_ ); }

    /// <summary> 体力 </summary>
    public int GetHp() { return LevelEasing( hp_ ); }

    /// <summary> 財産 (万) </summary>
    public int GetProperty() { return LevelEasing( property_ ) + extraProperty_; }

    public void AddExtraProperty( int value ) {
      extraProperty_ += value;
      }

    /// <summary> この満足度を超えると経験値になる </summary>
    public int GetSatisfactionToExp() { return satisfactionToExp_; }

    /// <summary> 次のレベルまでの経験値 </summary>
    public int GetLevelExp() { return expBase_ * level_; }

    public int GetExpRate() {
      if( IsMaxLevel() )
        return 100;

      // Example: expBase_ 20 and level_ 3 give 60 needed, so exp_ 45 gives 75. Clamp holds the
      // result at 100 when exp_ exceeds the need.
      return main.AppData.Clamp( exp_ * 100 / GetLevelExp(), 0, 100 );
      }

    public bool IsMaxLevel() { return level_ >= levelMax_; }

    /// <summary> レベル上限で止まっている </summary>
    public bool IsLevelLocked() { return !IsMaxLevel() && ( level_ >= levelLimit_ ); }

    /// <summary> 解除した後のレベル上限 </summary>
    public int GetNextLockLevel() { return System.Math.Min( levelLimit_ + LEVEL_LOCK_STEP, levelMax_ ); }

    /// <summary> レベル level の上限を解除するポイント </summary>
    static public int GetLevelUnlockCost( int level ) {
      // Integer division steps the cost every ten levels: level 9 gives 100, while levels 10 to 19
      // give 200.
      return ( level / LEVEL_LOCK_STEP + 1 ) * 100;
      }

    public void UnlockLevel() {
      // Example: with levelMax_ 25, a limit of 10 becomes 20, then 25, and stays at 25.
      levelLimit_ = GetNextLockLevel();
      }

    /// <summary>
    /// レベルを1つ上げる。popup なら AppData.customerLevelUpPopupBuffer_ に {id, level} を積み、
    /// execEvent ならそのレベルの CharaEventData のイベントを起こす。
    /// </summary>
    public void LevelUp( bool popup, bool execEvent ) {
      // A refused level-up returns without touching exp_, so experience stays as it is.
      if( IsMaxLevel() || IsLevelLocked() )
        return;

      level_++;
      // Leftover experience is dropped; the new level starts from 0.
      exp_ = 0;

      // The entry carries the level just reached, not the old one.
      if( popup )
        apdat_.customerLevelUpPopupBuffer_.Add( new int[] { id_, level_ } );

      // ExecEvent runs only the script step whose EVENT_LEVELS entry equals this new level.
      if( execEvent )
        CharaEventData.ExecEvent( level_, charaEvent_, id_ );
      }

    /// <summary> 研究員として雇える客 </summary>
    public bool IsRecruit() {
      // Unfound and left characters are excluded, as are those with no researcher id.
      return ( researcherCharaId_ != -1 ) && ( state_ == STATE_FOUND );
      }

    public int GetSalaryMin() { return salary_[0]; }

    /// <summary> 今のレベルの給料 (万) </summary>
    public int GetSalary() { return LevelEasing( salary_ ); }

    public SkillData GetSkill() {
      // A negative skill_ means no skill, so the shared noneSkill is returned instead of indexing
      // skillData_.
      if( skill_ < 0 )
        return SkillData.noneSkill;

      return apdat_.skillData_[skill_];
      }

    /// <summary>
    /// Per-slot fields; the write order must match Deserialize exactly.
    /// </summary>
    override public void Serialize( java.io.OutputStream stream ) {
      StreamUtil.WriteBoolean( stream, new_ );
      StreamUtil.WriteInt( stream, extraProperty_ );
      StreamUtil.WriteBoolean( stream, isResidents_ );
      StreamUtil.WriteBoolean( stream, newEmploy_ );
      StreamUtil.WriteInt( stream, getDownNumYearly_ );
      StreamUtil.WriteInt( stream, enterNumYearly_ );
      }

    override public void Deserialize( java.io.InputStream stream ) {
      new_ = StreamUtil.ReadBoolean( stream );
      extraProperty_ = StreamUtil.ReadInt( stream );
      isResidents_ = StreamUtil.ReadBoolean( stream );
      newEmploy_ = StreamUtil.ReadBoolean( stream );
      getDownNumYearly_ = StreamUtil.ReadInt( stream );
      enterNumYearly_ = StreamUtil.ReadInt( stream );
      }

    /// <summary>
    /// State, level, experience and the cap are shared across all slots, so this progress carries
    /// between them while extraProperty_ does not.
    /// </summary>
    override public void SerializeShare( java.io.OutputStream stream ) {
      StreamUtil.WriteInt( stream, state_ );
      StreamUtil.WriteInt( stream, level_ );
      StreamUtil.WriteInt( stream, exp_ );
      StreamUtil.WriteInt( stream, levelLimit_ );
      }

    override public void DeserializeShare( java.io.InputStream stream ) {
      state_ = StreamUtil.ReadInt( stream );
      level_ = StreamUtil.ReadInt( stream );
      exp_ = StreamUtil.ReadInt( stream );
      levelLimit_ = StreamUtil.ReadInt( stream );
      }
    }

  }
