/*
 * Runs the lobby where up to four controllers join or leave, pick distinct colors and start the
 * game. The constructor resets the shared color palette and joins the player who opened the
 * screen. LoadContent then lays out four slots from the viewport size, and Update and Draw read
 * those positions, so it must run before either. Update moves a single power value and arrow angle
 * that every joined slot shares. HandleInput changes PlayerList, which Update and Draw read, and
 * on Start or Space passes that list to the course selection screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ATSGameLibrary;
using Microsoft.Xna.Framework.Audio;

namespace BadGolf
{
    /// <summary>
    /// Lobby screen with four slots indexed by (int)PlayerIndex, 0 to 3, each drawing either a join
    /// prompt or a live power meter and arrow.
    /// </summary>
    public class BadGolfControllerSelectionScreen : GameScreenBase
    {

        /// <summary>
        /// Shown in any slot whose controller has not joined.
        /// </summary>
        private const string SignInText = "Join in!";
        private const string SignOutText = "Leave";

        private ContentManager content;
        private SpriteFont font;

        private Texture2D _aButton;
        private Texture2D _bButton;
        private Texture2D _yButton;
        private Texture2D _startButton;
        private Texture2D _dpadleft;
        private Texture2D _dpadright;
        private Texture2D PowerMeterBorder;
        private Texture2D PowerBar;
        private Texture2D _line;
        private Rectangle _horzLine;
        private Rectangle _vertLine;

        private Vector2[] _vecController;
        private Vector2[] _vecButtonSignInText;

        /// <summary>
        /// One oscillating value shared by all slots, so every joined player's bar rises and falls
        /// in step.
        /// </summary>
        float shotPower = 0.0f;
        float maxShotPower = 7500;
        /// <summary>
        /// True while shotPower is rising, false while it is falling.
        /// </summary>
        bool shotPowerDirection = true;
        /// <summary>
        /// One bar rectangle per slot, written by Update for joined players and read by Draw.
        /// </summary>
        Rectangle[] PowerShotLocation;
        private Texture2D arrowTexture;
        /// <summary>
        /// Arrow rotation in radians, shared by all slots.
        /// </summary>
        private float ArrowDirection;
        /// <summary>
        /// Joined players. Both join paths first check for an existing entry, so each PlayerIndex
        /// appears at most once.
        /// </summary>
        private List<Player> PlayerList;

        #region Sounds
        private SoundEffect SwingSound;
        private SoundEffect HoleSound;
        private SoundEffect ErrorSound;
        #endregion

        #region ConstructorsFor Selection Screen
        public BadGolfControllerSelectionScreen(PlayerIndex playerIndex)
        {
            // AllColors is static, so each new lobby rebuilds the palette. After AddFirst the list
            // is [Yellow], and every AddBefore(Last) inserts just before Yellow. For example, the
            // list becomes [DarkOrange, Yellow], then [DarkOrange, Red, Yellow], so Yellow stays
            // last.
            Player.AllColors = new LinkedList<Color>();
            Player.AllColors.AddFirst(Color.Yellow);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.DarkOrange);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.Red);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.Indigo);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.Green);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.PaleGreen);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.DeepPink);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.SteelBlue);
            Player.AllColors.AddBefore(Player.AllColors.Last, Color.LightGray);

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Four entries, one per controller slot.
            _vecController = new Vector2[4];
            _vecButtonSignInText = new Vector2[4];

            PowerShotLocation = new Rectangle[4];

            PlayerList = new List<Player>();
            // The opening player starts already joined, so Start works at once.
            PlayerList.Add(new Player(playerIndex));

            Initialize();
        }
        #endregion

        public override void LoadContent()
        {
            // Created only once, so calling LoadContent again reuses the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            SwingSound = content.Load<SoundEffect>(@"sounds\swing");
            HoleSound = content.Load<SoundEffect>(@"sounds\hole");
            ErrorSound = content.Load<SoundEffect>(@"Sounds\MenuFail");

            // Use player one's viewport to calculate positions.
            int width = ScreenManager.GraphicsDevice.Viewport.Width;
            int height = ScreenManager.GraphicsDevice.Viewport.Height;

            font = ScreenManager.MenuFont;

            _line = content.Load<Texture2D>(@"Images\linepixel");

            _aButton = content.Load<Texture2D>(@"xbox\a");
            _bButton = content.Load<Texture2D>(@"xbox\b");
            _yButton = content.Load<Texture2D>(@"xbox\y");
            _startButton = content.Load<Texture2D>(@"xbox\start");
            _dpadleft = content.Load<Texture2D>(@"xbox\dpadl");
            _dpadright = content.Load<Texture2D>(@"xbox\dpadr");
            PowerMeterBorder = content.Load<Texture2D>(@"images\PowerMeterBorder");
            PowerBar = content.Load<Texture2D>(@"images\PowerBar");
            arrowTexture = content.Load<Texture2D>(@"images\arrow");

            _horzLine = new Rectangle(0, height / 2, width, 1);
            _vertLine = new Rectangle(width / 2, 0, 1, height);

            // The icons sit at 1/5, 2/5, 3/5 and 4/5 of the width, centered by half the A button's
            // width and raised 100 pixels above the middle. For example, a width of 1280 puts the
            // centers at 256, 512, 768 and 1024.
            _vecController[0] = new Vector2(width / 5 - _aButton.Width / 2,
                                            height / 2 - _aButton.Height / 2 - 100);
            _vecController[1] = new Vector2((width / 5) * 2 - _aButton.Width / 2,
                                            height / 2 - _aButton.Height / 2 - 100);
            _vecController[2] = new Vector2((width / 5) * 3 - _aButton.Width / 2,
                                            height / 2 - _aButton.Height / 2 - 100);
            _vecController[3] = new Vector2((width / 5) * 4 - _aButton.Width / 2,
                                            height / 2 - _aButton.Height / 2 - 100);


            // These are the center points for the slot text; Draw subtracts half the measured
            // string width to center it.
            _vecButtonSignInText[0] = new Vector2(width / 5,
                height / 2 + _aButton.Height / 2 - 90);
            _vecButtonSignInText[1] = new Vector2((width / 5) * 2,
                height / 2 + _aButton.Height / 2 - 90);
            _vecButtonSignInText[2] = new Vector2((width / 5) * 3,
                height / 2 + _aButton.Height / 2 - 90);
            _vecButtonSignInText[3] = new Vector2((width / 5) * 4,
                height / 2 + _aButton.Height / 2 - 90);

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }

        private void Initialize()
        {

        }


        /// <summary>
        /// Unloads the content for this screen. This is also where
        /// any unmanaged resources owned by this screen should be released.
        /// </summary>
        public override void UnloadContent()
        {
            // Releases everything loaded through this screen's manager. The font comes from
            // ScreenManager and is not loaded here.
            content.Unload();
        }

        /// <summary>
        /// Updates the power meters and the swaying arrows of the joined players.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update our parent.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            // The meter animates only while this screen has focus.
            if (base.IsActive)
            {
                for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
                {
                    // Each bar is placed 25 pixels left of and 40 pixels below the slot icon. Its
                    // width is the 0 to 100 Lerp of shotPower/maxShotPower; for example, 3750/7500
                    // gives 50 pixels.
                    if (PlayerList.Exists(p => p.PlayerIndex == pi))
                        PowerShotLocation[(int)pi] = new Rectangle(
                            (int)_vecController[(int)pi].X - 25,
                            (int)_vecController[(int)pi].Y + 40,
                            (int)MathHelper.Lerp(0, 100, shotPower / maxShotPower), 22);
                    // Swings around straight up (-90 degrees) by up to one radian each way,
                    // following the sine of total game time. It is recomputed for every slot with
                    // the same value.
                    ArrowDirection = MathHelper.ToRadians(-90) + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds);
                }

                // The meter covers its full range in about 1.5 seconds. A 16 ms frame adds
                // 16/1500*7500 = 80. The Milliseconds component is used, so only the sub-second
                // part of the frame time counts.
                float increment = gameTime.ElapsedGameTime.Milliseconds / 1500.0f * maxShotPower;
                if (shotPowerDirection)
                {
                    shotPower += increment;
                }
                else
                {
                    shotPower -= increment;
                }

                // The value may overshoot the maximum by up to one increment before the direction
                // flips.
                if (shotPower > maxShotPower)
                {
                    shotPowerDirection = false;
                }
                // On falling below zero the value is pinned to 0.1 and starts rising again.
                if (shotPower < 0)
                {
                    shotPowerDirection = true;
                    shotPower = 0.1f;
                }

            }
        }

        /// <summary>
        /// Responds to user input: joining, leaving, changing colors, signing in and starting the game.
        /// </summary>
        /// 
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            List<Color> UnavailableColors;
            Color NewColor;
            // The A button from any controller (null means any player) toggles that controller's
            // membership, and the swing sound plays on both join and leave.
            if (input.IsNewButtonPress(Buttons.A, null, out playerIndex))
            {
                SwingSound.Play();
                if (!PlayerList.Exists(p => p.PlayerIndex == playerIndex))
                {
                    PlayerList.Add(new Player(playerIndex));
                    // Holds the colors of every other joined player, so the new player can take a
                    // color nobody else has.
                    UnavailableColors = new List<Color>();
                    //Get Player's last color
                    NewColor = PlayerList.Find(p => p.PlayerIndex == playerIndex).PlayerColor;
                    //loop all other players get colors
                    foreach (Player p in PlayerList)
                        if (p.PlayerIndex != playerIndex)
                            UnavailableColors.Add(p.PlayerColor);
                    // Only when the new player's starting color is taken does it step NextColor,
                    // repeating until the returned color is not held by anyone else.
                    if (UnavailableColors.Contains(NewColor))
                    {
                        do
                        {
                            NewColor = PlayerList.Find(p => p.PlayerIndex == playerIndex).NextColor();
                        }
                        while (UnavailableColors.Contains(NewColor));
                    }
                }
                else
                    PlayerList.RemoveAll(p => p.PlayerIndex == playerIndex);

            }

            if (input.IsNewButtonPress(Buttons.Y, null, out playerIndex ))
            {
                // Opens the sign-in guide with up to four panes, without limiting it to online
                // profiles.
                Guide.ShowSignIn(4, false);
            }

            // Only joined players can change color. The do-while always steps at least once,
            // skipping over colors other players hold.
            if (input.IsNewButtonPress(Buttons.DPadLeft, null, out playerIndex))
            {
                if (PlayerList.Exists(p => p.PlayerIndex == playerIndex))
                {
                    UnavailableColors = new List<Color>();
                    foreach (Player p in PlayerList)
                        if (p.PlayerIndex != playerIndex)
                            UnavailableColors.Add(p.PlayerColor);
                    do
                    {
                        NewColor = PlayerList.Find(p => p.PlayerIndex == playerIndex).NextColor();
                    }
                    while (UnavailableColors.Contains(NewColor));
                }
            }
            // Same as DPadLeft but steps with PreviousColor.
            if (input.IsNewButtonPress(Buttons.DPadRight, null, out playerIndex))
            {
                if (PlayerList.Exists(p => p.PlayerIndex == playerIndex))
                {
                    UnavailableColors = new List<Color>();
                    foreach (Player p in PlayerList)
                        if (p.PlayerIndex != playerIndex)
                            UnavailableColors.Add(p.PlayerColor);
                    do
                    {
                        NewColor = PlayerList.Find(p => p.PlayerIndex == playerIndex).PreviousColor();
                    }
                    while (UnavailableColors.Contains(NewColor));
                }
            }
            // Unlike the other buttons, B only counts from the controlling player.
            if (input.IsNewButtonPress(Buttons.B, ScreenManager.ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }

            if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
            {
                // Starting needs at least one joined player; otherwise the error sound plays. This
                // screen's PlayerList object is the one handed to the course selection screen.
                if (HowManyPlayers() >= 1)
                {
                    HoleSound.Play();
                    ScreenManager.AddScreen(new BadGolfCourseSelectionScreen(PlayerList));
                }
                else
                    ErrorSound.Play();
            }

            // Keyboard keys carry no real player, so D1 to D4 toggle slots One to Four directly
            // and overwrite the reported index.
            if (input.IsNewKeyPress(Keys.D1, null, out playerIndex))
            {
                SwingSound.Play();
                playerIndex = PlayerIndex.One;
                if (PlayerList.Exists(p => p.PlayerIndex == playerIndex))
                    PlayerList.RemoveAll(p => p.PlayerIndex == playerIndex);
                else
                    PlayerList.Add(new Player(PlayerIndex.One));
            }

            if (input.IsNewKeyPress(Keys.D2, null, out playerIndex))
            {
                SwingSound.Play();
                playerIndex = PlayerIndex.Two;
                if (PlayerList.Exists(p => p.PlayerIndex == PlayerIndex.Two))
                    PlayerList.RemoveAll(p => p.PlayerIndex == PlayerIndex.Two);
                else
                    PlayerList.Add(new Player(PlayerIndex.Two));
            }

            if (input.IsNewKeyPress(Keys.D3, null, out playerIndex))
            {
                SwingSound.Play();
                playerIndex = PlayerIndex.Three;
                if (PlayerList.Exists(p => p.PlayerIndex == PlayerIndex.Three))
                    PlayerList.RemoveAll(p => p.PlayerIndex == PlayerIndex.Three);
                else
                    PlayerList.Add(new Player(PlayerIndex.Three));
            }

            if (input.IsNewKeyPress(Keys.D4, null, out playerIndex))
            {
                SwingSound.Play();
                playerIndex = PlayerIndex.Four;
                if (PlayerList.Exists(p => p.PlayerIndex == PlayerIndex.Four))
                    PlayerList.RemoveAll(p => p.PlayerIndex == PlayerIndex.Four);
                else
                    PlayerList.Add(new Player(PlayerIndex.Four));
            }

            // The keyboard equivalent of Start, with the same one-player minimum.
            if (input.IsNewKeyPress(Keys.Space, null, out playerIndex))
            {
                if (HowManyPlayers() >= 1)
                {
                    HoleSound.Play();
                    ScreenManager.AddScreen(new BadGolfCourseSelectionScreen(PlayerList));
                }
                else
                    ErrorSound.Play();
            }

            // Escape leaves the screen whichever player index the key press reports.
            if (input.IsNewKeyPress(Keys.Escape, null, out playerIndex))
            {
                ExitScreen();
            }
        }
        private Int32 HowManyPlayers()
        {
            // Counts joined players, not signed-in gamers.
            return PlayerList.Count();
        }
        #region DrawFor Selection Screen
        public override void Draw(GameTime gameTime)
        {
            // Darkens the screens underneath to 7/8 of the transition alpha, so some of the
            // background stays visible.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 7.0f / 8.0f);

            // Get a spritebatch handle and start it up.
            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin();

            // Draw it all.
            Color color = Color.White * TransitionAlpha;

            // Alternates the right and left d-pad icons on even and odd whole seconds of game
            // time.
            sb.Draw((gameTime.TotalGameTime.Seconds % 2 == 0) ? _dpadright : _dpadleft, new Vector2(250, 550), color);
            sb.DrawString(font, "Choose Color", new Vector2(325, 555), color);

            // Dims the Start prompt to half opacity while nobody has joined, matching the check in
            // HandleInput.
            sb.Draw(_startButton, new Vector2(850, 550), color * ((HowManyPlayers() >= 1) ? 1 : .5f));
            sb.DrawString(font, "Go!", new Vector2(925, 555), color * ((HowManyPlayers() >= 1) ? 1 : .5f));

            sb.Draw(_yButton, new Vector2(600, 550), color);
            sb.DrawString(font, "Sign In", new Vector2(675, 555), color);

            string playerName;
            Color playerColor;
            Vector2 origin;

            for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
            {
                // A slot shows the gamertag if that controller is signed in, otherwise Guest, and
                // shows the join prompt if it has not joined.
                playerName = "Guest";
                playerColor = Color.White;
                if (Gamer.SignedInGamers[pi] != null)
                {
                    playerName = Gamer.SignedInGamers[pi].Gamertag;
                }
                if (PlayerList.Exists(p => p.PlayerIndex == pi))
                {
                    playerColor = PlayerList.Find(p => p.PlayerIndex == pi).PlayerColor;
                }
                // Scaling by TransitionAlpha makes the slot colors fade with the screen
                // transition.
                playerColor *= TransitionAlpha;
                playerName = PlayerList.Exists(p => p.PlayerIndex == pi) ? playerName : SignInText;
                origin = ScreenManager.MenuFont.MeasureString(playerName);
                // Only X is halved, so the text is centered horizontally but hangs down from the
                // anchor point.
                origin.Y = 0;
                sb.DrawString(font, playerName, _vecButtonSignInText[(int)pi] - origin / 2, playerColor);

                if (PlayerList.Exists(p => p.PlayerIndex == pi))
                {
                    sb.Draw(PowerBar, PowerShotLocation[(int)pi], null,
                        playerColor);
                    // Offset by (-2, -3) so the border frames the bar drawn just before it.
                    sb.Draw(PowerMeterBorder, new Vector2(
                        PowerShotLocation[(int)pi].X - 2,
                        PowerShotLocation[(int)pi].Y - 3), color);

                    // The origin sits at the left middle of the arrow, so it pivots around its
                    // tail, 50 pixels right of the bar's left edge, at 0.3 scale.
                    Vector2 arrowOrigin = new Vector2(0, arrowTexture.Height / 2f);
                    sb.Draw(arrowTexture, new Vector2(PowerShotLocation[(int)pi].X + 50, PowerShotLocation[(int)pi].Y),
                        null, playerColor,
                        ArrowDirection, arrowOrigin, .3f, SpriteEffects.None, 0);
                }
                else
                    sb.Draw(_aButton, _vecController[(int)pi], color);
            }

            sb.End();
        }
        #endregion
    }
}
