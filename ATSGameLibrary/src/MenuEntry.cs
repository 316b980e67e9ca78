using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ATSGameLibrary
{
    /// <summary>
    /// One line of text in a MenuScreen; Selected is raised when it is chosen.
    /// </summary>
    public class MenuEntry
    {
        public string Text { get; set; }

        public event EventHandler Selected;

        public MenuEntry(string text)
        {
            Text = text;
        }

        protected internal virtual void OnSelectEntry()
        {
            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Draws the text in the menu font with its left edge at position.X, centred on
        /// position.Y, faded with the screen's transition.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime,
                                 Color color, Color selectedColor)
        {
            SpriteFont font = screen.ScreenManager.MenuFont;
            Color textColor = (isSelected ? selectedColor : color) * screen.TransitionAlpha;
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            screen.ScreenManager.SpriteBatch.DrawString(font, Text, position, textColor, 0, origin, 1f,
                                                        SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.MenuFont.LineSpacing;
        }
    }
}
