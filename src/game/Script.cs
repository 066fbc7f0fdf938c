/*
 * スクリプト: a script is int[] {Script.Type, args...}, a list of them int[][] (event, mail and
 * research-term scripts). AppData.ExecuteScript runs them; the research terms (TownLevel,
 * ItemTypeNum, ItemNum) are tested by ResearchManager.
 */
namespace game
{
	public static class Script
	{
		public enum Type
		{
			None = 0,
			/// <summary> {talkId} </summary>
			Talk = 1,
			/// <summary> {eventMsgId} </summary>
			Event = 2,
			/// <summary> {万} </summary>
			Money = 3,
			/// <summary> {n} </summary>
			Coin = 4,
			/// <summary> {n} </summary>
			Point = 5,
			/// <summary> {carModelId, n} </summary>
			Car = 6,
			/// <summary> {chipModelId, n} </summary>
			Chip = 7,
			/// <summary> {chipModelId} </summary>
			FindChip = 8,
			/// <summary> {carModelId} </summary>
			FindCar = 9,
			/// <summary> {routeId} </summary>
			FindRoute = 10,
			/// <summary> {researchId} </summary>
			FindResearch = 11,
			/// <summary> {charaId} </summary>
			FindCharacter = 12,
			/// <summary> {n} </summary>
			Population = 13,
			/// <summary> {n} </summary>
			RoutePoint = 14,
			/// <summary> {itemId[, n]} </summary>
			Item = 15,
			/// <summary> {mailDataId, charaId} </summary>
			Mail = 16,
			/// <summary> {newsId} </summary>
			News = 17,
			/// <summary> term {level}: town level at least level </summary>
			TownLevel = 18,
			/// <summary> term {n}: at least n kinds of items found </summary>
			ItemTypeNum = 19,
			/// <summary> term {itemId, n}: stock of the item at least n </summary>
			ItemNum = 20,
			/// <summary> {tutorialId}: the tutorial goes on from that step </summary>
			Tutorial = 21,
			/// <summary> {charaId} </summary>
			NewResident = 27,
			/// <summary> {researchId, itemId} </summary>
			CarResearchDone = 28,
			/// <summary> {researchId, itemId} </summary>
			BuildingResearchDone = 29
		}
	}
}
