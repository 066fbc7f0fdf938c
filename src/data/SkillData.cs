/*
 * Defines a skill: its type, targets, a value range eased by level, and explain text. Static
 * helpers build the effect label and the before/after change text. GetEffectText reads targets_
 * according to type_: a chip model id, a cost type, an attribute with a parameter, a car type, or
 * a generation with a gender. GetEffectChangeText shows values as distances from a per-type base
 * rate. noneSkill is a shared placeholder with id -1 and no targets.
 */
using main;

namespace data {

  public class SkillData : BaseData {

    public const int TYPE_NONE = 0;
    public const int TYPE_RESEARCH_SPEED_UP = 1;
    public const int TYPE_WICKET_SPEED_UP = 2;
    public const int TYPE_MOBILE_EQUIPMENT_SPEED_UP = 3;
    public const int TYPE_DELAY_RATE_DOWN = 4;
    public const int TYPE_MOVE_SPEED_UP = 5;
    public const int TYPE_MOVE_AREA_UP = 6;
    public const int TYPE_CHANGE_ROUTE = 7;
    public const int TYPE_SATISFACTION_UP = 8;
    public const int TYPE_COST_DOWN = 9;
    public const int TYPE_CHIP_MODEL_PARAM_UP = 10;
    public const int TYPE_CAR_SPEED_UP = 11;
    public const int TYPE_CAR_CAPACITY_UP = 12;
    public const int TYPE_CAR_LEVEL_UP = 13;
    public const int TYPE_END = 14;

    /// <summary>
    /// Filled in the static constructor with 14 formats, one per type from TYPE_NONE to
    /// TYPE_CAR_LEVEL_UP, indexed by type_.
    /// </summary>
    static public readonly string[] EFFECT_CHANGE_FORMATS;

    /// <summary>
    /// Subtracted from values in GetEffectChangeText. It is 100 for most types and 0 for none,
    /// delay rate, route change, chip parameter and car level.
    /// </summary>
    static public readonly int[] BASE_RATES = {
      0, 100, 100, 100, 0, 100, 100, 0, 100, 100, 0, 100, 100, 0
      };

    /// <summary>
    /// Field initializers run before the static constructor body, so this object exists when that
    /// body fills in its fields.
    /// </summary>
    static public readonly SkillData noneSkill = new SkillData();

    public string name_;
    public int type_;
    public int[] targets_;
    int valueMin_;
    int valueMax_;
    public int levelMax_;
    public int levelUpRate_;
    public string explain_;

    static SkillData() {
      EFFECT_CHANGE_FORMATS = new string[] {
        string.Empty,
        "<0>%UP→<1>%UP",
        "<0>%UP→<1>%UP",
        "<0>%UP→<1>%UP",
        "<0>%down→<1>%down",
        "<0>%UP→<1>%UP",
        "<0>%UP→<1>%UP",
        "<0>%UP→<1>%UP",
        "<0>%UP→<1>%UP",
        "<0>%down→<1>%down",
        "<0>%UP→<1>%UP",
        "<0>%UP→<1>%UP",
        "<0>%UP→<1>%UP",
        "<0>→<1>"
        };

      noneSkill.id_ = -1;
      noneSkill.name_ = "无";
      noneSkill.type_ = TYPE_NONE;
      // An empty array; GetEffectText returns before reading targets_ for TYPE_NONE, so this is
      // not indexed there.
      noneSkill.targets_ = new int[0];
      noneSkill.valueMin_ = 0;
      noneSkill.valueMax_ = 0;
      noneSkill.levelMax_ = 0;
      noneSkill.share_ = false;
      }

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      targets_ = sa.GetIntArray();
      valueMin_ = sa.GetInt();
      valueMax_ = sa.GetInt();
      levelMax_ = sa.GetInt();
      levelUpRate_ = sa.GetInt();
      explain_ = sa.GetString();
      share_ = sa.GetBool();
      }

    /// <summary>
    /// Level 1 maps to step 0 and levelMax_ to the last step of levelMax_-1 in Graph.Easing.
    /// </summary>
    public int GetValue( int level ) {
      return kairo.unity.graph.Graph.Easing( valueMin_, valueMax_, levelMax_ - 1, level - 1 );
      }

    static public string GetEffectText( SkillData skill ) {
      switch( skill.type_ ) {
        case TYPE_NONE:
          return string.Empty;

        case TYPE_RESEARCH_SPEED_UP:
          return "研究速度";

        case TYPE_WICKET_SPEED_UP:
          return "检票速度";

        case TYPE_MOBILE_EQUIPMENT_SPEED_UP:
          // targets_[0] is used as an index into apdat_.chipModels_.
          int chipModelId = skill.targets_[0];
          return apdat_.chipModels_[chipModelId].name_ + main.AppData.LT( "速度" );

        case TYPE_DELAY_RATE_DOWN:
          return "研究延迟率";

        case TYPE_MOVE_SPEED_UP:
          string speedGenerationStr = GetGenerationAndGenderStr( skill );
          return speedGenerationStr + " " + main.AppData.LT( "速度" );

        case TYPE_MOVE_AREA_UP:
          string areaUpGenerationStr = GetGenerationAndGenderStr( skill );
          return areaUpGenerationStr + " " + main.AppData.LT( "体力&所持金" );

        case TYPE_CHANGE_ROUTE:
          string changeRouteGenerationStr = GetGenerationAndGenderStr( skill );
          return changeRouteGenerationStr + " " + main.AppData.LT( "买票" );

        case TYPE_SATISFACTION_UP:
          string satisfactionGenerationStr = GetGenerationAndGenderStr( skill );
          return satisfactionGenerationStr + " " + main.AppData.LT( "满足" );

        case TYPE_COST_DOWN:
          // targets_[0] indexes main.Game.COST_NAMES.
          int costType = skill.targets_[0];
          return main.Game.COST_NAMES[costType] + " " + main.AppData.LT( "费用" );

        case TYPE_CHIP_MODEL_PARAM_UP:
          int attribute = skill.targets_[0];
          int param = skill.targets_[1];
          string attributeStr;
          // An attribute of -1 means every attribute; any other value indexes
          // AppData.AttributeStrs, and targets_[1] indexes ChipModel.PARAM_NAMES.
          if( attribute == -1 )
            attributeStr = "全部";
          else
            attributeStr = main.AppData.AttributeStrs[attribute];
          return main.AppData.LT( attributeStr ) + main.AppData.LT( "设施" ) + " " + main.AppData.LT( ChipModel.PARAM_NAMES[param] );

        case TYPE_CAR_SPEED_UP:
          int carTypeSpeed = skill.targets_[0];
          // targets_[0] indexes CarModel.TYPE_NAMES, so it must be in the 0 to 7 range.
          return main.AppData.LT( "<0>系车辆", CarModel.TYPE_NAMES[carTypeSpeed] ) + main.AppData.LT( "速度" );

        case TYPE_CAR_CAPACITY_UP:
          int carTypeCapacity = skill.targets_[0];
          return main.AppData.LT( "<0>系车辆", CarModel.TYPE_NAMES[carTypeCapacity] ) + main.AppData.LT( "定员数" );

        case TYPE_CAR_LEVEL_UP:
          int carTypeLevel = skill.targets_[0];
          return main.AppData.LT( "<0>系车辆", CarModel.TYPE_NAMES[carTypeLevel] ) + main.AppData.LT( "LVUP" );

        default:
          return string.Empty;
        }
      }

    /// <summary>
    /// -1 in one slot drops that part. The gender check comes first, so with gender -1 the
    /// generation must be a valid index. With both set the result reads as "generation/gender",
    /// each passed through LT.
    /// </summary>
    static private string GetGenerationAndGenderStr( SkillData skill ) {
      int generation = skill.targets_[0];
      int gender = skill.targets_[1];

      if( gender == -1 )
        return Character.GENERATION_STRS[generation];

      if( generation == -1 )
        return Character.GENDER_STRS[gender];

      return main.AppData.LT( Character.GENERATION_STRS[generation] ) + "/" + main.AppData.LT( Character.GENDER_STRS[gender] );
      }

    /// <summary>
    /// Each value becomes its distance from the base rate. For example, a cost-down skill with base
    /// 100 going from 90 to 80 gives 10 and 20. A chip-parameter skill on PARAM_TURNOVER uses base
    /// 100 instead of 0.
    /// </summary>
    static public string GetEffectChangeText( SkillData skill, int oldValue, int newValue ) {
      int type = skill.type_;
      int baseRate = BASE_RATES[type];

      if( ( type == TYPE_CHIP_MODEL_PARAM_UP ) && ( skill.targets_[1] == ChipModel.PARAM_TURNOVER ) )
        baseRate = 100;

      oldValue = System.Math.Abs( oldValue - baseRate );
      newValue = System.Math.Abs( newValue - baseRate );

      // The two numbers are joined by a tab into one argument for AppData.LT.
      return main.AppData.LT( EFFECT_CHANGE_FORMATS[type], oldValue + "\t" + newValue );
      }
    }

  }
