using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ATSGameLibrary;
using Xunit;
using BadGolfGame = BadGolf.BadGolf;

namespace BadGolf.Tests
{
    /// <summary>
    /// Frames, input states that hold one press, and frames of the real game, shared by the game's tests.
    /// </summary>
    static class GameDriver
    {
        /// <summary>
        /// A frame of the given length.
        /// </summary>
        public static GameTime Frame(double milliseconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }

        public static InputState Press(Keys key)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(key);
            return input;
        }

        public static InputState Press(PlayerIndex player, Buttons button)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[(int)player] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            return input;
        }

        /// <summary>
        /// Runs frames until the condition holds, at most the given number.
        /// </summary>
        public static void StepUntil(BadGolfGame game, Func<bool> done, int frames = 400)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                game.RunOneFrame();
            }
            Assert.True(done());
        }
    }
}
