// Tests of the data tables as the boot loads them from the shipped archive (store 1, record 0):
// every table of scr.inf, each Load reading its row's columns in the documented order, the
// special chips BootForm looks up, and the ids the rows name pointing at rows that exist.
using System;
using System.Collections;
using System.Linq;
using Xunit;
using data;
using ext.util;
using kairo.unity.util;
using main;

namespace tests {
	/// <summary>
	/// Each test boots to the title through Harness first. It then compares what AppData holds with
	/// the archive read straight from the record store, so a table the boot skipped, misread or
	/// placed at the wrong index fails here.
	/// </summary>
	public class DataTests {
		private static AppData Apdat => Harness.Apdat;

		/// <summary>The table classes in BootForm's order (scr.inf names their files in this order).</summary>
		private static readonly Type[] TABLES = {
			typeof(ChipModel), typeof(MapData), typeof(EventMessage), typeof(Talk), typeof(News), typeof(Manual),
			typeof(ItemData), typeof(Character), typeof(CharaEventData), typeof(MailData), typeof(CarModel),
			typeof(EventData), typeof(RouteData), typeof(ResearchData), typeof(AffinityData), typeof(MapGroup),
			typeof(TraderData), typeof(SkillData), typeof(RankingData), typeof(PopEventData), typeof(MissionData),
			typeof(SeasonBonusData), typeof(SeasonEventData), typeof(MapTextData), typeof(TutorialData)
		};

		/// <summary>The fields each Load fills, one a column in the order of the table files ("-" = a column skipped).</summary>
		private static readonly string[] COLUMNS = {
			"id_ name_ type_ category_ seb_ sebLight_ visitMotion_ sizeWidth_ sizeHeight_ height_ attribute_ attributeValue_ levelMax_ levelTermChara_ levelTermRate_ explain_ cost_ useCost_ hpRecovery_ moneyRecovery_ price_ params_ farePointMin_ farePointMax_ seasonBonus_ buildWait_ capacity_ maxQueue_ minStayWait_ maxStayWait_ speedRate_ firstStock_ buildMax_ addNumLevelInterval_ rewardType_ rewardMax_ rewardItemRank_ traderType_ goodLocation_ aroundParams_ flag_ share_",
			"id_ name_ stationName_ imgId_ population_ bottomFloor_ topFloor_ width_ height_ floorStates_ floorFrames_ chips_ areas_ buildings_ expandCost_ addAreaCost_ addFloorCost_ pinchScaleMin_ carNumMax_ rankingBonusCar_ restartCostBilling_ mapTexts_ openTerm_ flag_ share_",
			"id_ type_ title_ text_ isFullScreen_",
			"id_ charaIndex_ text_",
			"id_ title_ text_",
			"id_ text_",
			"id_ name_ category_ type_ icon_ explain_ currency_ price_ num_ value_ exp_ attribute_ shopType_ dayOfWeek_ paramQualityRate_ paramStock_ paramChargeRate_ paramRentRate_ time_ firstStock_ flag_ share_",
			"id_ name_ type_ generation_ gender_ attribute_ season_ imgId_ text_ levelMax_ expBase_ money_ hp_ property_ satisfactionToExp_ charaEvent_ talks_ researcherCharaId_ recruitCost_ salary_ skill_ flag_ share_",
			"id_ texts_ script_",
			"id_ name_ type_ category_ chara_ script_ text_ popup_ flag_ share_",
			"id_ type_ name_ seb_ imgBody_ imgLight_ intervalFrame_ speedMin_ speedMax_ capacityMin_ capacityMax_ levelMin_ levelMax_ farePointMin_ farePointMax_ customerAffinity_ price_ firstStock_ overwriteImg_ doorOffsets_ iconU_ iconV_ flag_ share_",
			"id_ talks_ eventMsg_ script_ se_ flag_ share_",
			"id_ name_ - cost_ population_ perfectBuildNum_ perfectQualityAve_ rank_ intervalFrame_ initialFare_ fareMax_ firstTrainHour_ lastTrainHour_ customerRates_ attributes_ foundRoutePoints_ flag_ share_",
			"id_ name_ type_ dataId_ num_ text_ charaImg_ chara_ currency_ cost_ periodHour_ termScript_ unlockId_ unlockCost_ delayedMail_ bigSuccessMail_ successMail_ bigSuccessRatio_ delayRatio_ delayPeriodHour_ bonusValues_ reinforcesEntrance_ results_ flag_ share_",
			"id_ chipModel1_ chipModel2_ effectType_ values_",
			"id_ name_ maps_",
			"id_ name_ rank_ type_ chara_ params_ townLevel_ chipQuality_ explain_ share_",
			"id_ name_ type_ targets_ valueMin_ valueMax_ levelMax_ levelUpRate_ explain_ share_",
			"id_ name_ rankPoint_ prize_ items_ coin_ point_ share_",
			"id_ level_ population_ flag_ share_",
			"id_ day_ type_ target_ valueMin_ valueMax_ rewardType_ rewardMin_ rewardMax_",
			"id_ season_ type_ value_ effectLimit_",
			"id_ name_ type_ month_ costType_ costMin_ costMax_ targetGeneration_ targetGender_ numMin_ numMax_ basisAttribute_ basisAttributeValueMin_ basisAttributeValueMax_ specialChara_ explain_ flag_",
			"id_ charaImg_ name_ text_ termYears_",
			"id_ text_ targetType_ targetMenu_ termType_ termValue_"
		};

		/// <summary>The lines of a file of the shipped archive, as BootForm reads them.</summary>
		private static string[] Archive(string name) {
			// A new JarInflater is built over a fresh read of the record on every call, so no
			// reader position carries from one file to the next. The same StringUtil call and flag
			// keep these lines identical to the ones the boot parsed.
			return StringUtil.LoadStringArray(new JarInflater(RecordStore.ReadRecord(1, 0)), name, true);
		}

		/// <summary>
		/// The arrays come back in TABLES order, so index k names the same table in TABLES,
		/// COLUMNS, this list and the k-th line of scr.inf. A table added to one of them must go in
		/// at the same position in all four, or every later comparison pairs the wrong file with
		/// the wrong array.
		/// </summary>
		private static BaseData[][] Loaded() {
			AppData a = Apdat;
			return new BaseData[][] {
				a.chipModels_, a.mapList_, a.eventMsgs_, a.talks_, a.news_, a.manuals_, a.itemData_, a.characters_,
				a.charaEventData_, a.mailData_, a.carModels_, a.eventData_, a.routeData_, a.researchData_, a.affinityData_,
				a.mapGroup_, a.traders_, a.skillData_, a.rankingData_, a.popEventData_, a.missionData_, a.seasonBonusData_,
				a.seasonEventData_, a.mapTextData_, a.tutorialData_
			};
		}

		/// <summary>A column or a loaded value written as the table files write it.</summary>
		private static string Cell(object v) {
			// The cases are tried top to bottom. A string is also IEnumerable, so its case must
			// stay above the IEnumerable one or it would come out as characters joined by commas.
			// Likewise int[][][] and int[][] must match before the general case:
			// new[]{new[]{1,2},new[]{3}} gives "1,2/3", and two such planes are joined with "|".
			switch (v) {
				case null: return string.Empty;
				// A newline or tab in a loaded text becomes the two-character escape, the form a
				// one-line tab-separated row holds it in, so a loaded text compares equal to its
				// column.
				case string s: return s.Replace("\n", "\\n").Replace("\t", "\\t");
				// Flags compare as the digits the files use: true gives "1".
				case bool b: return b ? "1" : "0";
				case int[][][] a3: return string.Join("|", a3.Select(Cell));
				case int[][] a2: return string.Join("/", a2.Select(Cell));
				case IEnumerable e: return string.Join(",", e.Cast<object>().Select(Cell));
				// Numbers fall through to ToString with no grouping, e.g. -1 gives "-1" and 12000
				// gives "12000".
				default: return v.ToString();
			}
		}

		[Fact]
		public void BootLoadsEveryTableOfTheArchive() {
			Harness.BootToTitle();
			// scr.inf lists one table file per line; its line count must equal TABLES.Length so
			// that line k pairs with TABLES[k].
			string[] files = Archive("scr.inf");
			Assert.Equal(TABLES.Length, files.Length);
			BaseData[][] loaded = Loaded();
			for (int k = 0; k < files.Length; k++) {
				// The first tab-separated column of every line is parsed as the row id; a
				// non-numeric or empty first column makes int.Parse throw and fails the test. Both
				// id lists are sorted, so file order doesn't matter, while a duplicated id still
				// counts twice.
				int[] ids = Archive(files[k]).Select(l => int.Parse(l.Split('\t')[0])).OrderBy(i => i).ToArray();
				Assert.True(ids.Length > 0, files[k] + " has no rows");
				// Null slots are gaps the loaded array keeps for ids no row uses; only the filled
				// slots are checked for type and id.
				BaseData[] rows = loaded[k].Where(r => r != null).ToArray();
				Assert.All(rows, r => Assert.IsType(TABLES[k], r));
				// Equal sorted sequences mean no row was dropped, added or loaded under another
				// id.
				Assert.Equal(ids, rows.Select(r => r.id_).OrderBy(i => i));
				// the code looks rows up by id: each row sits at its id
				for (int i = 0; i < loaded[k].Length; i++) {
					// A null slot passes; a filled slot must hold the row whose id equals its
					// index, e.g. talks_[12].id_ == 12, which the plain table[id] lookups in the
					// last test rely on.
					Assert.True(loaded[k][i] == null || loaded[k][i].id_ == i, files[k] + " row " + i);
				}
			}
		}

		[Fact]
		public void EachLoadReadsItsRowsColumnsInOrder() {
			Harness.BootToTitle();
			string[] files = Archive("scr.inf");
			for (int k = 0; k < TABLES.Length; k++) {
				// COLUMNS[k] is split on single spaces into the field names Load fills for
				// TABLES[k], one per column of files[k].
				string[] fields = COLUMNS[k].Split(' ');
				foreach (string line in Archive(files[k])) {
					string[] cols = line.Split('\t');
					// The count check comes first: with more or fewer columns than fields, the
					// per-column index below would pair each column with the wrong field.
					Assert.True(fields.Length == cols.Length, files[k] + ": " + cols.Length + " columns, Load reads " + fields.Length + ": " + line);
					// A fresh instance per line, so a value left from an earlier row can't pass
					// for this one's; Activator needs a public parameterless constructor on each
					// table class.
					var row = (BaseData)Activator.CreateInstance(TABLES[k]);
					// Load is given just this one line, so a column read twice or skipped shifts
					// every later field and shows up in the comparison below.
					row.Load(new StringArrayStream(line));
					for (int i = 0; i < fields.Length; i++) {
						// A "-" (RouteData's third column) is read past by Load and kept in no
						// field, so there is nothing to compare.
						if (fields[i] == "-") {
							continue;
						}
						// Public and non-public instance fields are both searched, so a private
						// field is found too; a misspelt name in COLUMNS leaves f null and
						// GetValue throws, failing the test.
						var f = TABLES[k].GetField(fields[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
						// Spaces are removed from the column because Cell joins values with none,
						// e.g. a column "1, 2" is compared as "1,2".
						string col = cols[i].Replace(" ", string.Empty);
						string got = Cell(f.GetValue(row));
						// An empty column also matches a loaded "0", the default a number field
						// keeps when the column gives nothing. Any other mismatch names the file,
						// the row id, the column index and the field.
						Assert.True(col == got || (col.Length == 0 && got == "0"), files[k] + " id " + cols[0] + " column " + i + " " + fields[i] + ": '" + got + "' for '" + cols[i] + "'");
					}
				}
			}
		}

		[Fact]
		public void BootFindsEachSpecialChip() {
			Harness.BootToTitle();
			// Null slots are dropped first so the predicates below only see loaded chips.
			ChipModel[] chips = Apdat.chipModels_.Where(c => c != null).ToArray();
			// The whole list of matching ids is compared with a one-element array, so both zero
			// matches and two matches fail, and the one match must be the id AppData stored.
			void Only(int found, Func<ChipModel, bool> kind) {
				int[] of = chips.Where(kind).Select(c => c.id_).ToArray();
				Assert.Equal(new[] { found }, of);
			}
			// Two kinds are picked by type_ (11 and 7) and four by a flag bit tested with Check
			// (0x40, 0x80, 0x4000, 0x8000), each paired with the AppData field that must name that
			// chip.
			Only(Apdat.hideChip_, c => c.type_ == 11);
			Only(Apdat.wildChip_, c => c.Check(0x40));
			Only(Apdat.expandableChip_, c => c.Check(0x80));
			Only(Apdat.floorChip_, c => c.type_ == 7);
			Only(Apdat.atriumChip_, c => c.Check(0x4000));
			Only(Apdat.destructChip_, c => c.Check(0x8000));
			// Six distinct ids above 0 means no two fields share a chip and none is 0 or negative;
			// e.g. a field left at 0 drops the count to 5.
			Assert.Equal(6, new[] { Apdat.hideChip_, Apdat.wildChip_, Apdat.expandableChip_, Apdat.floorChip_, Apdat.atriumChip_, Apdat.destructChip_ }.Distinct().Count(id => id > 0));
		}

		/// <summary>The table a script opcode's first argument names (decisions.md, Script.Type), else null.</summary>
		private static BaseData[] ScriptTarget(int op) {
			AppData a = Apdat;
			// Some opcodes share a table, e.g. 6 and 9 both name carModels_ and 11, 28 and 29 all
			// name researchData_.
			switch (op) {
				case 1: return a.talks_;
				case 2: return a.eventMsgs_;
				case 6: case 9: return a.carModels_;
				case 7: case 8: return a.chipModels_;
				case 10: return a.routeData_;
				case 11: case 28: case 29: return a.researchData_;
				case 12: case 27: return a.characters_;
				case 15: case 20: return a.itemData_;
				case 16: return a.mailData_;
				case 17: return a.news_;
				case 21: return a.tutorialData_;
			}
			// An opcode not listed gets null, and Scripts then skips its arguments unchecked.
			return null;
		}

		[Fact]
		public void EveryIdARowNamesHasItsRow() {
			Harness.BootToTitle();
			AppData a = Apdat;
			// An id passes only when it lies inside the array and its slot holds a row. -1 fails,
			// so callers with optional ids check >= 0 themselves first.
			void Has(BaseData[] table, int id, string who) {
				Assert.True(id >= 0 && id < table.Length && table[id] != null, who + " names a missing row " + id);
			}
			// Each script is an int array: element 0 is the opcode and element 1 the id checked.
			// Scripts of one element, and those whose opcode ScriptTarget doesn't know, are
			// skipped.
			void Scripts(int[][] scripts, string who) {
				foreach (int[] s in scripts.Where(s => s.Length > 1 && ScriptTarget(s[0]) != null)) {
					Has(ScriptTarget(s[0]), s[1], who + " script " + string.Join(",", s));
				}
			}
			foreach (EventData e in a.eventData_.Where(e => e != null)) {
				foreach (int t in e.talks_) Has(a.talks_, t, "event " + e.id_);
				// A negative eventMsg_ is skipped; any other value must name a row of eventMsgs_.
				if (e.eventMsg_ >= 0) Has(a.eventMsgs_, e.eventMsg_, "event " + e.id_);
				Scripts(e.script_, "event " + e.id_);
			}
			foreach (Talk t in a.talks_) Has(a.characters_, t.charaIndex_, "talk " + t.id_);
			foreach (Character c in a.characters_) {
				// As with events, only a non-negative charaEvent_ is looked up.
				if (c.charaEvent_ >= 0) Has(a.charaEventData_, c.charaEvent_, "character " + c.id_);
				foreach (int t in c.talks_) Has(a.talks_, t, "character " + c.id_);
			}
			foreach (CharaEventData c in a.charaEventData_) Scripts(c.script_, "chara event " + c.id_);
			foreach (MailData m in a.mailData_) Scripts(m.script_, "mail " + m.id_);
			foreach (ResearchData r in a.researchData_) {
				// dataId_ is checked against carModels_ or chipModels_ depending on type_; other
				// research types carry no id checked here. All three mail ids are required, with
				// no negative exception.
				if (r.type_ == ResearchData.TYPE_CAR) Has(a.carModels_, r.dataId_, "research " + r.id_);
				if (r.type_ == ResearchData.TYPE_BUILDING) Has(a.chipModels_, r.dataId_, "research " + r.id_);
				foreach (int m in new[] { r.delayedMail_, r.bigSuccessMail_, r.successMail_ }) Has(a.mailData_, m, "research " + r.id_);
			}
			foreach (MapData m in a.mapList_) {
				foreach (int t in m.mapTexts_) Has(a.mapTextData_, t, "map " + m.id_);
				// Only the first element of each building entry is checked, as a chip id.
				foreach (int[] b in m.buildings_) Has(a.chipModels_, b[0], "map " + m.id_ + " building");
				// chips_ is flattened over its floors and rows. Cells of 0 are skipped, and the
				// rest are reduced mod 1000 before the lookup, e.g. a cell of 2035 must find chip
				// 35.
				foreach (int c in m.chips_.SelectMany(f => f).SelectMany(r => r).Where(c => c != 0)) Has(a.chipModels_, c % 1000, "map " + m.id_ + " chip");
			}
			foreach (MapGroup g in a.mapGroup_) foreach (int m in g.maps_) Has(a.mapList_, m, "map group " + g.id_);
			// Both chips of an affinity pair must exist.
			foreach (AffinityData f in a.affinityData_) { Has(a.chipModels_, f.chipModel1_, "affinity " + f.id_); Has(a.chipModels_, f.chipModel2_, "affinity " + f.id_); }
			foreach (TraderData t in a.traders_) Has(a.characters_, t.chara_, "trader " + t.id_);
			foreach (RankingData r in a.rankingData_) foreach (int i in r.items_) Has(a.itemData_, i, "ranking " + r.id_);
			// per-map columns have one value a map; months run 0-11
			Assert.All(a.popEventData_, p => Assert.Equal(a.mapList_.Length, p.population_.Length));
			Assert.All(a.routeData_, r => Assert.Equal(a.mapList_.Length, r.foundRoutePoints_.Length));
			// InRange includes both ends, so 0 and 11 pass and 12 fails.
			Assert.All(a.seasonEventData_, s => Assert.InRange(s.month_, 0, 11));
		}
	}
}
