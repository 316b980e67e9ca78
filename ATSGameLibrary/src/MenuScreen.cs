/*
 * Turns menu input into a moving selection and entry events, and lays the entries out as a centred
 * column. HandleInput changes the SelectedEntry index, which Draw reads to pick the highlighted
 * entry; subclasses fill MenuEntries and hook each entry's Selected event.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ATSGameLibrary
{
    /// <summary>
    /// A screen of menu entries for one player: up and down move the selection round the list,
    /// select raises the selected entry's Selected event, cancel calls OnCancel.
    /// </summary>
    public abstract class MenuScreen : GameScreenBase
    {
        /// <summary>
        /// Passed as a fixed player to every InputState query, so only that player's keys and
        /// buttons act on this menu.
        /// </summary>
        PlayerIndex controllingPlayer;

        protected List<MenuEntry> MenuEntries = new List<MenuEntry>();
        protected int SelectedEntry;
        protected string MenuTitle;

        protected MenuScreen(string menuTitle, PlayerIndex player)
        {
            MenuTitle = menuTitle;
            controllingPlayer = player;
        }

        #region Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Up and down are both read in one frame, so pressing both leaves the selection where
            // it was; with three entries, up from 0 wraps to 2.
            if (input.IsMenuUp(controllingPlayer))
            {
                SelectedEntry--;
                if (SelectedEntry < 0)
                {
                    SelectedEntry = MenuEntries.Count - 1;
                }
            }

            if (input.IsMenuDown(controllingPlayer))
            {
                SelectedEntry++;
                if (SelectedEntry >= MenuEntries.Count)
                {
                    SelectedEntry = 0;
                }
            }

            // Select is checked first, so a frame with both select and cancel only selects.
            if (input.IsMenuSelect(controllingPlayer, out playerIndex))
            {
                MenuEntries[SelectedEntry].OnSelectEntry();
            }
            else if (input.IsMenuCancel(controllingPlayer, out playerIndex))
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Backing out of a menu closes it.
        /// </summary>
        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the entries in a column centred on the screen, with the title above them.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.MenuFont;
            Vector2 midPoint = ScreenManager.ScreenMidPoint;

            float height = 0;
            foreach (MenuEntry menuEntry in MenuEntries)
            {
                height += menuEntry.GetHeight(this);
            }

            // MenuEntry.Draw centres text on position.Y, so the start is half a line below the
            // block's top: a 720-high viewport with three 40-pixel entries gives rows centred at
            // 320, 360 and 400.
            Vector2 position = new Vector2(0, midPoint.Y - height / 2 + font.LineSpacing / 2);

            spriteBatch.Begin();

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];
                position.X = midPoint.X - font.MeasureString(menuEntry.Text).X / 2;

                // The highlight shows only while this screen IsActive, so a menu under another
                // focused screen draws every entry white.
                menuEntry.Draw(this, position, IsActive && i == SelectedEntry, gameTime, Color.White, Color.Yellow);

                position.Y += menuEntry.GetHeight(this);
            }

            // titleOrigin is half the measured size, so the title's centre sits one line above the
            // block's top, 260 in the example above.
            Vector2 titlePosition = new Vector2(midPoint.X, midPoint.Y - height / 2 - font.LineSpacing);
            Vector2 titleOrigin = font.MeasureString(MenuTitle) / 2;
            spriteBatch.DrawString(font, MenuTitle, titlePosition, Color.White * TransitionAlpha, 0,
                                   titleOrigin, 1f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
