/*
 * Runs the entries of eventData_: plays an event's sound, builds its talk and event forms, and
 * either runs its script lines at once or defers them into delayEvents_. The forms go into
 * eventForms_ for the game screen to take one by one through ExecEvent() when the game form is on
 * top, and are otherwise pushed onto the form stack right away. ExecuteScript carries out a single
 * script command, and many commands show their result through the same queue-or-push path. The
 * file also has helpers for the form stack, soft-key checks, menu open and NEW bits kept in
 * save_.ints[4] and [5], NEW counts and sale checks.
 */
using java.util;
using ext.util;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.ui;
using data;
using game;
using form;

namespace main
{

/// <summary>
/// イベントとスクリプト、フォームの積み下ろし、メニュー。
/// ExecEvent(id…) は eventData_[id] の効果音を鳴らし、会話とイベント画面を出し、スクリプトを遅延イベントにする。
/// ゲーム画面が一番上なら画面は順に ExecEvent() が渡す (GameForm が積む)。他の画面の上ならすぐ積む。
/// </summary>
public partial class AppData {
	
	/// <summary> ゲーム画面に順に出すイベントの画面 </summary>
	private Vector<FormBase> eventForms_ = new Vector<FormBase>();
	
	private void ClearEvents()
	{
		// Drops any forms still waiting to be shown.
		eventForms_.RemoveAllElements();
	}
	
	public void ExecEvent(int id, object obj = null, string arg = "", int chara = -1)
	{
		// Forms are queued only when the game form is currently the top form.
		RunEvent(id, arg, chara, IsTopForm(frmGame_));
	}
	
	/// <summary> イベントを実行する。queue なら画面はゲーム画面に順に出す </summary>
	private void RunEvent(int id, string arg, int chara, bool queue)
	{
		// Unknown ids, null entries and a missing table all do nothing.
		if (eventData_ == null || id < 0 || id >= eventData_.Length || eventData_[id] == null)	{ return; }
		var ev = eventData_[id];
		if (!ev.Check(EventData.FLAG_REPEAT))
		{
			// An event without the repeat flag is marked done before anything else happens, so it
			// runs only once.
			if (ev.state_ == EventData.STATE_DONE)	{ return; }
			ev.state_ = EventData.STATE_DONE;
		}
		if (ev.se_ >= 0)	{ PlaySe(ev.se_); }
		var forms = new Vector<FormBase>();
		foreach (var talkId in ev.talks_)
		{
			// One talk form is built per talk id, with a fixed speaker when chara is 0 or more.
			forms.Add(chara >= 0 ? SubForm.MakeTalkForm(talkId, chara, arg) : SubForm.MakeTalkForm(talkId, arg));
		}
		if (ev.eventMsg_ >= 0)
		{
			forms.Add(SubForm.MakeEvent(ev.eventMsg_, arg));
		}
		for (var i = 0; i < ev.script_.Length; ++i)
		{
			// Script lines run immediately only when the event shows no forms.
			if (forms.IsEmpty())
			{
				ExecuteScript(ev.script_[i], id, i, arg, chara);
			}
			else
			{
				// Otherwise each line is stored with the event id and its line index in
				// delayEvents_ instead of running now.
				delayEvents_.Add(new DelayEvent(1, ev.script_[i], id, i));
			}
		}
		ShowEventForms(forms, queue);
	}
	
	/// <summary> ゲーム画面に出す次のイベントの画面 (無ければ null) </summary>
	public FormBase ExecEvent()
	{
		// Returns the queued forms in the order they were added, and null once the queue is empty.
		if (eventForms_.IsEmpty())	{ return null; }
		var f = eventForms_.FirstElement();
		eventForms_.RemoveElementAt(0);
		return f;
	}
	
	private void ShowEventForms(Vector<FormBase> forms, bool queue)
	{
		if (queue)
		{
			// When queueing, forms are appended in their original order.
			foreach (var f in forms)	{ eventForms_.Add(f); }
			return;
		}
		// 後から積んだものが上に出るので、逆に積む
		for (var i = forms.Size() - 1; i >= 0; --i)
		{
			// Pushing the last form first leaves the first form on top.
			Push(forms.ElementAt(i));
		}
	}
	
	private void ShowEventForm(FormBase f)
	{
		var forms = new Vector<FormBase>();
		forms.Add(f);
		// A single form follows the same rule as RunEvent: it is queued while the game form is on
		// top and pushed otherwise.
		ShowEventForms(forms, IsTopForm(frmGame_));
	}
	
	/// <summary> スクリプト {Script.Type, 引数…} を 1 つ実行する。arg は文言の引数, chara は話す人 </summary>
	public void ExecuteScript(int[] script, int argi = 0, int line = -1, string arg = "", int chara = -1)
	{
		if (script == null || script.Length == 0)	{ return; }
		// A missing first argument becomes 0 and a missing second becomes 1, so {Car, 5} calls
		// MakeGetEvent(3, 5, 1).
		var a1 = script.Length > 1 ? script[1] : 0;
		var a2 = script.Length > 2 ? script[2] : 1;
		switch ((Script.Type)script[0])
		{
			case Script.Type.Talk:
				ShowEventForm(chara >= 0 ? SubForm.MakeTalkForm(a1, chara, arg) : SubForm.MakeTalkForm(a1, arg));
				break;
			case Script.Type.Event:
				ShowEventForm(SubForm.MakeEvent(a1, arg));
				break;
			case Script.Type.Money:
				// Money, coin and point pass -1 in the id slot and a1 after it.
				ShowEventForm(SubForm.MakeGetEvent(0, -1, a1));
				break;
			case Script.Type.Coin:
				ShowEventForm(SubForm.MakeGetEvent(1, -1, a1));
				break;
			case Script.Type.Point:
				ShowEventForm(SubForm.MakeGetEvent(2, -1, a1));
				break;
			case Script.Type.Car:
				ShowEventForm(SubForm.MakeGetEvent(3, a1, a2));
				break;
			case Script.Type.Chip:
				ShowEventForm(SubForm.MakeGetEvent(4, a1, a2));
				break;
			case Script.Type.Item:
				ShowEventForm(SubForm.MakeGetEvent(5, a1, a2));
				break;
			case Script.Type.FindChip:
				// The Find commands only change a state and show no form.
				chipModels_[a1].ChangeState(ChipModel.STATE_FOUND);
				break;
			case Script.Type.FindCar:
				carModels_[a1].ChangeState(CarModel.STATE_FOUND);
				break;
			case Script.Type.FindRoute:
				routeData_[a1].ChangeState(RouteData.STATE_FOUND);
				break;
			case Script.Type.FindResearch:
				researchData_[a1].ChangeState(ResearchData.STATE_FOUND);
				break;
			case Script.Type.FindCharacter:
				characters_[a1].ChangeState(Character.STATE_FOUND);
				break;
			case Script.Type.Population:
				AddPopulation(a1);
				break;
			case Script.Type.RoutePoint:
				AddRoutePoint(a1);
				break;
			case Script.Type.Mail:
				// When the mail's second value is missing, -1 is passed here instead of a2's
				// default of 1.
				MailManager.AddMail(a1, script.Length > 2 ? script[2] : -1);
				break;
			case Script.Type.News:
				ShowEventForm(SubForm.MakeNews(a1, arg));
				break;
			case Script.Type.Tutorial:
				TutorialManager.GetInstance().Start(a1);
				break;
			case Script.Type.NewResident:
			{
				var c = characters_[a1];
				c.ChangeState(Character.STATE_FOUND);
				// The character is marked found and as a resident before the move-in notice is
				// built.
				c.isResidents_ = true;
				ShowEventForm(SubForm.MakeEvent(SubForm.EVENT_MOVE, LT("搬家"), LT("<0>搬来了。"), false, c.name_, new int[] { a1 }));
				break;
			}
			case Script.Type.CarResearchDone:
			{
				var research = researchData_[a1];
				var car = carModels_[research.dataId_];
				// found records the state before ChangeState, and the event is passed 1 or 0 from
				// it.
				var found = car.state_ == CarModel.STATE_FOUND;
				car.ChangeState(CarModel.STATE_FOUND);
				car.AddStock(research.num_);
				ShowEventForm(SubForm.MakeEvent(SubForm.EVENT_NEW_TRAIN, LT("车辆开发"), LT("<0>开发成功！"), false, car.name_, new int[] { car.id_, found ? 1 : 0 }));
				// The length check is needed because a missing third value makes a2 equal 1, not
				// -1. {CarResearchDone, 7} shows no item, while {CarResearchDone, 7, 12} also
				// shows item 12.
				if (a2 != -1 && script.Length > 2)	{ ShowEventForm(SubForm.MakeGetEvent(5, a2, 1)); }
				break;
			}
			case Script.Type.BuildingResearchDone:
			{
				var research = researchData_[a1];
				var chip = chipModels_[research.dataId_];
				var found = chip.state_ == ChipModel.STATE_FOUND;
				chip.ChangeState(ChipModel.STATE_FOUND);
				chip.AddBuildStock(research.num_);
				ShowEventForm(SubForm.MakeEvent(SubForm.EVENT_NEW_BUILDING, LT("设施投资"), LT("<0>可以建造了！"), false, chip.name_, new int[] { chip.id_, found ? 1 : 0 }));
				// Same rule as for car research: an item is shown only when a third value is
				// present and is not -1.
				if (a2 != -1 && script.Length > 2)	{ ShowEventForm(SubForm.MakeGetEvent(5, a2, 1)); }
				break;
			}
		}
	}
	
	//------------------------------------------------------------------
	// フォーム
	
	public bool Push(FormBase form)
	{
		return FormManager.GetInstance().Push(form);
	}
	
	public bool IsTopForm(FormBase form)
	{
		// The top form is compared by reference.
		return FormManager.GetInstance().GetTopForm() == form;
	}
	
	/// <summary> 積まれている SubForm の数 </summary>
	public int CountSubFormNum()
	{
		var fm = FormManager.GetInstance();
		var n = 0;
		for (var i = 0; i < fm.GetFormsNum(); ++i)
		{
			if (fm.GetForm(i) is SubForm)	{ n++; }
		}
		return n;
	}
	
	/// <summary> 種類 type の SubForm を全部下ろす (-1 なら SubForm を全部) </summary>
	public void RemoveSubForm(int type)
	{
		var fm = FormManager.GetInstance();
		// The loop walks from the top index down, so removing a form does not shift the entries
		// still to be checked.
		for (var i = fm.GetFormsNum() - 1; i >= 0; --i)
		{
			var f = fm.GetForm(i) as SubForm;
			if (f != null && (type == -1 || f.type_ == type))
			{
				fm.RemoveForm(f);
			}
		}
	}
	
	/// <summary> SubForm を全部下ろす </summary>
	public bool PopAllSubForms()
	{
		RemoveSubForm(-1);
		return true;
	}
	
	/// <summary> ソフトキー label が押された (key が押されたときも) </summary>
	public bool IsPushSoftLabel(int label, int key = 0)
	{
		var canvas = Canvas.GetInstance();
		// A pulse on the given key counts before any soft label is checked.
		if (key != 0 && canvas.CheckKeyPulse(key))	{ return true; }
		var text = softLabels_[label];
		// An empty label never matches a soft key.
		if (text.Length == 0)	{ return false; }
		for (var i = 0; i < 4; ++i)
		{
			// The label matches when one of the four soft keys shows this text and that key was
			// just pressed.
			if (text == canvas.GetSoftLabel(i) && canvas.CheckKeyPulse(SOFT_KEYS[i]))	{ return true; }
		}
		return false;
	}
	
	private static readonly int[] SOFT_KEYS = { Canvas.KEY_MASK_SOFT1, Canvas.KEY_MASK_SOFT2, Canvas.KEY_MASK_SOFT3, Canvas.KEY_MASK_SOFT4 };
	
	//------------------------------------------------------------------
	// メニュー: save_.ints[4] 開いたメニュー, [5] 新しく開いたメニュー (ビット)
	
	/// <summary> メニューの開く町レベル (1 は始めから) </summary>
	private static readonly int[] MENU_OPEN_LEVELS = {
		1, 1, 1, 1, 1, 3, 4, 2, 1, 1, 5, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2
	};
	
	public bool IsMenuOpen(int type)
	{
		// Each menu type is one bit of save_.ints[4], so type must be below 32.
		return (save_.ints[4] & (1 << type)) != 0;
	}
	
	/// <summary> メニューを開く。新しく開いた「站点增设」はイベント 4 (階を増やせる知らせ) </summary>
	public void OpenMenu(int type, bool isNew)
	{
		// Returning early for an already open menu makes the NEW bit and event 4 happen at most
		// once.
		if (IsMenuOpen(type))	{ return; }
		save_.ints[4] |= 1 << type;
		// Without isNew the menu opens without a NEW mark.
		if (!isNew)	{ return; }
		save_.ints[5] |= 1 << type;
		if (type == SubForm.MENU_ADD_AREA)	{ ExecEvent(4); }
	}
	
	private void OpenMenusOfLevel(int level, bool isNew)
	{
		for (var i = 0; i < MENU_OPEN_LEVELS.Length; ++i)
		{
			// Opens every menu whose level is at most the given level. At level 3, index 6 (level
			// 4) and index 10 (level 5) stay closed.
			if (MENU_OPEN_LEVELS[i] <= level)	{ OpenMenu(i, isNew); }
		}
	}
	
	public bool IsSubMenuNew(int type)
	{
		return (save_.ints[5] & (1 << type)) != 0;
	}
	
	public void DeleteSubMenuNew(int type)
	{
		// Clears only this type's NEW bit.
		save_.ints[5] &= ~(1 << type);
	}
	
	public bool IsMainMenuNew(int mainMenu)
	{
		foreach (var type in SubForm.SUB_MENU[mainMenu])
		{
			if (IsSubMenuNew(type))	{ return true; }
		}
		return false;
	}
	
	/// <summary> サブメニューの新しいものの数 (道具、ハイスコア、客、車両) </summary>
	private int GetSubMenuNum(int type)
	{
		var n = 0;
		if (type == SubForm.MENU_ITEM_BOX)
		{
			foreach (var item in itemData_)
			{
				// Counts usable items of category 0 with a nonzero type that are found and in
				// stock.
				if (item.category_ == 0 && item.type_ != 0 && item.state_ == ItemData.STATE_FOUND && item.GetStock() > 0)	{ n++; }
			}
		}
		else if (type == SubForm.MENU_HIGHSCORE)
		{
			// The high score counts as a single new entry while sysSave_.ints[28] is 0.
			if (sysSave_.ints[28] == 0)	{ n = 1; }
		}
		else if (type == SubForm.MENU_CUSTOMER_LIST)
		{
			foreach (var chara in characters_)
			{
				// Counts found customers that are still marked new.
				if (chara.state_ == Character.STATE_FOUND && chara.type_ == Character.TYPE_CUSTOMER && chara.new_)	{ n++; }
			}
		}
		else if (type == SubForm.MENU_CAR_PICTURE_BOOK)
		{
			foreach (var car in carModels_)
			{
				if (car.state_ == CarModel.STATE_FOUND && car.new_)	{ n++; }
			}
		}
		return n;
	}
	
	public int GetSubMenuNewNum(int mainMenu)
	{
		var n = 0;
		foreach (var type in SubForm.SUB_MENU[mainMenu])
		{
			n += GetSubMenuNum(type);
		}
		return n;
	}
	
	/// <summary> セール中のメニュー (建築、車両編成、店) </summary>
	public bool IsSubMenuSale(int type)
	{
		// A menu is on sale when the current season's sale cost type matches its cost.
		if (type == SubForm.MENU_BUILD)	{ return IsCostSale(Game.COST_BUILD); }
		if (type == SubForm.MENU_TRAIN_SET)	{ return IsCostSale(Game.COST_TRAIN); }
		if (type == SubForm.MENU_SHOP_SELECT)	{ return IsCostSale(Game.COST_ITEM) || IsCostSale(Game.COST_COIN); }
		return false;
	}
	
	/// <summary> 今の季節は cost の種類が半額 </summary>
	public bool IsCostSale(int costType)
	{
		// Each season has exactly one cost type on sale.
		return Game.SALE_SEASON_COST_TYPES[GetSeason()] == costType;
	}
	
	/// <summary> 見た NEW の印を消す </summary>
	public void DeleteNew(BaseData[] list)
	{
		foreach (var data in list)
		{
			// Only rows flagged deleteNew_ lose their NEW mark, and null rows are skipped.
			if (data != null && data.deleteNew_)
			{
				data.new_ = false;
				data.deleteNew_ = false;
			}
		}
	}
}

}
