/*
 * Supplies the Init, Update and Draw steps for several SubForm screens: event popups, the settings
 * list, the manual pages, the save progress box, news messages, a timed wait and the main menu
 * setup. Each screen keeps the same call order: its Init method prepares fields, its Update method
 * runs once per frame and returns true to stay open or the result of Pop() or Push() to leave, and
 * its Draw method paints with Graphics and registers touch regions through GameView.AddTouch. The
 * screens share instance fields such as page_, pagesNum_, frame_, select_, textLay_ and text_.
 * Event screens choose their init, update and render delegates from tables indexed by eventType_.
 */
using System;
using ext.util;
using java.lang;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;
using Lib = ext.util.Lib;

namespace form
{
  public partial class SubForm : MyFormBase, JRunnable
  {
    /// <summary>
    /// Builds three parallel 16-slot tables (init, update, render) and picks one entry from each by
    /// eventType_, so a value outside 0..15 throws on the first lookup. It then loads the event's
    /// resource files and sets array2_. EventInitializer runs only after resEvent_ and array2_ are
    /// ready.
    /// </summary>
    private void InitEvent()
    {
      // The slot index is the event type. Several types share InitEventNormal, so only some types
      // need dedicated setup.
      EventInitMethod[] initMethods = new EventInitMethod[16];
      initMethods[0] = InitEventNormal;
      initMethods[1] = InitEventNormal;
      initMethods[2] = InitEventNewCustomer;
      initMethods[3] = InitEventPresent;
      initMethods[4] = InitEventRemovalRequest;
      initMethods[5] = InitEventNormal;
      initMethods[6] = InitEventOpening;
      initMethods[7] = InitEventBuildingLevelUp;
      initMethods[8] = InitEventRankingAchievement;
      initMethods[9] = InitEventNewBuilding;
      initMethods[10] = InitEventNewTrain;
      initMethods[11] = InitEventNormal;
      initMethods[12] = InitEventNormal;
      initMethods[13] = InitEventRecruit;
      initMethods[14] = InitEventUseItem;
      initMethods[15] = InitEventMove;
      // Must stay aligned with the init table by type. For example, type 5 uses the normal
      // initializer here but a dedicated research updater, and type 12 uses UpdateEventGet.
      EventUpdateMethod[] updateMethods = new EventUpdateMethod[16]
      {
        UpdateEventNormal,
        UpdateEventNormal,
        UpdateEventNormal,
        UpdateEventNormal,
        UpdateEventRemovalRequest,
        UpdateEventResearchComplete,
        UpdateEventOpening,
        UpdateEventNormal,
        UpdateEventNormal,
        UpdateEventNewBuilding,
        UpdateEventNewTrain,
        UpdateEventNormal,
        UpdateEventGet,
        UpdateEventNormal,
        UpdateEventUseItem,
        UpdateEventMove
      };
      // Each type gets one or two render delegates. They are combined into the multicast
      // EventRender below, so the first entry (the picture) draws before the second (the text).
      // Types 4 and 6 have only one renderer.
      EventRenderMethod[][] renderMethods = new EventRenderMethod[16][]
      {
        new EventRenderMethod[2]
        {
          DrawEventHappy,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventSad,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventNewCustomer,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventPresent,
          DrawEventText
        },
        new EventRenderMethod[1]
        {
          DrawEventRemovalRequest
        },
        new EventRenderMethod[2]
        {
          DrawEventResearchComplete,
          DrawEventText
        },
        new EventRenderMethod[1]
        {
          DrawEventOpening
        },
        new EventRenderMethod[2]
        {
          DrawEventBuildingLevelUp,
          DrawEventBuildingLevelUpText
        },
        new EventRenderMethod[2]
        {
          DrawEventRankingAchievement,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventNewBuilding,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventNewTrain,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventNewTrain,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventGet,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventRecruit,
          DrawEventText
        },
        new EventRenderMethod[2]
        {
          DrawEventUseItem,
          DrawEventUseItemText
        },
        new EventRenderMethod[2]
        {
          DrawEventMove,
          DrawEventMoveText
        }
      };
      EventInitializer = initMethods[eventType_];
      EventUpdater = updateMethods[eventType_];
      EventRenderMethod[] renderers = renderMethods[eventType_];
      // Adding to a multicast delegate makes DrawEvent call every renderer in array order with the
      // same coordinates.
      foreach (EventRenderMethod renderer in renderers)
        EventRender += renderer;
      // Builds the resource names from the event type, padded to two characters with '0' so that
      // each type maps to its own pair of img_ and seb_ files.
      string imageFile = "img_" + kairo.unity.util.StringUtil.FormatString(string.Empty + eventType_, 2, '0') + ".inf";
      string sebFile = "seb_" + kairo.unity.util.StringUtil.FormatString(string.Empty + eventType_, 2, '0') + ".inf";
      resEvent_ = new ResourceManager(imageFile, sebFile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
      resEvent_.Load(RecordStore.ReadRecord(1, 1), 3);
      // Per-type seb index that DrawEvent draws at (3, 28) before calling the renderers. Types 1
      // and 15 use index 1 and the rest use 2.
      array2_ = new int[16]
      {
        2,
        1,
        2,
        2,
        2,
        2,
        2,
        2,
        2,
        2,
        2,
        2,
        2,
        2,
        2,
        1
      };
      EventInitializer();
      // Selects the jingle number for this type in a single expression. Types 4 and 14 store -1
      // instead of a sound index.
      jingle_ = new int[16]
      {
        9,
        10,
        9,
        9,
        -1,
        9,
        7,
        9,
        9,
        6,
        6,
        7,
        6,
        9,
        -1,
        9
      }[eventType_];
    }

    /// <summary>
    /// Forwards to the updater chosen in InitEvent, so InitEvent must have run first or
    /// EventUpdater is unset.
    /// </summary>
    private bool UpdateEvent()
    {
      return EventUpdater();
    }

    private void DrawEvent(Graphics g)
    {
      // Full-screen events draw with no window frame and get origin (0, 0). Otherwise, the window,
      // the per-type seb and the renderers share the offset (3, 28).
      if (eventIsFullScreen_)
      {
        EventRender(g, 0, 0);
        return;
      }
      DrawWindow(g, eventTitle_, winFlag_);
      int x = 3;
      int y = 28;
      resEvent_.DrawSeb(g, x, y, array2_[eventType_]);
      EventRender(g, x, y);
    }

    /// <summary>
    /// Two settings pages. The scroll list rows are rendered through DrawConfigListRender.
    /// </summary>
    private void InitConfig()
    {
      pagesNum_ = 2;
      scrollList_ = new ScrollList(1, 8, 11, 11, 22, 0, 131072, 0, true).SetElementSize(220, 22).SetScrollBarOffset(2);
      ScrollListElementRender = DrawConfigListRender;
    }

    /// <summary>
    /// Moves the row cursor with wrap-around, reads the stored value of the selected setting, and
    /// converts it to a display index. Left and right keys cycle that index modulo
    /// CONFIG_VALUE_MAX, and the result is converted back to storage form before being written.
    /// Nothing is written unless the index changed.
    /// </summary>
    private bool UpdateConfig()
    {
      frame_ = (frame_ + 1) % 40;
      scrollList_.Update(true);
      if (canvas_.CheckKeyRepeat(131072))
        select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
      if (canvas_.CheckKeyRepeat(524288))
        select_ = (select_ + 1) % CONFIG_NAMES.Length;
      int touchValue = GetTouchValue(CONFIG_VALUES[select_], 0);
      // Flipping 0 and 1 undoes itself, which is why the same flip is applied again before
      // storing.
      if (CONFIG_VALUE_REVERSE[select_])
        touchValue = (touchValue + 1) % 2;
      // Orientation is stored as -1 or as an orientation value from app_. On screen, -1 is option
      // 0 and any other stored value is option 1.
      if (select_ == CONFIG_ORIENTATION)
      {
        if (touchValue == -1)
        {
          touchValue = 0;
        }
        else
        {
          touchValue = 1;
        }
      }
      int oldValue = touchValue;
      // For example, with CONFIG_VALUE_MAX 3 and index 0, a left press gives (0 - 1 + 3) % 3 = 2.
      if (canvas_.CheckKeyRepeat(65536))
        touchValue = (touchValue - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
      if (canvas_.CheckKeyRepeat(262144))
        touchValue = (touchValue + 1) % CONFIG_VALUE_MAX[select_];
      if (oldValue != touchValue)
      {
        if (CONFIG_VALUE_REVERSE[select_])
          touchValue = (touchValue + 1) % 2;
        if (select_ == CONFIG_ORIENTATION)
        {
          // Option 1 stores the app's current orientation rather than a fixed constant.
          if (touchValue == 0)
            touchValue = -1;
          else
            touchValue = app_.GetOrientation();
        }
        SetTouchValue(CONFIG_VALUES[select_], touchValue);
      }
      // With pagesNum_ of 2, both keys toggle page_ between 0 and 1.
      if (canvas_.CheckKeyRepeat(33554432))
        page_ = (page_ + 1) % pagesNum_;
      else if (canvas_.CheckKeyRepeat(67108864))
        page_ = (page_ - 1 + 2) % pagesNum_;
      // Soft label 3 saves the system settings and closes the form. A failed save is only logged
      // when Config.PRINT is set and does not keep the form open.
      if (apdat_.IsPushSoftLabel(3))
      {
        try
        {
          apdat_.SaveSystem();
        }
        catch (System.Exception ex)
        {
          if (Config.PRINT)
            Log.Info(ex);
        }
        return Pop();
      }
      return true;
    }

    /// <summary>
    /// Draws up to nine rows per page, 22 pixels apart. Rows page_*9 through page_*9+8 are shown,
    /// limited by CONFIG_NAMES.Length, so page 1 starts at row 9. Each row gets its label, its
    /// value display and touch regions that carry 131072 | row index.
    /// </summary>
    private void DrawConfig(Graphics g)
    {
      DrawWindow(g, "设定", 1);
      DrawArrowLR(g, 14, 84, 18, 16, 25, 26, 2);
      int[] box = new int[10]
      {
        0,
        0,
        0,
        0,
        0,
        0,
        24,
        212,
        104,
        10
      };
      int labelX = box[WNDRET_BOX_LEFT] + 10;
      int y = box[WNDRET_BOX_TOP] + 10;
      int valueLeft = labelX + 65;
      int valueRight = box[WNDRET_BOX_RIGHT] - 15;
      int labelWidth = 36;
      int index = page_ * 9;
      while (index < CONFIG_NAMES.Length)
      {
        if (index > page_ * 9 + 8)
          break;
        // Selects the highlight width for the label. BGM, SE and orientation labels get wider
        // highlights.
        if (index == CONFIG_BGM || index == CONFIG_SE)
          labelWidth = 54;
        else if (index == CONFIG_ORIENTATION)
          labelWidth = 48;
        if (select_ == index)
        {
          g.SetColor(159, 189, 255);
          if (Jp())
            g.FillRect(labelX - 1, y - 1, labelWidth + 2, 14);
          else
            g.FillRect(labelX - 1, y - 1, 56, 14);
        }
        int touchLeft = labelX + 30;
        // Touch region spanning the label side of the row. It carries 131072 | index, so tapping
        // it selects this row.
        GameView.AddTouch(g, 7, -120, y - 6, 120 + touchLeft, 22, 131072 | index);
        g.SetColor(30, 30, 30);
        g.DrawString(CONFIG_NAMES[index], labelX, y);
        // Applies the same reversal as UpdateConfig, so the highlighted option matches the stored
        // setting.
        int value = GetTouchValue(CONFIG_VALUES[index], 0);
        if (CONFIG_VALUE_REVERSE[index])
          value = (value + 1) % 2;
        // Volume rows show the number and three touch regions: a left region, a right region
        // reaching the screen edge, and a draggable slider region between them of width valueRight
        // - valueLeft - 50.
        if (index == CONFIG_BGM || index == CONFIG_SE)
        {
          g.SetColor(main.AppData.ColorBlack);
          g.DrawString(value, valueLeft - 12, y, 4);
          GameView.AddTouch(g, 23, touchLeft, y - 6, valueLeft + 20 - touchLeft, 22, 131072 | index, TouchOption.Create().ExtendValues(65552));
          GameView.AddTouch(g, 22, valueRight - 20, y - 6, 240, 22, 131072 | index, TouchOption.Create().ExtendValues(65554));
          GameView.AddTouch(g, 21, valueLeft + 25, y - 6, valueRight - valueLeft - 50, 22, CONFIG_VALUES[index], TouchOption.Drag(g.GetOriginX() + valueLeft + 25, g.GetOriginY(), valueRight - valueLeft - 50, 0, 6, 0).Flag(4).ExtendValues(131072 | index));
        }
        else
        {
          // Other settings lay their options out evenly between valueLeft and valueRight, using at
          // least two slots. evenlyDivisionArea[0] and [1] are the left and right edges of slot
          // valueIndex.
          for (int valueIndex = 0; valueIndex < CONFIG_VALUE_NAMES[index].Length; ++valueIndex)
          {
            int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(valueLeft, valueRight, 2, valueIndex, main.AppData.ClampMin(CONFIG_VALUE_NAMES[index].Length, 2));
            bool selected = false;
            if (index == CONFIG_ORIENTATION)
            {
              if (valueIndex == 0 && value == -1)
                selected = true;
              if (valueIndex == 1 && value != -1)
                selected = true;
            }
            else if (value == valueIndex)
              selected = true;
            if (selected)
            {
              // Rows with three options use a narrower highlight (24 instead of 48) to fit their
              // smaller slots.
              int highlightWidth = 48;
              if (CONFIG_VALUE_NAMES[index].Length == 3)
                highlightWidth = 24;
              g.SetColor(159, 189, 255);
              g.FillRect(evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2 - (highlightWidth + 4) / 2 - 1, y - 1, highlightWidth + 4 + 2, 14);
            }
            g.SetColor(30, 30, 30);
            // The first orientation option is drawn in gray when Config.ADMOB_ENABLE is set.
            if (index == CONFIG_ORIENTATION && valueIndex == 0 && Config.ADMOB_ENABLE)
              g.SetColor(128, 128, 128);
            g.DrawString(CONFIG_VALUE_NAMES[index][valueIndex], evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2, y, 2);
            // Computes the value each option stores in the same way UpdateConfig does, including
            // the reversal and the orientation mapping. A tap then writes the same value a key
            // press would.
            int touchValue;
            if (index == CONFIG_ORIENTATION)
            {
              touchValue = valueIndex != 0 ? app_.GetOrientation() : -1;
            }
            else
            {
              touchValue = valueIndex;
              if (CONFIG_VALUE_REVERSE[index])
                touchValue = (touchValue + 1) % 2;
            }
            // The first slot's touch area reaches back to touchLeft and the last one extends 240
            // pixels to the right. Middle slots cover their own span plus 2 pixels on each side.
            if (valueIndex == 0)
              GameView.AddTouch(g, 7, touchLeft, y - 6, evenlyDivisionArea[1] + 2 - touchLeft, 22, Tv(CONFIG_VALUES[index], touchValue), TouchOption.Create().ExtendValues(131072 | index));
            else if (valueIndex == CONFIG_VALUE_NAMES[index].Length - 1)
              GameView.AddTouch(g, 7, evenlyDivisionArea[0] - 2, y - 6, 240, 22, Tv(CONFIG_VALUES[index], touchValue), TouchOption.Create().ExtendValues(131072 | index));
            else
              GameView.AddTouch(g, 7, evenlyDivisionArea[0] - 2, y - 6, evenlyDivisionArea[1] - evenlyDivisionArea[0] + 4, 22, Tv(CONFIG_VALUES[index], touchValue), TouchOption.Create().ExtendValues(131072 | index));
          }
          // Arrow animation: frame_ % 40 / 10 steps 0..3, moving the left arrow leftward while the
          // right arrow moves rightward.
          apdat_.resCom_.DrawSeb(g, valueLeft - 6 - frame_ % 40 / 10 + 2, y + 4 + 2 - 6, 8, 0, 0);
          apdat_.resCom_.DrawSeb(g, valueRight + frame_ % 40 / 10 + 2, y + 4 + 2 - 6, 8, 0, 1);
        }
        ++index;
        y += 22;
      }
    }

    /// <summary>
    /// Lays out the current manual page and seeds two trains for the final page. Each int[6] holds
    /// x, y, signed speed, step counter, scripted-stop flag and car count. The first train starts
    /// at -36 moving right and the second at 216 moving left.
    /// </summary>
    private void InitManual()
    {
      textLay_ = new TextLayout();
      textLay_.SetSize(180, 172);
      textLay_.SetLineSpace(4);
      textLay_.SetColor(main.AppData.ColorBlack);
      textLay_.SetText(apdat_.manuals_[page_].text_);
      textLay_.Flush();
      doubleArray_ = new int[2][]
      {
        new int[6]
        {
          -36,
          53,
          Lib.Random(3, 10),
          0,
          0,
          Lib.Random(1, 15)
        },
        new int[6]
        {
          216,
          64,
          Lib.Random(-10, -3),
          0,
          0,
          Lib.Random(1, 15)
        }
      };
    }

    /// <summary>
    /// Animates the trains only while the last page is showing. A train with flag [4] set follows a
    /// three-phase script: steps 0..99 ease to a stop position, 100..199 bob y by one pixel every
    /// 10 steps, and 200 onward ease out past the edge. Other trains move by their speed each
    /// frame.
    /// </summary>
    private bool UpdateManual()
    {
      if (page_ == apdat_.manuals_.Length - 1)
      {
        foreach (int[] train in doubleArray_)
        {
          if (train[4] == 1)
          {
            if (train[2] > 0)
            {
              if (train[3] < 100)
                train[0] = Graph.Easing(-36, 56, 100, train[3], 100);
              else if (train[3] >= 100 && train[3] < 200)
                train[1] = 53 + train[3] / 10 % 2;
              else
              {
                // The exit target adds 36 pixels per car, so the whole train leaves the view
                // before the reset check fires.
                train[0] = Graph.Easing(56, 216 + train[5] * 36, 100, train[3] - 200, -100);
                train[1] = 53;
              }
            }
            else if (train[3] < 100)
              train[0] = Graph.Easing(216, 150, 100, train[3], 100);
            else if (train[3] >= 100 && train[3] < 200)
              train[1] = 64 + train[3] / 10 % 2;
            else
            {
              train[0] = Graph.Easing(150, -36 - train[5] * 36, 100, train[3] - 200, -100);
              train[1] = 64;
            }
          }
          else
            train[0] += train[2];
          ++train[3];
          // A train respawns only once it is fully off-screen, taking its length into account. For
          // example, 5 cars going right reset at x >= 216 + 180 = 396. The reset rerolls speed,
          // stop flag and car count.
          if (train[0] >= 216 + train[5] * 36 && train[2] > 0)
          {
            train[0] = -36;
            train[2] = Lib.Random(3, 10);
            train[3] = 0;
            train[4] = Lib.Choose(20, 1, 0);
            train[5] = Lib.Random(1, 15);
          }
          else if (train[0] <= -36 - train[5] * 36 && train[2] < 0)
          {
            train[0] = 216;
            train[2] = Lib.Random(-10, -3);
            train[3] = 0;
            train[4] = Lib.Choose(20, 1, 0);
            train[5] = Lib.Random(1, 15);
          }
        }
      }
      frame_ = (frame_ + 1) % 20;
      int oldPage = page_;
      // Confirm or right advances the page and left goes back, both wrapping. Text is laid out
      // again only when the page actually changes.
      if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyRepeat(262144))
        page_ = (page_ + 1) % apdat_.manuals_.Length;
      else if (canvas_.CheckKeyRepeat(65536))
        page_ = (page_ - 1 + apdat_.manuals_.Length) % apdat_.manuals_.Length;
      if (oldPage != page_)
      {
        textLay_.SetText(apdat_.manuals_[page_].text_);
        textLay_.Flush();
      }
      if (apdat_.IsPushSoftLabel(3, 1048576))
        return Pop();
      return true;
    }

    /// <summary>
    /// Only the final page draws the about screen. Trains appear inside a clipped 214x62 strip
    /// offset by (10, 89), with cars spaced 31 pixels apart. Right-moving trains extend to the left
    /// of their head and left-moving trains extend to the right.
    /// </summary>
    private void DrawManual(Graphics g)
    {
      DrawWindow(g, LT("方法") + " " + (page_ + 1) + " / " + apdat_.manuals_.Length, 0);
      DrawArrowLR(g, 14, 184, 18, 16, 16, 18, 0);
      Lib.FillBox(g, 7, 32, 222, 202, Lib.GetColorOfRGB(229, 228, 226));
      if (page_ == apdat_.manuals_.Length - 1)
      {
        g.SetColor(main.AppData.ColorBlack);
        g.DrawString("关于这个游戏", 120, 70, 2);
        g.SetColor(135, 209, 254);
        g.DrawRect2(10, 89, 216, 64);
        g.ClipRect(11, 90, 214, 62, true);
        apdat_.resCom_.DrawSeb(g, 11, 90, 101);
        foreach (int[] train in doubleArray_)
        {
          if (train[2] > 0)
          {
            for (int car = 0; car < train[5]; ++car)
            {
              int x = 10 + train[0] - car * 31;
              int y = 89 + train[1];
              apdat_.resCom_.DrawSeb(g, x, y, 104, 1);
            }
          }
          else
          {
            int car = train[5] - 1;
            while (car >= 0)
            {
              int x = 10 + train[0] + car * 31;
              int y = 89 + train[1];
              apdat_.resCom_.DrawSeb(g, x, y, 104, 2);
              --car;
            }
          }
        }
        // Restores the clip set by ClipRect above, so the text below is not clipped.
        g.PopClip();
        g.SetColor(main.AppData.ColorBlack);
        g.DrawString("箱庭城市铁道" + (Config.TRIAL_VERSION ? " 体验版" : string.Empty), 120, 162, 2);
        g.DrawString("(C)示例工作室", 120, 178, 2);
        GameView.AddTouch(2, TouchOption.Create(2));
      }
      else
      {
        textLay_.Draw(g, 28, 47);
        GameView.AddTouch(2, TouchOption.Create(2));
      }
    }

    private void InitSave()
    {
      text_ = "游戏保存中";
      selectButtons_ = new string[1]{ "了解" };
    }

    /// <summary>
    /// Three states. State 0 only moves to state 1, which lets one frame pass with the "saving"
    /// text before SaveGame runs in state 1. State 2 waits for the confirm button before closing.
    /// </summary>
    private bool UpdateSave()
    {
      if (saveState_ == 0)
      {
        saveState_ = 1;
      }
      else if (saveState_ == 1)
      {
        try
        {
          apdat_.SaveGame();
          text_ = "游戏保存完成";
        }
        catch (System.Exception ex)
        {
          if (Config.PRINT)
            Log.Error(ex);
          // The failure text includes apdat_.saveLine_ and the exception text.
          text_ = "存档失败【" + apdat_.saveLine_ + "】" + ex;
        }
        saveState_ = 2;
      }
      else if (saveState_ == 2 && apdat_.IsPushSoftLabel(3, 1048576))
        return Pop();
      return true;
    }

    private void DrawSave(Graphics g)
    {
      DrawWindow(g, "信息", 0);
      int boxX = 8;
      int boxY = 33;
      Lib.FillBox(g, boxX, boxY, DialogBoxWidth, DialogBoxHeight, new int[2]
      {
        Lib.GetColorOfRGB(197, 205, 219),
        Lib.GetColorOfRGB(245, 251, 247)
      });
      DialogTextRender(g, boxX, boxY);
      // The button is hidden until the save has finished (state 2).
      if (saveState_ != 2)
        return;
      int length = selectButtons_.Length;
      // Each button takes a 120-pixel step, with 26 pixels removed from the total. One button
      // gives a width of 94, centered using the window width in WINDOW_SIZES[1][0].
      int buttonsWidth = 120 * length - 26;
      int buttonsLeft = (main.AppData.WINDOW_SIZES[1][0] - buttonsWidth) / 2;
      int buttonY = 114;
      for (int index = 0; index < length; ++index)
      {
        int x = buttonsLeft + 120 * index;
        int y = buttonY;
        DrawButton(g, selectButtons_[index], x, y, DialogButtonW, 0, 0, null);
      }
      GameView.AddTouch(2);
    }

    /// <summary>各種通信を作成する</summary>
    /// <param name="id">参照する通信ID</param>
    /// <param name="arg">メッセージ文字列</param>
    /// <param name="mail">メールを処理する場合のメール伝書鳩データ</param>
    /// <returns>作成したサブフォーム</returns>
    public static SubForm MakeNews(int id, string arg, game.Mail mail = null)
    {
      // Looks up the news entry, substitutes arg into its text and lays the text out in a 214x125
      // box. From the laid-out height it derives the page count.
      main.AppData instance = main.AppData.GetInstance();
      data.News news = instance.news_[id];
      string text = instance.Replace(news.text_, arg);
      SubForm subForm = new SubForm(TYPE_NEWS);
      subForm.x_ = 0;
      subForm.y_ = 0;
      subForm.select_ = 0;
      subForm.text_ = text;
      subForm.newsTitle_ = news.title_;
      subForm.textLay_ = new TextLayout();
      subForm.textLay_.SetSize(214f, 125f);
      subForm.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
      subForm.textLay_.SetLineSpace(6);
      subForm.textLay_.SetAnchor(1);
      subForm.textLay_.SetText(text);
      subForm.textLay_.Flush();
      subForm.page_ = 0;
      // Converts the text height to lines of 18 pixels and rounds up to pages of 7 lines. For
      // example, a height of 300 gives (306 / 18 + 6) / 7 = (17 + 6) / 7 = 3 pages.
      subForm.pagesNum_ = ((subForm.textLay_.GetHeight() + 6) / 18 + 6) / 7;
      subForm.mail_ = mail;
      return subForm;
    }

    private void InitNews()
    {
    }

    /// <summary>
    /// Runs when the delete confirmation pushed below has returned. dialog_ is cleared first so the
    /// check runs only once. A result_ of 1 runs the mail's script, removes the mail and closes the
    /// news.
    /// </summary>
    private bool UpdateNews()
    {
      if (dialog_ != null)
      {
        SubForm dialog = dialog_;
        dialog_ = null;
        if (dialog.result_ == 1)
        {
          game.MailManager.ExecScript(mail_, false);
          game.MailManager.RemoveMail(mail_);
          return Pop();
        }
      }
      frame_ = (frame_ + 1) % 20;
      if (canvas_.CheckKeyRepeat(262144))
        page_ = (page_ + 1 + pagesNum_) % pagesNum_;
      else if (canvas_.CheckKeyRepeat(65536))
      {
        page_ = (page_ - 1 + pagesNum_) % pagesNum_;
      }
      else
      {
        // Confirm advances the page and closes after the last one. With Config.DEBUG_CMD, holding
        // key 64 also advances.
        if (canvas_.CheckKeyPulse(1048576) || Config.DEBUG_CMD && canvas_.CheckKeyState(64))
        {
          ++page_;
          if (page_ >= pagesNum_)
            return Pop();
        }
        else if (canvas_.CheckKeyPulse(33554432))
        {
          dialog_ = MakeDialog("要删除掉吗？", "否\t是", 0, "确认");
          return Push(dialog_);
        }
        else if (apdat_.IsPushSoftLabel(3))
          return Pop();
      }
      return true;
    }

    private void DrawNews(Graphics g)
    {
      DrawWindow(g, LT("通信") + " " + (page_ + 1) + " / " + pagesNum_, 0);
      if (pagesNum_ > 1)
        DrawArrowLR(g, 14, 184, 18, 16, 16, 18, 0);
      int iconX = 11;
      int iconY = 28;
      apdat_.resCom_.DrawSeb(g, iconX, iconY, 48);
      int titleX = 2;
      int titleY = 73;
      Lib.FillBox(g, titleX, titleY, 232, 21, new int[2]
      {
        Lib.GetColorOfRGB(195, 195, 195),
        Lib.GetColorOfRGB(248, 248, 248)
      });
      g.SetColor(131, 131, 131);
      g.DrawString(newsTitle_, titleX + 116, titleY + 10, 34);
      int bodyX = 2;
      int bodyY = 96;
      Lib.FillBox(g, bodyX, bodyY, 232, 140, new int[2]
      {
        Lib.GetColorOfRGB(195, 195, 195),
        Lib.GetColorOfRGB(248, 248, 248)
      });
      // Scrolls the body by 18 * 7 = 126 pixels per page, matching the 7-line pages used in
      // MakeNews.
      textLay_.Draw(g, bodyX + 12, bodyY + 7, page_ * 18 * 7);
      GameView.AddTouch(2, TouchOption.Create(2));
      DrawButton(g, "删除", 20, 241, 94, 5, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
      DrawButton(g, "关闭", 124, 241, 94, 5, 65558, TouchOption.Create().Margin(10, 10, 10, 10));
    }

    /// <summary>待機画面用のフォームを作成する</summary>
    /// <param name="wait">ウェイト</param>
    public static SubForm CreateWait(int wait)
    {
      return new SubForm(TYPE_WAIT) { wait_ = wait };
    }

    private void InitWait()
    {
    }

    /// <summary>
    /// Counts value1_ down once per update and closes when it reaches zero or below.
    /// </summary>
    private bool UpdateWait()
    {
      --value1_;
      if (value1_ <= 0)
        return Pop();
      return true;
    }

    private void DrawWait(Graphics g)
    {
    }

    /// <summary>
    /// With clear set, replaces menus_ with a copy of menus. Otherwise it copies over the start of
    /// the existing menus_, which must already be at least as long.
    /// </summary>
    private void AddMainMenu(int[] menus, bool clear = true)
    {
      if (clear)
        menus_ = new int[menus.Length];
      for (int index = 0; index < menus.Length; ++index)
        menus_[index] = menus[index];
    }

    private void AddSubMenu(int[] menus, bool clear = true)
    {
      if (clear)
        subMenus_ = new int[menus.Length];
      for (int index = 0; index < menus.Length; ++index)
        subMenus_[index] = menus[index];
    }

    /// <summary>
    /// Grows the array by one and appends menuId. A null array counts as empty, and the ref
    /// parameter replaces the caller's array.
    /// </summary>
    private void AddMenu(ref int[] menus, int menuId)
    {
      if (menus == null)
        menus = new int[0];
      int[] newMenus = new int[menus.Length + 1];
      if (menus.Length > 0)
        Array.Copy(menus, 0, newMenus, 0, menus.Length);
      newMenus[menus.Length] = menuId;
      menus = newMenus;
    }

    /// <summary>
    /// Caches the summary figures shown by the main menu, then builds the menus. The scroll list is
    /// created last because its size comes from subMenus_, which AddSubMenu fills using select_.
    /// </summary>
    private void InitMainMenu()
    {
      focus_ = 0;
      value1_ = apdat_.map_.TotalCustomers();
      value2_ = apdat_.TotalProperty();
      value3_ = apdat_.map_.AverageQuality();
      game.BalanceRecordManager instance = game.BalanceRecordManager.GetInstance();
      longValue1_ = instance.ComputeIncomeSubtotal(game.BalanceRecordPeriod.Monthly);
      AddMainMenu(MAIN_MENU);
      AddSubMenu(SUB_MENU[select_]);
      UpdateSoftLabel();
      scrollList_ = new ScrollList(1, 5, subMenus_.Length, subMenus_.Length, 36, 2, 786432, 0, true);
    }
  }
}
