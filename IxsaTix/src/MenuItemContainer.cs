/*
 * Models a vertical menu. Each frame, MenuItemContainer reads the shared input state, moves the
 * selection between visible items, and runs either the selected item's select handler or the
 * menu's cancel handler. It then calls the selected item's OnUpdate, which the integer,
 * enumeration and boolean items use to change their value on left and right and to notify a change
 * handler. Menu sounds go through MenuEventManager, which forwards to one replaceable
 * MenuSoundEvents handler whose default methods do nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace IxsaTix
{
    public class MenuSoundEvents
    {
        public virtual void TriggerMenuSelect() { }
        public virtual void TriggerMenuCancel() { }
        public virtual void TriggerMenuUp(int OldIndex, int NewIndex, int NumIndices) { }
        public virtual void TriggerMenuDown(int OldIndex, int NewIndex, int NumIndices) { }
    }

    public class MenuEventManager
    {
        /// <summary>
        /// Shared by every menu, so replacing it redirects all menu sounds at once.
        /// </summary>
        public static MenuSoundEvents Handler = new MenuSoundEvents();

        public static void TriggerMenuSelect()
        {
            Handler.TriggerMenuSelect();
        }

        public static void TriggerMenuCancel()
        {
            Handler.TriggerMenuCancel();
        }

        public static void TriggerMenuUp(int OldIndex, int NewIndex, int NumIndices)
        {
            Handler.TriggerMenuUp(OldIndex, NewIndex, NumIndices);
        }

        public static void TriggerMenuDown(int OldIndex, int NewIndex, int NumIndices)
        {
            Handler.TriggerMenuDown(OldIndex, NewIndex, NumIndices);
        }
    }

    public class MenuItem
    {
        public delegate void MenuItemEvent(MenuItem mi);
        public delegate bool MenuItemEventQuery(MenuItem mi);

        public MenuItem()
        {
            Text = "";
            OnItemSelected = null;
        }

        public MenuItem(string _text, MenuItemEvent _handler)
        {
            Text = _text;
            OnItemSelected = _handler;
        }

        public MenuItem(string _text, string description, MenuItemEvent _handler)
        {
            Text = _text;
            OnItemSelected = _handler;
        }

        /// <summary>
        /// An item without a visibility query is always visible. The query runs on each access, so
        /// visibility can change between frames.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return (OnIsItemVisible == null || OnIsItemVisible(this));
            }
        }

        public string Text;
        public MenuItemEvent OnItemSelected;
        public MenuItemEventQuery OnIsItemVisible;
        /// <summary>
        /// Called by MenuItemContainer.Update every frame, but only while this item is the selected
        /// one.
        /// </summary>
        public MenuItemEvent OnUpdate;
        public object Tag;
    }

    public class UpdateIntegerMenuItem : MenuItem
    {
        /// <summary>
        /// DefaultValue is not checked against the range; the first left or right press clamps it.
        /// </summary>
        public UpdateIntegerMenuItem(int DefaultValue, int MinValue, int MaxValue, int ChangeIncrement)
        {
            OnUpdate = new MenuItemEvent(MyUpdate);
            MyValue = DefaultValue;
            MyMinValue = MinValue;
            MyMaxValue = MaxValue;
            MyChangeIncrement = ChangeIncrement;
        }

        public UpdateIntegerMenuItem(int DefaultValue, int MinValue, int MaxValue, int ChangeIncrement, MenuItemEvent ChangeHandler)
        {
            OnUpdate = new MenuItemEvent(MyUpdate);
            MyValue = DefaultValue;
            MyMinValue = MinValue;
            MyMaxValue = MaxValue;
            MyChangeIncrement = ChangeIncrement;
            OnValueChanged = ChangeHandler;
        }

        void MyUpdate(MenuItem self)
        {
            if (SharedGlobals.IM.IsMenuLeft())
            {
                // Steps clamp to the limits: at 3 with increment 5 and minimum 0, left gives 0.
                // The change handler fires on every press, even when the value was already at the
                // limit.
                MyValue -= MyChangeIncrement;

                if (MyValue < MyMinValue)
                {
                    MyValue = MyMinValue;
                }

                if (OnValueChanged != null)
                {
                    OnValueChanged(self);
                }
            }
            else if (SharedGlobals.IM.IsMenuRight())
            {
                MyValue += MyChangeIncrement;

                if (MyValue > MyMaxValue)
                {
                    MyValue = MyMaxValue;
                }

                if (OnValueChanged != null)
                {
                    OnValueChanged(self);
                }
            }
        }

        public int Value { get { return MyValue; } }

        public MenuItemEvent OnValueChanged;

        protected int MyValue;
        protected int MyChangeIncrement;
        protected int MyMinValue;
        protected int MyMaxValue;
    }

    /// <summary>
    /// Cycles through a list of strings, wrapping at both ends, and shows the current string as the
    /// item's Text.
    /// </summary>
    public class UpdateEnumerationMenuItem : MenuItem
    {
        protected UpdateEnumerationMenuItem()
        {
        }

        /// <summary>
        /// The list must be non-empty and defaultIndex must lie inside it, because Text is read
        /// from values[defaultIndex] at once. The list is kept by reference, so later edits to it
        /// are seen here.
        /// </summary>
        protected void SetList(List<string> values, int defaultIndex, MenuItemEvent ChangeHandler)
        {
            OnUpdate = new MenuItemEvent(MyUpdate);
            OnValueChanged = ChangeHandler;
            MyEnumerations = values;
            MyValue = defaultIndex;
            Text = values[MyValue];
        }
        public UpdateEnumerationMenuItem(List<string> values, int defaultIndex, MenuItemEvent ChangeHandler)
        {
            SetList(values, defaultIndex, ChangeHandler);
        }

        void MyUpdate(MenuItem self)
        {
            if (SharedGlobals.IM.IsMenuLeft())
            {
                // Wraps from the first entry to the last: with three entries, left at 0 gives 2.
                if (MyValue == 0)
                {
                    MyValue = MyEnumerations.Count - 1;
                }
                else
                {
                    MyValue--;
                }
                Text = MyEnumerations[MyValue];

                if (OnValueChanged != null)
                {
                    OnValueChanged(self);
                }
            }
            else if (SharedGlobals.IM.IsMenuRight() || SharedGlobals.IM.IsMenuSelect())
            {
                // Select also advances, so pressing select on this item steps forward just like
                // right; with three entries, 2 wraps to 0.
                MyValue = (MyValue + 1) % MyEnumerations.Count;
                Text = MyEnumerations[MyValue];

                if (OnValueChanged != null)
                {
                    OnValueChanged(self);
                }
            }
        }

        public int Value { get { return MyValue; } }

        public MenuItemEvent OnValueChanged;

        List<string> MyEnumerations;
        protected int MyValue;
    }

    public class UpdateBooleanMenuItem : UpdateEnumerationMenuItem
    {
        /// <summary>
        /// Index 0 is the disabled label and 1 the enabled one, so Value is 1 when enabled.
        /// </summary>
        public UpdateBooleanMenuItem(string Prefix, bool DefaultEnabled, MenuItemEvent ChangeHandler)
        {
            List<String> L = new List<String>();
            L.Add(Prefix + ": Disabled");
            L.Add(Prefix + ": Enabled");

            SetList(L, DefaultEnabled ? 1 : 0, ChangeHandler);
            // Calls the handler once at construction so it receives the initial state.
            if (OnValueChanged != null)
            {
                OnValueChanged(this);
            }
        }
    }

    public class MenuItemContainer
    {
        public delegate void MenuEvent(MenuItemContainer sourceMenu);

        /// <summary>
        /// When true, the select, cancel, up and down sounds are not triggered.
        /// </summary>
        public bool MySilenceIsGolden;
        public List<MenuItem> MenuItems = new List<MenuItem>();
        /// <summary>
        /// Indexes MenuItems including hidden items and is not range-checked when set; Update and
        /// Draw compare against it as it stands.
        /// </summary>
        public int MenuItemIndex;

        public MenuEvent OnMenuCancelled;

        /// <summary>
        /// Layout in pixels: the left edge, the top of the first item, the full width, the item
        /// height and the gap between items.
        /// </summary>
        public float DisplayX = 50;
        public float DisplayY = 260;
        public float DisplayWidth = 700;
        public float DisplayItemHeight = 50;
        public float DisplayItemPad = 10;

        public MenuItemContainer()
        {
        }

        public MenuItem Add(string _text, MenuItem.MenuItemEvent _onClicked)
        {
            MenuItem mi = new MenuItem(_text, _onClicked);
            MenuItems.Add(mi);
            return mi;
        }

        public void Add(MenuItem item)
        {
            MenuItems.Add(item);
        }

        /// <summary>
        /// Order matters: navigation first, then cancel or select (cancel wins when both register),
        /// then the selected item's OnUpdate. Because OnUpdate runs in the same frame as select, a
        /// value item that reacts to select changes its value on the same press that invoked
        /// OnItemSelected.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (false == SharedGlobals.Game.IsActive)
            {
                return;
            }

            if (SharedGlobals.IM.IsMenuUp())
            {
                ChangeSelectedItem(-1);
            }
            else if (SharedGlobals.IM.IsMenuDown())
            {
                ChangeSelectedItem(1);
            }

            if (SharedGlobals.IM.IsMenuCancel())
            {
                // Cancel only takes effect when a handler is set. The sound plays after the
                // handler, and the selection returns to the first item even if that item is
                // hidden.
                if (OnMenuCancelled != null)
                {
                    OnMenuCancelled(this);

                    if (!MySilenceIsGolden)
                    {
                        MenuEventManager.TriggerMenuCancel();
                    }

                    MenuItemIndex = 0;
                }
            }
            else if (SharedGlobals.IM.IsMenuSelect())
            {
                // The bounds check covers an empty menu or an index set out of range from outside.
                if ((MenuItemIndex >= 0) && (MenuItemIndex < MenuItems.Count))
                {
                    if (!MySilenceIsGolden)
                    {
                        MenuEventManager.TriggerMenuSelect();
                    }

                    if (MenuItems[MenuItemIndex].OnItemSelected != null)
                    {
                        MenuItems[MenuItemIndex].OnItemSelected(MenuItems[MenuItemIndex]);
                    }
                }
            }

            // Checked again because a select or cancel handler may have changed MenuItems or
            // MenuItemIndex.
            if ((MenuItemIndex >= 0) && (MenuItemIndex < MenuItems.Count))
            {
                MenuItem mi = MenuItems[MenuItemIndex];
                if (mi.OnUpdate != null)
                {
                    mi.OnUpdate(mi);
                }
            }
        }

        /// <summary>
        /// Walks from the current index by delta until it finds a visible item, without wrapping;
        /// if it reaches an end first, the selection stays put. For example, with A visible, B
        /// hidden, C visible and index 0, delta 1 skips B, selects C and reports TriggerMenuDown(0,
        /// 2, 3). The sound fires before the index changes, so handlers see both the old and new
        /// indices.
        /// </summary>
        public void ChangeSelectedItem(int delta)
        {
            for (int i = MenuItemIndex + delta; ((i >= 0) && (i < MenuItems.Count)); i += delta)
            {
                if (MenuItems[i].IsVisible == false)
                    continue;

                if (MySilenceIsGolden == false)
                {
                    if (delta < 0)
                    {
                        MenuEventManager.TriggerMenuUp(MenuItemIndex, i, MenuItems.Count);
                    }
                    else
                    {
                        MenuEventManager.TriggerMenuDown(MenuItemIndex, i, MenuItems.Count);
                    }
                }

                MenuItemIndex = i;
                break;
            }
        }

        public void Draw(GameTime gameTime)
        {
            UIHelper.Batch.Begin();

            // Draw the menu items
            float x = this.DisplayX;
            float width = this.DisplayWidth;
            float height = this.DisplayItemHeight;
            float pad = this.DisplayItemPad;

            float yL = this.DisplayY;
            // Counts every item, hidden or not, so it stays comparable to MenuItemIndex.
            int menuIndex = 0;
            float localWidthOffset;
            float localHeightOffset;
            foreach (MenuItem siblingOption in MenuItems)
            {
                if (siblingOption.IsVisible)
                {
                    // Unselected items are narrowed by 100 and shifted right by 50 so they stay
                    // centered (x 100, width 600 with the defaults). The selected item keeps full
                    // width, grows 10 taller and is shifted up 5.
                    localWidthOffset = (menuIndex == MenuItemIndex) ? 0.0f : (-100.0f);
                    localHeightOffset = (menuIndex == MenuItemIndex) ? 10.0f : 0.0f;

                    UIHelper.DrawTextBox(siblingOption.Text,
                                         x - localWidthOffset * 0.5f, yL - localHeightOffset * 0.5f,
                                         width + localWidthOffset, height + localHeightOffset,
                                         ColorEx.MenuBg,
                                         menuIndex == MenuItemIndex ? ColorEx.MenuFgSelected : ColorEx.MenuFgNotSelected,
                                         true);

                    // The step uses the base height, so the selected item's extra 10 pixels use up
                    // the padding above and below it instead of moving later items; hidden items
                    // leave no gap.
                    yL += height + pad;
                }

                menuIndex++;
            }

            UIHelper.Batch.End();
        }
    }
}
