/*
 * Runs one course of local multiplayer golf as a screen: it loads assets, builds each hole as a
 * Farseer physics world from pipeline content, passes gamepad and keyboard input to the players,
 * steps the physics and draws the hole. LoadLevelTextures turns terrain outlines and effects-layer
 * rectangles, given in screen pixels, into static fixtures in a 53.3333 by 40 unit world. It also
 * stores the flag position and hazard rectangles that Draw later paints in pixels. Contact
 * callbacks on those fixtures change each ball's player state, shot type and stroke count, and
 * start sounds and particles. Hole 1 is built on the first Update after LoadContent. When every
 * player is done, a results screen is shown, and its callback either builds the next hole or,
 * after the last one, records scores and returns to the main menu.
 */
#region Using Statements
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using ATSGameLibrary;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;

using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

using BadGolfData;

#endregion

namespace BadGolf
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    internal class BadGolfGamePlayScreen : GameScreenBase
    {
        /// <summary>
        /// Cleared once the last hole's results are accepted and the main menu is being loaded;
        /// Draw then returns right after the base call, so the finished hole is not drawn again.
        /// </summary>
        Boolean DrawScreen = true;
        #region Enum Declarations

        enum GameState
        {
            WaitingForConnection,
            Setup,
            WaitingForStart,
            Playing,
            SummaryScreen
        }

        #endregion // Enum Declarations

        #region Field Region
        SpriteFont font;

        /// <summary>
        /// Physics world for the current hole. LoadHole replaces it with a new world for every
        /// hole, so bodies built for the previous hole stay behind in the old world.
        /// </summary>
        World World;

        /// <summary>
        /// Players in the order given to the constructor; input, updates, power bars, hole
        /// completion, scoring and the scoreboard all walk this list.
        /// </summary>
        List<Player> PlayerList;

        /// <summary>
        /// Random permutation of PlayerList, made per hole and read here only to order the ball
        /// drawing, so which ball ends up on top can change between holes.
        /// </summary>
        List<Player> ShuffledPlayers;

		/// <summary>
		/// Receives the out parameter of every input query; the pause screen is opened for
		/// whichever player it holds after the Start or Escape check.
		/// </summary>
		PlayerIndex ActingPlayer;

        CourseDescription CurrentCourse;

        HoleDescription CurrentHole;

        /// <summary>
        /// The hole's effects texture: drawn over the background, and also the pixel width and
        /// height that every effects rectangle is divided by when scaled into physics units.
        /// </summary>
        Texture2D EffectTextureCopy;

        Texture2D flag;

        Texture2D sandtrap;

        Texture2D waterwave;

        Texture2D blank;
        Texture2D scoreOrb;

        /// <summary>
        /// Foot of the flag in screen pixels, taken from the hole's effects data; it is both the
        /// flag's draw position and the value handed to each player when a hole loads.
        /// </summary>
        Vector2 flagPosition;

        SoundEffect BounceSound;

        SoundEffect SandSound;

        SoundEffect WaterSound;

        SoundEffect FireSplashSound;

        SoundEffect HoleSound;

        /// <summary>
        /// Hazard rectangles in screen pixels. LoadLevelTextures builds a fixture from each one and
        /// Draw paints each one, so the drawn hazards and the physics hazards come from the same
        /// data.
        /// </summary>
        List<Rectangle> SandSquares;

        List<Rectangle> WaterSquares;

        ParticleEffect FireTrail;
        ParticleEffect PuttEffect;
        ParticleEffect PlusOneEffect;
        ParticleEffect FlashBang;
        ParticleEffect WaterSplash;
        ParticleEffect SandSplash;

        /// <summary>
        /// Weather effects; Update triggers and advances them only on the two courses whose names
        /// it checks, but Draw renders them every frame.
        /// </summary>
        ParticleEffect SnowParticles;
        ParticleEffect RainParticles;

        SpriteBatchRenderer ParticleRenderer;

        string CourseName;

        /// <summary>
        /// Horizontal scroll of the wave tiles in pixels, kept from 0 up to wavelength by the
        /// modulo in Update.
        /// </summary>
        float WaveOffset;
        /// <summary>
        /// Width in pixels of one drawn wave tile, and the period at which WaveOffset wraps.
        /// </summary>
        int wavelength = 30;
        #endregion

        #region Constructor

        /// <summary>
        /// Stores the course name and the player list, then names each player after the gamertag
        /// signed in on that player's controller, or Guest when none is signed in.
        /// </summary>
        public BadGolfGamePlayScreen(string courseName, List<Player> Players)
        {
            this.CourseName = courseName;
            this.PlayerList = Players;

            foreach(Player p in PlayerList)
            {
                if (SignedInGamer.SignedInGamers[p.PlayerIndex] != null)
                {
                    p.PlayerName = SignedInGamer.SignedInGamers[p.PlayerIndex].Gamertag;
                }
                else
                {
                    p.PlayerName = "Guest";
                }
            }
        }
        #endregion

        #region ScreenBaseRegion

        /// <summary>
        /// Loads sounds, textures and particle effects and looks up the course by its name. The
        /// first hole is not built here but on the first Update.
        /// </summary>
        public override void LoadContent()
        {
            BounceSound = ContentManager.Load<SoundEffect>("sounds\\bounce");
            SandSound = ContentManager.Load<SoundEffect>("sounds\\sand");
            WaterSound = ContentManager.Load<SoundEffect>("sounds\\splash");
            FireSplashSound = ContentManager.Load<SoundEffect>("sounds\\FireSplashSound");
            HoleSound = ContentManager.Load<SoundEffect>("sounds\\hole");

            font = ScreenManager.GameFont;

            flag = ContentManager.Load<Texture2D>("images\\flag");
            sandtrap = ContentManager.Load<Texture2D>("images\\sandtrap");
            waterwave = ContentManager.Load<Texture2D>("images\\wave");
            blank = ContentManager.Load<Texture2D>("images\\blank");
            scoreOrb = ContentManager.Load<Texture2D>("images\\orb");
            CurrentCourse = CourseData.GetCourseByName(CourseName);

            // Clears the completion flag on every hole of the course before play starts.
            foreach (HoleDescription hole in CurrentCourse.HoleList)
            {
                hole.Completed = false;
            }

            // Each particle effect is loaded, then given the content manager for its own textures,
            // then initialised, before Update, Trigger or RenderEffect use it.
            FireTrail = ContentManager.Load<ParticleEffect>("Particles\\FireTrail");
            FireTrail.LoadContent(this.ScreenManager.ContentManager);
            FireTrail.Initialise();

            PuttEffect = ContentManager.Load<ParticleEffect>("Particles\\PuttEffect");
            PuttEffect.LoadContent(this.ScreenManager.ContentManager);
            PuttEffect.Initialise();

            PlusOneEffect = ContentManager.Load<ParticleEffect>("Particles\\PlusOneEffect");
            PlusOneEffect.LoadContent(this.ScreenManager.ContentManager);
            PlusOneEffect.Initialise();

            WaterSplash = ContentManager.Load<ParticleEffect>("Particles\\WaterSplash");
            WaterSplash.LoadContent(this.ScreenManager.ContentManager);
            WaterSplash.Initialise();

            SandSplash = ContentManager.Load<ParticleEffect>("Particles\\SandTrapDust");
            SandSplash.LoadContent(this.ScreenManager.ContentManager);
            SandSplash.Initialise();

            SnowParticles = ContentManager.Load<ParticleEffect>("Particles\\Snow");
            SnowParticles.LoadContent(this.ScreenManager.ContentManager);
            SnowParticles.Initialise();

            RainParticles = ContentManager.Load<ParticleEffect>("Particles\\RainParticles");
            RainParticles.LoadContent(this.ScreenManager.ContentManager);
            RainParticles.Initialise();

            FlashBang = ContentManager.Load<ParticleEffect>("Particles\\FlashBang");
            FlashBang.LoadContent(this.ScreenManager.ContentManager);
            FlashBang.Initialise();

            // One renderer draws all eight effects; it takes the graphics device from the game's
            // services.
            ParticleRenderer = new SpriteBatchRenderer()
            {
                GraphicsDeviceService = (IGraphicsDeviceService)ScreenManager.Game.Services.GetService(typeof(IGraphicsDeviceService))
            };

            ParticleRenderer.LoadContent(this.ContentManager);

            base.LoadContent();
        }

        /// <summary>
        /// Builds hole HoleNumber, counted from 1, so hole 3 reads HoleList[2]. It uses a fresh
        /// world whose gravity pulls toward negative y at 15 units per second squared.
        /// LoadLevelTextures must run before the player loop, because it sets flagPosition and the
        /// ball start position that the loop reads.
        /// </summary>
        void LoadHole(int HoleNumber)
        {
            World = new World(new Vector2(0, -15));


            CurrentHole = CurrentCourse.HoleList[HoleNumber - 1];
            LoadLevelTextures(CurrentHole);
            // The cast requires ShuffleList's result to be a List<Player> at run time.
            ShuffledPlayers = (List<Player>)Utility.ShuffleList(PlayerList);
            foreach (Player p in PlayerList)
            {
                // Each player is reset toward the flag, loads its content into the new world and
                // is placed at the hole's start.
                p.InitializePlayer(flagPosition);
                p.LoadContent(ContentManager, World);
                p.SetBallPosition(CurrentHole.BallStartPosition);
            }


        }

        #region Content Loading

        /// <summary>
        /// Turns the hole's content into physics: terrain loops from the physics layer, two side
        /// walls, the green, the cup sensor, water sensors and sand blocks. Pixels map to a 53.3333
        /// by 40 unit world centred on the origin, with y flipped so up is positive, to match the
        /// world's gravity.
        /// </summary>
        private void LoadLevelTextures(HoleDescription hole)
        {
            hole.BackgroundLayer = ScreenManager.ContentManager.Load<Texture2D>(hole.BackgroundLayerName);
            hole.ForegroundLayer = ScreenManager.ContentManager.Load<Texture2D>(hole.ForegroundLayerName);


            // Each entry is one closed terrain outline in image pixels.
            List<Vertices> verticesList = ScreenManager.ContentManager.Load<List<Vertices>>(hole.PhysicsLayerName);

            EffectsTextureData efd = ScreenManager.ContentManager.Load<EffectsTextureData>(hole.EffectsLayerName);

            foreach (Vertices vertices in verticesList)
            {
                // Drops repeated points before the loop shape is built from them.
                Vertices uniqueVertices = new Vertices(vertices.Distinct().ToList());
                Vertices physicsVertices = new Vertices();

                Vector2 LastPoint = Vector2.Zero;
                for (int i = 0; i < uniqueVertices.Count; i++)
                {
                    Vector2 v = uniqueVertices[i];
                    // Points within two pixels of the image top are moved to y -500. That maps to
                    // 500 / 720 * 40 = 27.78 units, and with the body's offset of 20 it lands at
                    // 47.78, well above the visible top at 20, so terrain that touches the top
                    // edge is carried upward off screen.
                    if (v.Y <= 2f)
                    {
                        v.Y = -500f;
                    }

                    Vector2 physicsPoint = v;
                    physicsPoint.Y *= -1;

                    // Example: pixel (640, 360) becomes (0.5, -0.5) after the flip and division,
                    // then (26.67, -20) in units. The body position below then moves it to the
                    // world origin.
                    physicsPoint.X = physicsPoint.X / 1280f;
                    physicsPoint.Y = physicsPoint.Y / 720f;

                    physicsPoint.X *= 53.3333f;
                    physicsPoint.Y *= 40f;

                    // Flattens small steps: a point whose y is within 0.075 units (about 1.35
                    // pixels) of the previous point takes the previous y, so nearly level ground
                    // becomes exactly level. LastPoint starts at zero, but a first point below the
                    // two-pixel band is at least 0.11 units down, so it is never snapped to zero.
                    if (Math.Abs(physicsPoint.Y - LastPoint.Y) < .075)
                    {
                        physicsPoint.Y = LastPoint.Y;
                    }

                    physicsVertices.Add(physicsPoint);

                    LastPoint = physicsPoint;
                }
                
                // The loop shape closes the outline back to its first point.
                LoopShape shape = new LoopShape(physicsVertices);
                
                // Placing the body at (-26.6666, 20) shifts an outline that spans 0 to 53.33
                // across and 0 to -40 down so that it is centred on the origin.
                Body Terrain = BodyFactory.CreateBody(World, new Vector2(-53.3332f / 2f, 40f / 2f));
                
                Terrain.CreateFixture(shape);
                Terrain.IsStatic = true;
                // Terrain contacts play the bounce sound. Category Cat2 colliding with Cat1 limits
                // contacts to fixtures in category Cat1, and every fixture built here uses the
                // same pair.
                Terrain.FixtureList[0].OnCollision = PlayBounceSound;
                Terrain.FixtureList[0].CollisionCategories = CollisionCategory.Cat2;
                Terrain.FixtureList[0].CollidesWith = CollisionCategory.Cat1;
            }

            // Each side wall is 2 units wide and 400 tall. Moving its body 27.6666 units out from
            // the centre puts its inner face 26.6666 units from the centre line, which is the
            // screen edge in world units.
            Fixture LeftWall = FixtureFactory.CreateRectangle(World, 2.0f, 400f, 1f);
            LeftWall.Body.IsStatic = true;
            LeftWall.Body.Position = new Vector2(LeftWall.Body.Position.X - 27.6666f, LeftWall.Body.Position.Y);
            LeftWall.CollisionCategories = CollisionCategory.Cat2;
            LeftWall.CollidesWith = CollisionCategory.Cat1;

            Fixture RightWall = FixtureFactory.CreateRectangle(World, 2.0f, 400f, 1f);
            RightWall.Body.IsStatic = true;
            RightWall.Body.Position = new Vector2(RightWall.Body.Position.X + 27.6666f, LeftWall.Body.Position.Y);
            RightWall.CollisionCategories = CollisionCategory.Cat2;
            RightWall.CollidesWith = CollisionCategory.Cat1;

            EffectTextureCopy = efd.EffectTexture;

            // The start point from the effects data overwrites the hole's stored start; LoadHole
            // then places the balls there.
            CurrentHole.BallStartPosition = efd.StartPoint;

            // The effects rectangles are in texture pixels and go through the same scaling as the
            // terrain; the flip makes the texture's top edge the higher y. Width is Right - Left
            // and height is Top - Bottom, both positive. For example, a green with Left 100 and
            // Right 200 on a 1280 texture gives x from -22.50 to -18.33, a width of 4.17 units.
            float Right = (float)efd.PuttingGreen.Right / EffectTextureCopy.Width * 53.3333f;
            Right -= (53.3332f / 2f);
            float Left = (float)efd.PuttingGreen.Left / EffectTextureCopy.Width * 53.3333f;
            Left -= (53.3332f / 2f);

            float Top = (float)efd.PuttingGreen.Top / EffectTextureCopy.Height * 40f * -1f;

            float Bottom = (float)efd.PuttingGreen.Bottom / EffectTextureCopy.Height * 40f * -1f;

            Bottom += (40f / 2f);
            Top += (40f / 2f);

            // The rectangle is centred on the midpoint of the scaled edges. The green is not a
            // sensor, so balls rest and roll on it; entering it switches a player to putting and
            // leaving it switches the player back.
            Fixture PuttRect = FixtureFactory.CreateRectangle(World, Right - Left, Top - Bottom, 1.0f, new Vector2(Left + (((Right - Left) / 2)), Top - (((Top - Bottom) / 2))));
            PuttRect.Body.IsStatic = true;
            PuttRect.OnCollision = OnGreen;
            PuttRect.OnSeparation = OffGreen;
            PuttRect.CollisionCategories = CollisionCategory.Cat2;
            PuttRect.CollidesWith = CollisionCategory.Cat1;

            // The flag position stays in pixels, unlike the rectangles scaled around it.
            flagPosition = efd.FlagLocation;

            Right = (float)efd.FlagRectangle.Right / EffectTextureCopy.Width * 53.3333f;
            Right -= (53.3332f / 2f);
            Left = (float)efd.FlagRectangle.Left / EffectTextureCopy.Width * 53.3333f;
            Left -= (53.3332f / 2f);
            Top = (float)efd.FlagRectangle.Top / EffectTextureCopy.Height * 40f * -1f;
            Bottom = (float)efd.FlagRectangle.Bottom / EffectTextureCopy.Height * 40f * -1f;

            Bottom += (40f / 2f);
            Top += (40f / 2f);

            // The cup area is a sensor, so balls pass through it while InTheCup decides whether a
            // ball is holed.
            Fixture FlagRect = FixtureFactory.CreateRectangle(World, Right - Left, Top - Bottom, 1.0f, new Vector2(Left + (((Right - Left) / 2)), Top - (((Top - Bottom) / 2))));
            FlagRect.IsSensor = true;
            FlagRect.OnCollision = InTheCup;
            FlagRect.CollisionCategories = CollisionCategory.Cat2;
            FlagRect.CollidesWith = CollisionCategory.Cat1;


            WaterSquares = efd.WaterHazards;

            foreach (Rectangle rect in WaterSquares)
            {
                Right = (float)rect.Right / EffectTextureCopy.Width * 53.3333f;
                Right -= (53.3332f / 2f);
                Left = (float)rect.Left / EffectTextureCopy.Width * 53.3333f;
                Left -= (53.3332f / 2f);

                Top = (float)rect.Top / EffectTextureCopy.Height * 40f * -1f;

                Bottom = (float)rect.Bottom / EffectTextureCopy.Height * 40f * -1f;

                Bottom += (40f / 2f);
                Top += (40f / 2f);

                // Water rectangles are sensors whose centre is raised 0.3 units, about 5.4 pixels,
                // above the scaled rectangle's centre.
                Fixture WaterRect = FixtureFactory.CreateRectangle(World, Right - Left, Top - Bottom, 1.0f, new Vector2(Left + (((Right - Left) / 2)), .3f + Top - (((Top - Bottom) / 2))));
                WaterRect.IsSensor = true;
                WaterRect.OnCollision = InWater;
                WaterRect.CollisionCategories = CollisionCategory.Cat2;
                WaterRect.CollidesWith = CollisionCategory.Cat1;
            }

            SandSquares = efd.SandHazards;

            foreach (Rectangle rect in SandSquares)
            {
                Right = (float)rect.Right / EffectTextureCopy.Width * 53.3333f;
                Right -= (53.3332f / 2f);
                Left = (float)rect.Left / EffectTextureCopy.Width * 53.3333f;
                Left -= (53.3332f / 2f);

                Top = (float)rect.Top / EffectTextureCopy.Height * 40f * -1f;

                Bottom = (float)rect.Bottom / EffectTextureCopy.Height * 40f * -1f;

                Bottom += (40f / 2f);
                Top += (40f / 2f);

                // Sand is not a sensor, so balls land on it as they do on terrain, while OnSand
                // applies its effects.
                Fixture SandRect = FixtureFactory.CreateRectangle(World, Right - Left, Top - Bottom, 1.0f, new Vector2(Left + (((Right - Left) / 2)), Top - (((Top - Bottom) / 2))));                
                SandRect.OnCollision = OnSand;
                SandRect.CollisionCategories = CollisionCategory.Cat2;
                SandRect.CollidesWith = CollisionCategory.Cat1;
            }
        }
        #endregion

        #region Collision Handlers

        /// <summary>
        /// A ball that enters the cup sensor faster than the square root of 20, about 4.47 units
        /// per second, gets a small upward kick and a push against 2% of its horizontal speed, so
        /// it skips over the cup; slower balls are holed. Example: velocity (6, 0) has a squared
        /// length of 36 and gets an impulse of (-0.12, 0.2). fixtureB is read as the ball, and its
        /// body's UserData is cast to Player.
        /// </summary>
        private bool InTheCup(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.Body.LinearVelocity.LengthSquared() > 20)
            {
                Vector2 Impulse = new Vector2(fixtureB.Body.LinearVelocity.X * -1f * .02f, .2f);
                fixtureB.Body.ApplyLinearImpulse(ref Impulse);
            }
            else
            {
                Player p = (Player)fixtureB.Body.UserData;
                PuttEffect.Trigger(p.GetBallPosition());
                // The cup body's position goes to the player along with the holing, while the putt
                // effect fires at the ball.
                p.InTheCup(fixtureA.Body.Position);
                HoleSound.Play();
            }

            return true;
        }

        /// <summary>
        /// Bounce volume scales with squared speed over 300, clamped from 0.2 to 1: a speed of 10
        /// gives 100 / 300 = 0.33, and any speed above about 17.3 plays at full volume. The player
        /// is switched to putting, which HandleInput uses to stop gamepad aiming.
        /// </summary>
        private bool OnGreen(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            float volume = MathHelper.Clamp(Math.Abs(fixtureB.Body.LinearVelocity.LengthSquared()) / 300f, .2f, 1f);
            BounceSound.Play(volume, 0.0f, 0.0f);
            Player p = ((Player)fixtureB.Body.UserData);
            p.CurrentShotType = Player.ShotType.Putt;
            return true;
        }

        /// <summary>
        /// Runs when the ball leaves the green: it returns the player to normal shots and restores
        /// the arrow direction kept in LastArrowDirection.
        /// </summary>
        private void OffGreen(Fixture fixtureA, Fixture fixtureB)
        {
            Player p = ((Player)fixtureB.Body.UserData);
            p.CurrentShotType = Player.ShotType.Normal;
            p.ArrowDirection = p.LastArrowDirection;
        }



        /// <summary>
        /// Marks the player as in the water, shows a plus-one marker tinted with the player's
        /// colour, splashes, and puts out a burning ball with its own sound instead of the plain
        /// splash. It then adds one penalty stroke each time the sensor contact begins.
        /// </summary>
        private bool InWater(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            Player p = ((Player)fixtureB.Body.UserData);
            p.CurrentPlayerState = Player.PlayerState.InTheWater;

            // Colour bytes are divided by 255 because the emitter's release colour takes channels
            // from 0 to 1; only the first emitter of the effect is tinted.
            PlusOneEffect[0].ReleaseColour.Value = new Vector3(p.PlayerColor.R / 255f, p.PlayerColor.G / 255f, p.PlayerColor.B / 255f);

            PlusOneEffect.Trigger(p.GetBallPosition());
            WaterSplash.Trigger(p.GetBallPosition());
            if (p.BallOnFire)
            {
                p.BallOnFire = false;
                FireSplashSound.Play();
            }
            else
            {
                WaterSound.Play();
            }

            p.StrokeCount++;

            return true;
        }

        /// <summary>
        /// Plays the sand sound at the same speed-based volume as a bounce, puts out fire without a
        /// sound, kicks up dust at the ball and switches the player to a sand shot.
        /// </summary>
        private bool OnSand(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            Player p = ((Player)fixtureB.Body.UserData);
            float volume = MathHelper.Clamp(Math.Abs(fixtureB.Body.LinearVelocity.LengthSquared()) / 300f, .2f, 1f);
            SandSound.Play(volume, 0.0f, 0.0f);

            if (p.BallOnFire)
            {
                p.BallOnFire = false;
            }

            SandSplash.Trigger(p.GetBallPosition());
            p.CurrentShotType = Player.ShotType.Sand;
            return true;
        }

        /// <summary>
        /// Terrain contact sound. It is muted while the player is in either water state, so
        /// contacts after a water landing make no bounce.
        /// </summary>
        private bool PlayBounceSound(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            Player p = ((Player)fixtureB.Body.UserData);
            if (p.CurrentPlayerState == Player.PlayerState.InTheWater || p.CurrentPlayerState == Player.PlayerState.InTheWaterDelay)
            {
                return true;
            }
            float volume = MathHelper.Clamp(Math.Abs(fixtureB.Body.LinearVelocity.LengthSquared()) / 300f, .2f, 1f);
            BounceSound.Play(volume, 0.0f, 0.0f);

            return true;
        }
        #endregion

        #endregion

        /// <summary>
        /// Reads each player's own gamepad, then the shared keyboard, where each of up to four
        /// players has a left, right and action key: A D S, Q E W, Z C X and 1 3 2. Keyboard aiming
        /// turns 0.02 per frame and, unlike the gamepad, is not blocked while putting.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            foreach (Player p in PlayerList)
            {
                Vector2 ls = input.GetLeftThumbstick(p.PlayerIndex);
                if (p.CurrentShotType != Player.ShotType.Putt)
                {
                    // The thumbstick has a 0.1 dead zone on each side and aims by a fortieth of
                    // its deflection, so a full push turns 0.025 per frame, against 0.005 for the
                    // D-pad.
                    if (ls.X < -.1)
                    {
                        p.Aim(ls.X / 40);
                    }
                    if (ls.X > .1)
                    {
                        p.Aim(ls.X / 40);
                    }
                    GamePadDPad DPad = input.CurrentGamePadStates[(int)p.PlayerIndex].DPad;
                    if (DPad.Left == ButtonState.Pressed)
                    {
                        p.Aim(-.005f);
                    }
                    if (input.CurrentGamePadStates[(int)p.PlayerIndex].DPad.Right == ButtonState.Pressed)
                    {
                        p.Aim(.005f);
                    }
                }

                // A fresh A press goes to the player, whose own state decides what the press does.
                if (input.IsNewButtonPress(Buttons.A, p.PlayerIndex, out ActingPlayer))
                {
                    p.PlayerPressedActionButton();
                }

                // Start on the pad or Escape opens the pause screen for the player who pressed it.
                if (input.IsNewButtonPress(Buttons.Start, p.PlayerIndex, out ActingPlayer) || input.IsNewKeyPress(Keys.Escape, p.PlayerIndex, out ActingPlayer))
                {
                    this.ScreenManager.AddScreen(new BadGolfPauseScreen(ActingPlayer));
                }
            }
            // Keys are read with no controlling player, so any keyboard counts; each group acts
            // only when a player with that index is in the game.
            if (PlayerList.Exists(p => p.PlayerIndex == PlayerIndex.One))
            {
                if (input.IsKeyDown(Keys.A, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.One).Aim(-.02f);
                }
                if (input.IsKeyDown(Keys.D, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.One).Aim(.02f);
                }
                if (input.IsNewKeyPress(Keys.S, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.One).PlayerPressedActionButton();
                }
            }
            if (PlayerList.Exists(p => p.PlayerIndex == PlayerIndex.Two))
            {
                if (input.IsKeyDown(Keys.Q, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Two).Aim(-.02f);
                }
                if (input.IsKeyDown(Keys.E, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Two).Aim(.02f);
                }
                if (input.IsNewKeyPress(Keys.W, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Two).PlayerPressedActionButton();
                }
            }
            if (PlayerList.Exists(p => p.PlayerIndex == PlayerIndex.Three))
            {
                if (input.IsKeyDown(Keys.Z, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Three).Aim(-.02f);
                }
                if (input.IsKeyDown(Keys.C, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Three).Aim(.02f);
                }
                if (input.IsNewKeyPress(Keys.X, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Three).PlayerPressedActionButton();
                }
            }
            if (PlayerList.Exists(p => p.PlayerIndex == PlayerIndex.Four))
            {
                if (input.IsKeyDown(Keys.D1, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Four).Aim(-.02f);
                }
                if (input.IsKeyDown(Keys.D3, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Four).Aim(.02f);
                }
                if (input.IsNewKeyPress(Keys.D2, null, out ActingPlayer))
                {
                    PlayerList.Find(p => p.PlayerIndex == PlayerIndex.Four).PlayerPressedActionButton();
                }
            }
        }


        /// <summary>
        /// Loads hole 1 the first time it runs. Then, while the screen is active, it advances
        /// particles, players and physics, and checks whether the hole is over.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (CurrentHole == null)
            {
                LoadHole(1);
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                FireTrail.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                PuttEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                PlusOneEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                FlashBang.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                WaterSplash.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                SandSplash.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                // Weather depends on the course name string. Snow and rain emit from the top
                // centre of the 1280-wide screen every frame.
                if (CurrentCourse.CourseName == "Ice Planet")
                {
                    SnowParticles.Trigger(new Vector2(640f, 0f));
                    SnowParticles.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                }

                if (CurrentCourse.CourseName == "Castles and Towers")
                {
                    RainParticles.Trigger(new Vector2(640f, 0f));
                    RainParticles.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                }

                // Screen areas already given to power bars this frame. The list is rebuilt each
                // frame, so the first player to claim space keeps its bar where it is.
                List<Rectangle> takenRecs = new List<Rectangle>();

                foreach (Player p in PlayerList)
                {
                    if (p != null)
                    {
                        p.Update(gameTime);
                        // A power shot is reported once: the flag is cleared here after the flash
                        // is triggered at the ball.
                        if (p.HitPowerShot)
                        {
                            p.HitPowerShot = false;
                            FlashBang.Trigger(p.GetBallPosition());
                        }
                        if (p.BallOnFire)
                        {
                            FireTrail.Trigger(p.GetBallPosition());
                        }

                        // A player's power bar is only moved when at least one other player's bar
                        // is also showing; the break ends the search after the first such player.
                        foreach (Player otherPlayer in PlayerList)
                        {
                            if (otherPlayer != p)
                            {
                                if (otherPlayer.ShowPowerBar())
                                {
                                    if (p.ShowPowerBar())
                                    {
                                        Rectangle FullBar = new Rectangle(p.PowerShotLocation.X, p.PowerShotLocation.Y, 100, p.PowerShotLocation.Height);
                                        foreach (Rectangle checkRect in takenRecs)
                                        {
                                            // Moves the bar up one pixel at a time until its
                                            // 100-pixel-wide strip clears the taken area. The
                                            // moved location is kept on the player.
                                            while (FullBar.Intersects(checkRect))
                                            {

                                                p.PowerShotLocation = new Rectangle(p.PowerShotLocation.Left, p.PowerShotLocation.Top - 1, p.PowerShotLocation.Width, p.PowerShotLocation.Height);
                                                FullBar = new Rectangle(p.PowerShotLocation.X, p.PowerShotLocation.Y, 100, p.PowerShotLocation.Height);
                                            }
                                        }
                                        // Reserves a padded area, 5 pixels further left, 10 above
                                        // and 10 below the bar, for the players checked after this
                                        // one.
                                        takenRecs.Add(new Rectangle(p.PowerShotLocation.Left - 5, p.PowerShotLocation.Top - 10, 100, p.PowerShotLocation.Height + 20));
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                if (World != null)
                {
                    // The step is the frame time capped at 1/30 s, so a 100 ms frame still
                    // advances only 0.0333 s. The iteration counts are set after the step and
                    // apply from the next one.
                    World.Step(Math.Min((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f, (1f / 30f)));
                    FarseerPhysics.Common.Settings.VelocityIterations = 5;
                    FarseerPhysics.Common.Settings.PositionIterations = 3;
                }

                // The waves scroll at half a wavelength, 15 pixels, per second and then wrap: an
                // offset of 25 plus 0.5 s gives 32.5, which wraps to 2.5.
                WaveOffset += (float)gameTime.ElapsedGameTime.TotalSeconds * wavelength / 2;
                WaveOffset %= wavelength;

                // Non-null players are counted against those done with the hole; an empty list
                // counts as all done.
                int numPlayers = 0;
                int donePlayers = 0;
                foreach (Player p in PlayerList)
                {
                    if (p != null)
                    {
                        numPlayers++;
                        if (p.CurrentPlayerState == Player.PlayerState.DoneWithHole)
                        {
                            donePlayers++;
                        }
                    }
                }
                // When all players are done, the hole is marked complete and the results screen
                // gets a copy of the list; accepting it and cancelling it both lead to
                // CourseResults_Accepted.
                if (numPlayers == donePlayers)
                {
                    CurrentHole.Completed = true;
                    List<Player> Players = new List<Player>();
                    Players.AddRange(PlayerList);
                    BadGolfCourseResultsScreen CourseScreen = new BadGolfCourseResultsScreen(CurrentCourse, Players);
                    CourseScreen.Accepted += CourseResults_Accepted;
                    CourseScreen.Cancelled += CourseResults_Accepted;
                    ScreenManager.AddScreen(CourseScreen);
                }


            }
        }

        /// <summary>
        /// Moves on after the results screen. If another hole follows, it is loaded. After the last
        /// hole, it totals every player's round, updates the course records, saves outside trial
        /// mode and loads the main menu.
        /// </summary>
        void CourseResults_Accepted(object sender, EventArgs e)
        {
            if (CurrentHole.HoleNumber == CurrentCourse.HoleList.Count)
            {
                bool IsRecord = false;
                foreach (Player p in PlayerList)
                {
                    // The totals read one entry per hole from RoundScores and RoundTimes, so both
                    // need at least as many entries as the course has holes.
                    int TotalScore = 0;
                    float TotalTime = 0;
                    for (int i = 0; i < CurrentCourse.HoleList.Count; i++)
                    {
                        TotalScore += p.RoundScores[i];
                        TotalTime += (float)p.RoundTimes[i];

                    }

                    // A record is taken when it ties or beats the stored one, or when none is
                    // stored yet (zero or less). Ties go to the later player in the list: with a
                    // stored 30 and two players both on 30, the second player ends up as holder.
                    if (TotalScore <= CurrentCourse.LowestScore || CurrentCourse.LowestScore <= 0)
                    {
                        CurrentCourse.LowestScore = TotalScore;
                        CurrentCourse.LowestScorePlayer = p.PlayerName;
                        IsRecord = true;
                    }
                    if (TotalTime <= CurrentCourse.FastestTime || CurrentCourse.FastestTime <= 0)
                    {
                        CurrentCourse.FastestTime = TotalTime;
                        CurrentCourse.FastestTimePlayer = p.PlayerName;
                        IsRecord = true;
                    }
                }

                try
                {
                    if (!((BadGolf)ScreenManager.Game).IsTrialMode)
                    {
                        // Trial mode never saves. Records are written when the next course is
                        // still locked or a record was set. Finishing also unlocks the next
                        // course, if there is one.
                        CourseDescription NextCourse = CourseData.GetCourseByName(CurrentCourse.WillUnlockCourse);
                        if ((NextCourse != null && !NextCourse.Unlocked) || IsRecord)
                        {

                            // The stored entry found for this course name, if any, is removed and
                            // replaced by one built from the course's current records.
                            CourseHighScoreDescription OldHighScore = CourseData.GetHighScoreByName(CurrentCourse.CourseName);
                            CourseHighScoreDescription NewHighScore = new CourseHighScoreDescription();

                            if (OldHighScore != null)
                            {
                                CourseData.HighScores.AllHighScores.Remove(OldHighScore);
                            }

                            NewHighScore.FastestTime = CurrentCourse.FastestTime;
                            NewHighScore.FastestTimePlayer = CurrentCourse.FastestTimePlayer;

                            NewHighScore.LowestScore = CurrentCourse.LowestScore;
                            NewHighScore.LowestScorePlayer = CurrentCourse.LowestScorePlayer;
                            NewHighScore.CourseName = CurrentCourse.CourseName;

                            CourseData.HighScores.AllHighScores.Add(NewHighScore);
                            if (NextCourse != null)
                                NextCourse.Unlocked = true;

                            CourseData.SaveHighScores(ScreenManager.StorageDevice);
                        }
                    }
                }
                catch (Exception)
                {
                    CourseData.SaveHighScores(ScreenManager.StorageDevice);
                }



                // Leaving the course: the loading screen brings up the main menu over its
                // background, and this screen stops drawing.
                BadGolfLoadingScreen.Load(ScreenManager, false, 
                    new BackgroundScreen("Images\\MainMenuBack"),
                    new BadGolfMainMenuScreen(ScreenManager.ControllingPlayer));
                DrawScreen = false;
                return;
            }
            // Hole n is followed by LoadHole(n + 1), which reads HoleList[n].
            LoadHole(CurrentHole.HoleNumber + 1);
        }

        public void SaveFile(Stream s)
        {
            using (StreamWriter writer = new StreamWriter(s))
            {
                writer.Write("Woot!");
            }
        }

        /// <summary>
        /// Draws back to front: background, effects texture, sand, scrolling water edges,
        /// foreground, flag, then the scoreboard, particles, power bars and balls. Nothing is drawn
        /// until both the world and the first hole exist.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            base.Draw(gameTime);
            if (!DrawScreen)
                return;
            ScreenManager.GraphicsDevice.Clear(Color.Black);


            if (World != null)
            {

                if (CurrentHole != null)
                {
                    ScreenManager.SpriteBatch.Begin();

                    Rectangle Background = new Rectangle(0, 0, 1280, 720);
                               ScreenManager.SpriteBatch.Draw(CurrentHole.BackgroundLayer, Background, Color.White);

                               ScreenManager.SpriteBatch.Draw(EffectTextureCopy, Vector2.Zero, Color.White);

                    foreach (Rectangle r in SandSquares)
                    {
                        r.Offset(0, -3);
                        ScreenManager.SpriteBatch.Draw(sandtrap, r, Color.White);
                    }

                    foreach (Rectangle r in WaterSquares)
                    {
                    Rectangle Curr = new Rectangle(r.X + (int)WaveOffset, r.Y - 15, 0, 25);

                        // Whole wave tiles start at the scroll offset. The left edge fills the
                        // first WaveOffset pixels with the tail of the texture, so the pattern
                        // appears to scroll. The right edge fills from the last tile to the
                        // hazard's end. If no whole tile fits, Curr stays an empty tile at the end
                        // of the left edge and the right edge is measured from there.
                        for (int x = (int)WaveOffset; x < r.Width - wavelength; x += wavelength)
                        {
                            Rectangle waves = new Rectangle(r.X + x, r.Y - 15, wavelength, 25);
                            ScreenManager.SpriteBatch.Draw(waterwave, waves, Color.White);
                            Curr = waves;
                        }
                        // Example: a 100-pixel-wide hazard with WaveOffset 10 gets whole tiles at
                        // 10 and 40. The left edge fills 0 to 10 from the last third of the
                        // texture, with the source starting at 20 / 30 of its width. The right
                        // edge fills 70 to 100 with the texture's full width.
                        Rectangle LeftEdge = new Rectangle(r.X, r.Y - 15, (int)WaveOffset, 25);
                        Rectangle LeftEdgeSource = new Rectangle();
                        LeftEdgeSource.X = (int)(wavelength - WaveOffset) * waterwave.Width / wavelength;
                        LeftEdgeSource.Width = (int)WaveOffset * waterwave.Width / wavelength;
                        LeftEdgeSource.Y = 0;
                        LeftEdgeSource.Height = waterwave.Height;
                        ScreenManager.SpriteBatch.Draw(waterwave, LeftEdge, LeftEdgeSource, Color.White);

                        Rectangle RightEdge = new Rectangle();
                        RightEdge.X = Curr.Right;
                        RightEdge.Width = r.Right - Curr.Right;
                        RightEdge.Y = r.Y - 15;
                        RightEdge.Height = 25;

                        Rectangle RightEdgeSource = new Rectangle();
                        RightEdgeSource.X = 0;
                        RightEdgeSource.Width = RightEdge.Width * waterwave.Width / wavelength;
                        RightEdgeSource.Y = 0;
                        RightEdgeSource.Height = waterwave.Height;

                        ScreenManager.SpriteBatch.Draw(waterwave, RightEdge, RightEdgeSource, Color.White);

                    }
                                                ScreenManager.SpriteBatch.Draw(CurrentHole.ForegroundLayer, Background, Color.White);

                    // The origin at the bottom centre of the flag makes flagPosition the foot of
                    // the pole; the flag is drawn at a fifth of its size.
                    Vector2 Origin = new Vector2(flag.Width / 2, flag.Height);

                    ScreenManager.SpriteBatch.Draw(flag, flagPosition, null, Color.White, 0f,
                              Origin, .2f, SpriteEffects.None, 0);


                                                ScreenManager.SpriteBatch.End();

                    // The scoreboard opens its own sprite batch, so it has to follow the End
                    // above.
                    DrawScoreboard();

                    ParticleRenderer.RenderEffect(FireTrail);
                    ParticleRenderer.RenderEffect(PuttEffect);
                    ParticleRenderer.RenderEffect(PlusOneEffect);
                    ParticleRenderer.RenderEffect(FlashBang);
                    ParticleRenderer.RenderEffect(WaterSplash);
                    ParticleRenderer.RenderEffect(SandSplash);
                    ParticleRenderer.RenderEffect(SnowParticles);
                    ParticleRenderer.RenderEffect(RainParticles);

                    foreach (Player p in PlayerList)
                    {
                        if (p != null)
                        {
                            p.DrawPowerBars(gameTime, ScreenManager.SpriteBatch);
                        }

                    }


                    // Balls are drawn in the hole's shuffled order, so where balls overlap, one
                    // later in that order covers one earlier in it.
                    foreach (Player p in ShuffledPlayers)
                    {
                        if (p != null)
                        {
                            p.Draw(gameTime, ScreenManager.SpriteBatch);
                        }
                    }
                }
            }

            base.Draw (gameTime);
        }


        /// <summary>
        /// Draws one orb in the player's colour per player, with the stroke count beside it, 90
        /// pixels apart in list order, starting 50 pixels left of the screen midpoint for each
        /// player. Example: four players and a midpoint x of 640 start at 440. That puts the orbs
        /// at 435, 525, 615 and 705, with each count 15 pixels right of its orb and 5 pixels lower.
        /// </summary>
        private void DrawScoreboard()
        {
            ScreenManager.SpriteBatch.Begin();
            int i = PlayerList.Count;
            int StrokeLocation = 0;
            Vector2 drawPos = new Vector2(ScreenManager.ScreenMidPoint.X - (i * 50), 50);

            foreach (Player p in PlayerList)
            {
                if (p != null)
                {
                    Vector2 strokeSize = font.MeasureString(p.StrokeCount.ToString());
                    ScreenManager.SpriteBatch.Draw(scoreOrb, new Vector2((int)drawPos.X - 5 + StrokeLocation, (int)drawPos.Y), p.PlayerColor);
                    StrokeLocation += 10;
                    ScreenManager.SpriteBatch.DrawString(font, p.StrokeCount.ToString(), new Vector2((int)drawPos.X + StrokeLocation, (int)drawPos.Y + 5), Color.White);
                    StrokeLocation += 80;
                }
            }
            ScreenManager.SpriteBatch.End();
        }

    }
}
