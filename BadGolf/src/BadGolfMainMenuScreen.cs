/*
 * Runs the main menu, which the splash screens open once a player presses select.
 * InitializeMenuEntries rebuilds the entry list from the current trial flag, so the list changes
 * whenever that flag is re-read. In trial mode, a repeating one-second timer polls
 * Guide.IsTrialMode, and Update watches the Guide closing; both rebuild the menu so the "Buy Game"
 * entry goes away after a purchase. Update also loads the course data once, after the Guide is no
 * longer showing. Cancelling removes this screen and goes back to the splash screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ATSGameLibrary;

namespace BadGolf
{
    class BadGolfMainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Set while the Guide overlay is up, or when the marketplace is opened, so that Update can
        /// rebuild the menu once the overlay closes.
        /// </summary>
        bool WasGuideShowing = false;
        /// <summary>
        /// Makes sure CourseData.LoadCourses runs only once for each instance of this screen.
        /// </summary>
        bool LoadedCourses = false;
        bool IsTrialMode = true;

        public BadGolfMainMenuScreen(PlayerIndex player)
            : base("Bad Golf", player)
        {
            IsTrialMode = Guide.IsTrialMode;
            // The polling timer is only started for trial copies, because only they can change to
            // full mode while the menu is open.
            if (IsTrialMode)
            {
                Timer trialTimer = new Timer();
                trialTimer.MillisecondsUntilExpire = 1000;
                trialTimer.Repeating = true;
                trialTimer.OnTimerExpired += CheckIsTrialMode_OnTimerExpired;
                trialTimer.Start();
            }
            InitializeMenuEntries();
        }

        /// <summary>
        /// Entries are added in the order Play, Buy Game (trial only), Credits, Exit. Clearing
        /// first means repeated calls from the timer or from Update replace the list and do not
        /// append a second copy.
        /// </summary>
        private void InitializeMenuEntries()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime =
                TimeSpan.FromSeconds(0.5);

            MenuEntry playMenuEntry = new MenuEntry("Play");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            playMenuEntry.Selected += MultiPlayerMenuEntrySelected;
            creditsMenuEntry.Selected += creditsMenuEntry_Selected;
            exitMenuEntry.Selected += exitMenuEntry_Selected;

            MenuEntries.Clear();
            MenuEntries.Add(playMenuEntry);
            if (IsTrialMode)
            {
                MenuEntry BuyMenuEntry = new MenuEntry("Buy Game");
                BuyMenuEntry.Selected += BuyGameMenuEntrySelected;
                MenuEntries.Add(BuyMenuEntry);
            }
                MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Once the game is no longer in trial mode, clearing Repeating on the timer that fired
        /// ends the polling, and the rebuild drops the "Buy Game" entry.
        /// </summary>
        private void CheckIsTrialMode_OnTimerExpired(Timer t)
        {
            IsTrialMode = Guide.IsTrialMode;
            if (!IsTrialMode)
            {
                t.Repeating = false;
                InitializeMenuEntries();
            }
        }

        void creditsMenuEntry_Selected(object sender, EventArgs e)
        {
            BadGolfLoadingScreen.Load(ScreenManager, false, new BadGolfCreditsScreen());
        }

        void exitMenuEntry_Selected(object sender, EventArgs e)
        {
            Game.Exit();
        }

        public override void LoadContent()
        {
            base.LoadContent();
       }

        void MultiPlayerMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new BadGolfControllerSelectionScreen(ScreenManager.ControllingPlayer));
        }

        /// <summary>
        /// Has three outcomes: open the marketplace, open the sign-in pane when no gamer is signed
        /// in on the controlling pad, or show a single-button alert when the signed-in account
        /// cannot purchase.
        /// </summary>
        protected virtual void BuyGameMenuEntrySelected(object sender, EventArgs e)
        {
            if (ScreenManager.ControllingPlayer.CanPurchaseContent())
            {
                Guide.ShowMarketplace(ScreenManager.ControllingPlayer);
                // Set here as well as in Update, so the trial flag is read again after the
                // marketplace closes.
                WasGuideShowing = true;
            }
            else
            {
                if (Gamer.SignedInGamers[ScreenManager.ControllingPlayer] == null)
                {
                    // Asks for one sign-in pane, limited to online accounts.
                    Guide.ShowSignIn(1, true);
                }
                else
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("OK");
                    // No callback or state is passed, so dismissing the box only closes it.
                    Guide.BeginShowMessageBox(ScreenManager.ControllingPlayer, "Can't Purchase", "The signed in account on this controller is unable to make " +
                        "Marketplace purchase.  Please use an account that is able to purchase from the Marketplace.",
                        buttons, 0, MessageBoxIcon.Alert, null, null);
                }
            }
        }

        protected override void OnCancel()
        {
            ScreenManager.RemoveScreen(this);
            ScreenManager.AddScreen(new BadGolfSplashScreens());
        }

        void ConfirmExitMessageBoxAccepted(object sender, EventArgs e)
        {
            Game.Exit();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Any Guide overlay counts here, not only the marketplace, so closing sign-in or a
            // message box also re-reads the trial flag and rebuilds the menu.
            if (Guide.IsVisible)
            {
                WasGuideShowing = true;
            }
            if (WasGuideShowing && !Guide.IsVisible)
            {
                WasGuideShowing = false;
                IsTrialMode = Guide.IsTrialMode;
                InitializeMenuEntries();
            }


            // Course loading waits until no Guide overlay is visible.
            if (!Guide.IsVisible && !LoadedCourses)
            {
                CourseData.LoadCourses(ScreenManager);
                LoadedCourses = true;
            }

        }


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            Vector2 position = new Vector2(850f, 325f);
            // Squaring the transition position gives an eased slide. At a position of 0.5 the
            // offset is 0.25: entries start at X 786 (850 - 64) while transitioning on, or X 978
            // (850 + 128) otherwise.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];

                // Highlighting is only shown while this screen is active.
                bool isSelected = IsActive && (i == SelectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime, Color.White, Color.Yellow);

                // Move down for the next entry the size of this entry.
                position.Y += menuEntry.GetHeight(this);
            }

            spriteBatch.End();
        }
    }
}
