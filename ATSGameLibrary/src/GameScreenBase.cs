using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ATSGameLibrary
{
    /// <summary>
    /// Where a screen is in its transition on or off.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// One layer of the screen stack. The screen slides on when added and off when it exits or
    /// another screen covers it; an exiting screen removes itself once it is fully off.
    /// </summary>
    public abstract class GameScreenBase
    {
        #region Fields

        ContentManager content;
        bool otherScreenHasFocus;

        #endregion

        #region Properties

        /// <summary>
        /// A popup does not cover the screens beneath it, so they stay drawn.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 1 when the screen is fully off, 0 when fully on.
        /// </summary>
        public float TransitionPosition { get; protected set; }

        public float TransitionAlpha
        {
            get { return 1f - TransitionPosition; }
        }

        public ScreenState ScreenState { get; protected set; }

        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// True when no other screen has the focus and this one is on or coming on.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        public ScreenManager ScreenManager { get; internal set; }

        public Game Game
        {
            get { return ScreenManager.Game; }
        }

        /// <summary>
        /// The screen's own content manager, made on first use; UnloadContent unloads it.
        /// </summary>
        public ContentManager ContentManager
        {
            get
            {
                if (content == null)
                {
                    content = new ContentManager(Game.Services, Game.Content.RootDirectory);
                }
                return content;
            }
        }

        #endregion

        protected GameScreenBase()
        {
            TransitionPosition = 1f;
        }

        #region Content

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
            if (content != null)
            {
                content.Unload();
            }
        }

        #endregion

        #region Update, Input and Draw

        /// <summary>
        /// Moves the transition on or off; runs whether or not the screen has the focus.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves TransitionPosition one frame towards 0 (direction -1) or 1 (direction 1);
        /// returns false once it has arrived.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = 1f;
            if (time != TimeSpan.Zero)
            {
                delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            TransitionPosition += delta * direction;

            if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        public virtual void HandleInput(InputState input)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        #endregion

        /// <summary>
        /// Transitions the screen off and then removes it; with no off time it goes at once.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                IsExiting = true;
            }
        }
    }
}
