/*
 * Checks the screen library's behaviour through small fakes: a screen that counts input calls, a
 * three-entry menu, and a Press helper that advances one keyboard slot by a frame. Each test
 * builds its own ScreenManager or InputState and steps it with Frame durations from GameDriver, so
 * screen states, transition timing, new-press detection and timer expiry are traced frame by
 * frame. The last test covers the linked-list wrap helpers and ShuffleList.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ATSGameLibrary;
using Xunit;
using static BadGolf.Tests.GameDriver;

namespace BadGolf.Tests
{
    /// <summary>
    /// The screen library's rules the game's screens rely on. The manager is made without a Game:
    /// only content and drawing need one. In the TimerManager collection because the timers are
    /// one shared instance.
    /// </summary>
    [Collection("TimerManager")]
    public class LibraryTests
    {
        /// <summary>
        /// Its only behaviour is counting HandleInput calls, so a test can tell which screen in the
        /// stack was given input.
        /// </summary>
        class TestScreen : GameScreenBase
        {
            public int InputCalls;

            public TestScreen(bool popup, double transitionMs)
            {
                IsPopup = popup;
                // Both directions share one duration; zero makes a screen jump straight to Active
                // and lets ExitScreen remove it at once.
                TransitionOnTime = TransitionOffTime = TimeSpan.FromMilliseconds(transitionMs);
            }

            public override void HandleInput(InputState input)
            {
                InputCalls++;
            }
        }

        /// <summary>
        /// Exposes the protected selection index and entries so tests can read wrap-around and
        /// attach Selected handlers.
        /// </summary>
        class TestMenu : MenuScreen
        {
            public TestMenu()
                : base("Menu", PlayerIndex.One)
            {
                MenuEntries.Add(new MenuEntry("a"));
                MenuEntries.Add(new MenuEntry("b"));
                MenuEntries.Add(new MenuEntry("c"));
            }

            public int Selected
            {
                get { return SelectedEntry; }
            }

            public MenuEntry Entry(int i)
            {
                return MenuEntries[i];
            }
        }

        static void Press(InputState input, Keys key)
        {
            // Shifts slot 0's current state into its last state, then sets a state with only the
            // given key down; the same key twice in a row is therefore held, not newly pressed,
            // and other slots are untouched.
            input.LastKeyboardStates[0] = input.CurrentKeyboardStates[0];
            input.CurrentKeyboardStates[0] = new KeyboardState(key);
        }

        [Fact]
        public void TopScreenTakesInputAndOnlyNonPopupsCover()
        {
            ScreenManager manager = new ScreenManager(null);
            TestScreen bottom = new TestScreen(false, 0);
            TestScreen popup = new TestScreen(true, 0);
            manager.AddScreen(bottom);
            manager.AddScreen(popup);
            manager.Update(Frame(16));

            // The popup does not cover the screen below, so it stays Active, but only the top
            // screen has focus: IsActive is false and it got no input.
            Assert.Equal(ScreenState.Active, bottom.ScreenState);
            Assert.False(bottom.IsActive);
            Assert.Equal(0, bottom.InputCalls);
            Assert.Equal(1, popup.InputCalls);

            TestScreen top = new TestScreen(false, 0);
            manager.AddScreen(top);
            manager.Update(Frame(16));

            // A non-popup on top hides every screen below it, and the popup, no longer top, gets
            // no further input.
            Assert.Equal(ScreenState.Hidden, bottom.ScreenState);
            Assert.Equal(ScreenState.Hidden, popup.ScreenState);
            Assert.Equal(1, popup.InputCalls);
            Assert.Equal(1, top.InputCalls);
            Assert.True(top.IsActive);
        }

        [Fact]
        public void TransitionsEndActiveAndExitRemovesTheScreen()
        {
            ScreenManager manager = new ScreenManager(null);
            TestScreen screen = new TestScreen(false, 100);
            manager.AddScreen(screen);

            // With a 100 ms transition the screen is still on its way in at 60 ms; at 120 ms it is
            // Active with full alpha.
            manager.Update(Frame(60));
            Assert.Equal(ScreenState.TransitionOn, screen.ScreenState);
            manager.Update(Frame(60));
            Assert.Equal(ScreenState.Active, screen.ScreenState);
            Assert.Equal(1f, screen.TransitionAlpha);

            // After one 60 ms frame the screen is still listed; it is removed only once the
            // off-transition completes.
            screen.ExitScreen();
            manager.Update(Frame(60));
            Assert.Equal(ScreenState.TransitionOff, screen.ScreenState);
            Assert.Single(manager.GetScreens());
            manager.Update(Frame(60));
            Assert.Empty(manager.GetScreens());

            TestScreen instant = new TestScreen(false, 0);
            manager.AddScreen(instant);
            // With zero off-time the screen is removed inside ExitScreen itself, before any
            // Update.
            instant.ExitScreen();
            Assert.Empty(manager.GetScreens());
        }

        [Fact]
        public void MenuSelectionWrapsAndSelectRaisesSelected()
        {
            TestMenu menu = new TestMenu();
            InputState input = new InputState();
            object sender = null;
            menu.Entry(2).Selected += (s, e) => sender = s;

            // Selection starts at entry 0, so Up wraps to the last entry, 2.
            Press(input, Keys.Up);
            menu.HandleInput(input);
            Assert.Equal(2, menu.Selected);
            // Up is still held from the previous frame, so it is not a new press and the selection
            // stays put.
            Press(input, Keys.Up);
            menu.HandleInput(input);
            Assert.Equal(2, menu.Selected);

            // Enter raises the selected entry's Selected event with that entry as sender.
            Press(input, Keys.Enter);
            menu.HandleInput(input);
            Assert.Same(menu.Entry(2), sender);

            // Down from the last entry wraps to 0.
            Press(input, Keys.Down);
            menu.HandleInput(input);
            Assert.Equal(0, menu.Selected);
        }

        [Fact]
        public void NewPressIsOneFrameAndAnyPlayerSaysWho()
        {
            InputState input = new InputState();
            PlayerIndex player;

            Press(input, Keys.Space);
            // With no player given, a press in keyboard slot 0 reports PlayerIndex.One; asking for
            // player Two looks only at slot 1.
            Assert.True(input.IsNewKeyPress(Keys.Space, null, out player));
            Assert.Equal(PlayerIndex.One, player);
            Assert.False(input.IsNewKeyPress(Keys.Space, PlayerIndex.Two, out player));

            // Space again is held, not new: menu select fails while IsKeyDown still sees it.
            Press(input, Keys.Space);
            Assert.False(input.IsMenuSelect(null, out player));
            Assert.True(input.IsKeyDown(Keys.Space, null, out player));

            // B on the third gamepad is a cancel for any player and reports Three, but not for
            // player One.
            input.CurrentGamePadStates[2] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.B);
            Assert.True(input.IsMenuCancel(null, out player));
            Assert.Equal(PlayerIndex.Three, player);
            Assert.False(input.IsMenuCancel(PlayerIndex.One, out player));

            // Update moves each current state into last, so slot 0's last state now holds Space.
            input.Update();
            Assert.Equal(new KeyboardState(), input.CurrentKeyboardStates[1]);
            Assert.Equal(new KeyboardState(Keys.Space), input.LastKeyboardStates[0]);
        }

        [Fact]
        public void TimersExpireOnceOrRepeatUntilTurnedOff()
        {
            int oneShot = 0, repeats = 0, chained = 0;
            // The one-shot's callback adds a 10 ms timer to the same manager, so a timer added
            // during expiry must still run.
            Timer timer = TimerManager.Instance.Add(100, t =>
            {
                oneShot++;
                TimerManager.Instance.Add(10, c => chained++);
            });
            Timer repeating = new Timer();
            repeating.MillisecondsUntilExpire = 100;
            repeating.Repeating = true;
            // After the first expiry repeats is 1 and it keeps going; after the second it is 2 and
            // it stops.
            repeating.OnTimerExpired += t => t.Repeating = ++repeats < 2;
            repeating.Start();

            // 60 of 100 ms gone, so the lerp from 0 to 10 gives 6 and the one-shot has not fired.
            TimerManager.Instance.Update(Frame(60));
            Assert.Equal(6f, timer.FloatLerp(0f, 10f), 3);
            Assert.Equal(0, oneShot);

            // Five more frames reach 360 ms: the one-shot fires at 100, the chained timer on a
            // later frame, the repeating one at 100 and 200 only, and the expired timer's lerp
            // stays at 10.
            for (int i = 0; i < 5; i++)
            {
                TimerManager.Instance.Update(Frame(60));
            }
            Assert.Equal(1, oneShot);
            Assert.Equal(1, chained);
            Assert.Equal(2, repeats);
            Assert.Equal(10f, timer.FloatLerp(0f, 10f));
        }

        [Fact]
        public void RingWrapsBothWaysAndShuffleKeepsTheItems()
        {
            LinkedList<int> ring = new LinkedList<int>(new int[] { 1, 2, 3 });
            // NextOrFirst on the last node wraps to the first, PreviousOrLast on the first wraps
            // to the last, and elsewhere they act as plain Next.
            Assert.Equal(1, ring.Last.NextOrFirst().Value);
            Assert.Equal(3, ring.First.PreviousOrLast().Value);
            Assert.Equal(2, ring.First.NextOrFirst().Value);

            List<int> items = new List<int> { 1, 2, 3, 4, 5 };
            // A different list object with the same items comes back, so sorting it must give back
            // the input.
            List<int> shuffled = (List<int>)Utility.ShuffleList(items);
            Assert.NotSame(items, shuffled);
            shuffled.Sort();
            Assert.Equal(items, shuffled);
        }
    }
}
