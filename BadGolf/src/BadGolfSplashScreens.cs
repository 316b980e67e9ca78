/*
 * Shows a sequence of full-screen images: first one second of black, then each image fades in,
 * holds, and fades out, in the order LoadContent adds them. The last image only fades in and then
 * stays on screen. Each phase is a Timer whose expiry handler nulls its own field and starts the
 * next phase, and Draw decides what to render by which timer fields are non-null. A menu select
 * from any player plays a swing sound at any time and loads the main menu for that player.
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
    public class BadGolfSplashScreens : GameScreenBase
    {
        List<Texture2D> Images;
        /// <summary>
        /// Index into Images of the picture being shown. It only moves forward, from 0 up to
        /// Images.Count - 1.
        /// </summary>
        int CurrentScreenIndex;

        Timer tStart;
        Timer tFadeIn;
        Timer tStill;
        Timer tFadeOut;
        SoundEffect SwingSound;

        public BadGolfSplashScreens()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.0);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.25);

            Images = new List<Texture2D>();
            CurrentScreenIndex = 0;

            tStart = new Timer();
            tStart.MillisecondsUntilExpire = 1000;
            tStart.OnTimerExpired += tStart_OnTimerExpired;
            tStart.Start();
        }

        /// <summary>
        /// On the last image no hold timer is started, so the sequence stops there and the image
        /// stays.
        /// </summary>
        void tFadeIn_OnTimerExpired(Timer t)
        {
            tFadeIn = null;
            if (CurrentScreenIndex < Images.Count - 1)
            {
                tStill = new Timer();
                tStill.MillisecondsUntilExpire = 500;
                tStill.OnTimerExpired += tStill_OnTimerExpired;
                tStill.Start();
            }
            

        }

        void tStill_OnTimerExpired(Timer t)
        {
            tStill = null;
            // Fade-out is only scheduled before the last image.
            if (CurrentScreenIndex < Images.Count - 1)
            {
                tFadeOut = new Timer();
                tFadeOut.MillisecondsUntilExpire = 500;
                tFadeOut.OnTimerExpired += tFadeOut_OnTimerExpired;
                tFadeOut.Start();
            }

        }

        /// <summary>
        /// With three images, index 0 goes to 1 and then 2, starting a new fade-in each time. If
        /// the increment reaches Images.Count, the index is stepped back so Draw stays inside the
        /// list.
        /// </summary>
        void tFadeOut_OnTimerExpired(Timer t)
        {
            tFadeOut = null;
            CurrentScreenIndex++;
            if (CurrentScreenIndex == Images.Count)
            {
                CurrentScreenIndex--;
            }
            else
            {
                tFadeIn = new Timer();
                tFadeIn.MillisecondsUntilExpire = 500;
                tFadeIn.OnTimerExpired += tFadeIn_OnTimerExpired;
                tFadeIn.Start();
            }
        }

        void tStart_OnTimerExpired(Timer t)
        {
            tStart = null;
            tFadeIn = new Timer();
            tFadeIn.MillisecondsUntilExpire = 500;
            tFadeIn.OnTimerExpired += tFadeIn_OnTimerExpired;
            tFadeIn.Start();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The order added here is the display order, and the last entry is the image left
            // showing at the end.
            Images.Add(ContentManager.Load<Texture2D>("Images\\FarseerLogo"));
            Images.Add(ContentManager.Load<Texture2D>("Images\\MercuryLogo"));
            Images.Add(ContentManager.Load<Texture2D>("Images\\TitleScreen"));

            SwingSound = ScreenManager.ContentManager.Load<SoundEffect>("sounds\\swing");
        }

        /// <summary>
        /// A menu select by any player makes that player the controlling one and opens the main menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex player;
            if (input.IsMenuSelect(null, out player))
            {
                SwingSound.Play();
                ScreenManager.ControllingPlayer = player;
                BadGolfLoadingScreen.Load(ScreenManager, false,
                    new BackgroundScreen(@"Images\MainMenuBack"),
                    new BadGolfMainMenuScreen(player));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // While tStart is still set, only the black clear is shown.
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            if (tStart != null)
                return;

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(Images[CurrentScreenIndex],
                                           Vector2.Zero,
                                           Color.White);
            ScreenManager.SpriteBatch.End();

            if (tFadeIn != null)
            {
                // The fade amount runs from 1 toward 0 as tFadeIn runs, revealing the image.
                // During fade-out it runs from 0 toward 1, hiding it.
                ScreenManager.FadeBackBufferToBlack(tFadeIn.FloatLerp(1f, 0f));
            }
            if (tFadeOut != null)
            {
                ScreenManager.FadeBackBufferToBlack(tFadeOut.FloatLerp(0f, 1f));
            }


            base.Draw(gameTime);
        }

    }
}
