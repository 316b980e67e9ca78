/*
 * Runs one golfer's ball: a Farseer physics body, its textures and sounds, and a PlayerState
 * machine covering aiming, charging power, rolling, water penalties and finishing a hole.
 * LoadContent must run before Update, Draw or any shot, because they all use the body, textures
 * and sounds it creates. Each frame Update charges power, notices when the ball has stopped, and
 * converts the body's physics position into screen pixels. PlayerPressedActionButton moves the
 * player from Aiming to SettingPower, then fires the shot. Timed changes (shot cooldown, fire,
 * water reset, cup) run as TimerManager callbacks that change the same state fields, and each
 * finished hole adds an entry to RoundScores and RoundTimes.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Collision.Shapes;
using ATSGameLibrary;
using Microsoft.Xna.Framework.Audio;


namespace BadGolf
{
    public class Player
    {
        #region Fields

        //Physics
        Body BallBody;

        //Graphics
        Texture2D ballTexture, arrowTexture, box, PowerMeterBorder, PowerBar;
        /// <summary>
        /// Angle in radians. It is used as the arrow sprite's rotation and to rotate the shot
        /// direction. InitializePlayer sets it to -90 degrees, which points up the screen.
        /// </summary>
        public float ArrowDirection;
        /// <summary>
        /// Swings between 0 and maxShotPower while charging. It can pass maxShotPower by one
        /// frame's step before the direction flips.
        /// </summary>
        float shotPower = 0;

        //Location
        Vector2 ballPosition;
        Vector2 FlagPosition;
        /// <summary>
        /// The shot force is the square root of this, so full power gives a force of about 86.6.
        /// </summary>
        const float maxShotPower = 7500;
        bool shotPowerDirection = true;// true = increasing
        //Player Settings:
        public PlayerIndex PlayerIndex;
        public enum PlayerState { Aiming, SettingPower, Running, InTheCup, DoneWithHole, InTheWater, InTheWaterDelay}
        public enum ShotType { Normal, Putt, Sand }
        public Color PlayerColor;
        Color ballColor = Color.White;
        public float LastArrowDirection = 0;
        public Vector2 LastShotLocation;
        public int StrokeCount { get; set; }
        public Rectangle PowerShotLocation;
        public ShotType CurrentShotType { get; set; }
        public string PlayerName;
        /// <summary>
        /// Set for 200 ms after a shot. It keeps the stop check in Update from returning the ball
        /// to Aiming before the applied force has moved it.
        /// </summary>
        bool shotCooldown = false;
        public PlayerState CurrentPlayerState = PlayerState.Running;
        public bool BallOnFire { get; set; }
        public bool HitPowerShot { get; set; }
        SoundEffect SwingSound;
        SoundEffect PuttSound;
        SoundEffect FireballSound;
        
        #endregion
        public List<int> RoundScores;
        public List<double> RoundTimes;
        private double elapsedTime;

        /// <summary>
        /// Must be assigned before NextColor or PreviousColor is called, and it must contain the
        /// current PlayerColor so that Find returns a node.
        /// </summary>
        public static LinkedList<Color> AllColors;
        
        public Player(PlayerIndex pi)
        {
            PlayerIndex = pi;
            if (PlayerIndex == PlayerIndex.One) PlayerColor = Color.Red;
            else if (PlayerIndex == PlayerIndex.Two) PlayerColor = Color.Green;
            else if (PlayerIndex == PlayerIndex.Three) PlayerColor = Color.Indigo;
            else if (PlayerIndex == PlayerIndex.Four) PlayerColor = Color.DeepPink;
            // These lists persist across holes; InitializePlayer does not clear them.
            RoundScores = new List<int>();
            RoundTimes = new List<double>();
            InitializePlayer(Vector2.Zero);
        }

        /// <summary>
        /// Resets per-hole state only. The physics body, shotPower and the round lists are left as
        /// they are.
        /// </summary>
        public void InitializePlayer(Vector2 flagPosition)
        {
            CurrentPlayerState = PlayerState.Running;
            CurrentShotType = ShotType.Normal;
            ArrowDirection = MathHelper.ToRadians(-90);
            this.StrokeCount = 0;
            elapsedTime = 0;
            BallOnFire = false;
            HitPowerShot = false;
            FlagPosition = flagPosition;
        }

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content, World World)
        {
            // Create the physics body for the ball. Apply the appropriate fixture properties.
            BallBody = BodyFactory.CreateBody(World);
            BallBody.BodyType = BodyType.Dynamic;
            // AngularDamping slows the ball's spin over time.
            BallBody.FixedRotation = false;
            BallBody.AngularDamping = 5;
            BallBody.UserData = this;
            // The ball's fixture is in Cat1 and collides with everything except Cat1, so balls
            // pass through one another.
            CircleShape circleShape = new CircleShape(.13f );
            // Adds the circle to the body
            BallBody.CreateFixture(circleShape);
            // Sets the friction
            BallBody.FixtureList[0].Friction = .15f;
            // Sets the restitution (bounciness)
            BallBody.FixtureList[0].Restitution = .3f;
            // Sets the collision categories this body is a part of
            BallBody.FixtureList[0].CollisionCategories = CollisionCategory.Cat1;
            // Sets the collision categories this body can collide with
            BallBody.FixtureList[0].CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat1;
            
            ballTexture = content.Load<Texture2D>(@"images\ball");
            arrowTexture = content.Load<Texture2D>(@"images\arrow");
            box = content.Load<Texture2D>(@"images\box");
            PowerMeterBorder = content.Load<Texture2D>(@"images\PowerMeterBorder");
            PowerBar = content.Load<Texture2D>(@"images\PowerBar"); 
            SwingSound = content.Load<SoundEffect>(@"sounds\swing");
            PuttSound = content.Load<SoundEffect>(@"sounds\putt");
            FireballSound = content.Load<SoundEffect>(@"sounds\FireballSound");
        }

        public void Update(GameTime gameTime)
        {
            // Counts time in every state, including after the ball drops. PlayerDoneWithHole
            // stores the total.
            elapsedTime += gameTime.ElapsedGameTime.TotalSeconds;
            //Flip arrow if putting
            if (CurrentShotType == ShotType.Putt)
            {
                // Putts always aim horizontally toward the flag: 180 degrees if the flag is to the
                // left, otherwise 0. ballPosition here still holds last frame's screen position.
                if (FlagPosition.X < ballPosition.X) ArrowDirection = MathHelper.ToRadians(180);
                else ArrowDirection = 0;
            }
            if (CurrentPlayerState == PlayerState.SettingPower)
            {
                // The bar is up to 100 px wide, starting 50 px left of the ball and 10 px below
                // it. For example, shotPower 3750 gives a width of 50. It is sized before this
                // frame's change, so it lags one frame.
                PowerShotLocation = new Rectangle((int)ballPosition.X - 50, (int)ballPosition.Y + 10,
                                                    (int)MathHelper.Lerp(0, 100, shotPower / maxShotPower), 22);
                // A full sweep from 0 to max takes 1500 ms. A 16 ms frame adds 16/1500*7500 = 80.
                // Milliseconds is the integer component, so fractions of a millisecond are lost.
                float shotPowerChange = (((float)gameTime.ElapsedGameTime.Milliseconds) / 1500) * maxShotPower;
                if (shotPowerDirection) shotPower += shotPowerChange;
                else shotPower -= shotPowerChange;
                if (shotPower > maxShotPower) shotPowerDirection = false;
                // Restarting just above zero keeps the bar from going negative and the charge from
                // sticking at 0.
                if (shotPower < 0) 
                { 
                    shotPowerDirection = true;
                    shotPower = .1f;
                }
            }
            //Check for shot end
            if (CurrentPlayerState == PlayerState.Running)
            {
                // The shot is over when the ball is nearly still and touching something. The ball
                // is then frozen and aiming resumes.
                if (BallBody.LinearVelocity.Length() < .12f && BallBody.ContactList != null && !shotCooldown)
                {
                    this.BallBody.LinearVelocity = Vector2.Zero;
                    CurrentPlayerState = PlayerState.Aiming;
                }
            }
            if (CurrentPlayerState == PlayerState.Aiming)
            {
                PowerShotLocation = new Rectangle((int)ballPosition.X - 50, (int)ballPosition.Y + 10,
                                                    (int)MathHelper.Lerp(0, 100, shotPower / maxShotPower), 22);
            }
            if (CurrentPlayerState != PlayerState.InTheCup)
            {
                // Converts physics space to screen pixels: Y is flipped, X is scaled by 24.00015,
                // Y by 18, and the result is offset to (640,360). For example, body (1,-2) becomes
                // (664.00015, 396).
                ballPosition = BallBody.Position;
                ballPosition.Y *= -1;
                ballPosition.X *= 24.00015F;
                ballPosition.Y *= 18F;
                ballPosition.Y += 360;
                ballPosition.X += 640;
            }
            else
            {
                // In the cup the fixture is removed, so the ball stops colliding. ballPosition
                // keeps the cup value set by InTheCup.
                if (BallBody.FixtureList.Count > 0) BallBody.DestroyFixture(BallBody.FixtureList[0]);
            }
            if (CurrentPlayerState == PlayerState.InTheWater || CurrentPlayerState == PlayerState.InTheWaterDelay)
            {
                if (CurrentPlayerState == PlayerState.InTheWater)
                {
                    // Moving straight to InTheWaterDelay means the 2500 ms reset timer is added
                    // only once. Damping 20 slows the ball meanwhile.
                    this.CurrentPlayerState = PlayerState.InTheWaterDelay;
                    TimerManager.Instance.Add(2500, OutOfWater);
                }
                this.BallBody.LinearDamping = 20;
            }
            else
            {
                this.BallBody.LinearDamping = 0;
            }
            // A sand shot type lasts one Update: the ball is stopped dead and the type reverts to
            // Normal.
            if (CurrentShotType == ShotType.Sand)
            {
                CurrentShotType = ShotType.Normal;
                this.BallBody.LinearVelocity = Vector2.Zero;
                this.BallBody.AngularVelocity = 0;
            }
        }

        //Prevent rapidfire shots, reset shotPower to 0
        private void ShotCooldownExpired(Timer t)
        {   
            // Clearing shotPower here also shrinks the bar drawn during Running back to zero
            // width.
            shotPower = 0;
            shotCooldown = false;
        }

        private void RemoveFireTimer(Timer t)
        {
            BallOnFire = false;
        }

        /// <summary>
        /// LastShotLocation is in physics units, which SetBallPosition expects.
        /// </summary>
        private void OutOfWater(Timer t)
        {   
            this.SetBallPosition(LastShotLocation);
            CurrentPlayerState = PlayerState.Aiming;
        }

        //Go to next or previous player color and return the new color
        public Color NextColor()
        {
            // PlayerColor is replaced by its neighbour node's value in AllColors.
            PlayerColor = AllColors.Find(PlayerColor).NextOrFirst().Value;
            return PlayerColor;
        }
        public Color PreviousColor()
        {
            PlayerColor = AllColors.Find(PlayerColor).PreviousOrLast().Value;
            return PlayerColor;
        }

        #region Drawing and positioning

        /// <summary>
        /// Opens and closes its own SpriteBatch, so callers must not be inside Begin.
        /// </summary>
        public void DrawPowerBars(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();
            if (ShowPowerBar())
            {
                sb.Draw(PowerBar, PowerShotLocation, PlayerColor);
                // The border is offset by (-2,-3) so that it frames the bar.
                sb.Draw(PowerMeterBorder, new Vector2(PowerShotLocation.X - 2, PowerShotLocation.Y - 3), Color.White);
            }
            sb.End();
        }

        public void Draw(GameTime gameTime, SpriteBatch sb)
        {
            //Offset textures to center
            Vector2 ballTextureOffset = new Vector2(ballTexture.Width / 2f, ballTexture.Height / 2f);
            // The arrow's origin is its left edge at mid-height, so it pivots on the ball centre.
            Vector2 arrowTextureOffset = new Vector2(0, arrowTexture.Height / 2f);
            sb.Begin();
            float bodyRotation;
            //We didn't rotate the ball when the fixture was destroyed, so this sets it back to zero
            bodyRotation = BallBody.Rotation;
            // The ball is drawn upright in the cup, because the body's rotation is no longer
            // updated there.
            if (CurrentPlayerState == PlayerState.InTheCup) bodyRotation = 0;
            // The ball is hidden once the hole is finished.
            if (CurrentPlayerState != PlayerState.DoneWithHole)
                sb.Draw(ballTexture, ballPosition, null, ballColor, -bodyRotation, ballTextureOffset, 0.3f, SpriteEffects.None, 0);
            //Draw the aiming arrow
            if (CurrentPlayerState == PlayerState.Aiming || CurrentPlayerState == PlayerState.SettingPower)
                sb.Draw(arrowTexture, ballPosition, null, PlayerColor, ArrowDirection, arrowTextureOffset, 0.3f, SpriteEffects.None, 0);
            sb.End();
        }
        #endregion
        
        #region Public functions

        public Vector2 GetBallPosition()
        {
            return ballPosition;
        }

        public bool ShowPowerBar()
        {
            if (CurrentPlayerState == PlayerState.SettingPower ||
                CurrentPlayerState == PlayerState.Running)
            {
                // A zero Left or Top position means no bar. PlayerDoneWithHole sets
                // Rectangle.Empty, which hides the bar.
                if (PowerShotLocation.Left != 0 && PowerShotLocation.Top != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Expects physics coordinates. ballPosition holds that raw value until the next Update
        /// converts it to pixels.
        /// </summary>
        public void SetBallPosition(Vector2 ballPos)
        {
            ballPosition = ballPos;
            BallBody.Position = ballPosition;
            BallBody.LinearVelocity = Vector2.Zero;
            BallBody.AngularVelocity = 0;
        }

        /// <summary>
        /// Uses the same physics-to-screen conversion as Update, moved up 1 px. After 2000 ms
        /// PlayerDoneWithHole records the hole.
        /// </summary>
        public void InTheCup(Vector2 cupPosition)
        {
            CurrentPlayerState = PlayerState.InTheCup;
            ballPosition = cupPosition;
            ballPosition.Y *= -1;
            ballPosition.X *= 24.00015F;
            ballPosition.Y *= 18F;
            ballPosition.Y += 360;
            ballPosition.X += 640;
            ballPosition.Y -= 1;
            TimerManager.Instance.Add(2000, PlayerDoneWithHole);
        }

        private void PlayerDoneWithHole(Timer t)
        {
            RoundScores.Add(StrokeCount);
            RoundTimes.Add(elapsedTime);
            PowerShotLocation = Rectangle.Empty;
            CurrentPlayerState = PlayerState.DoneWithHole;
        }

        /// <summary>
        /// Ignored while putting, because Update overwrites the direction anyway.
        /// </summary>
        internal void Aim(float amount)
        {
            if (CurrentShotType != ShotType.Putt)
            {
                ArrowDirection += amount;
            }
        }
        #endregion
        
        
        internal void PlayerPressedActionButton()
        {
            // Putts use 30% of the force; full power then gives about 26.
            float puttMod = 1;
            Vector2 Force = Vector2.Zero;
            if (CurrentShotType == ShotType.Putt) puttMod = 0.3f;
            if (CurrentPlayerState == PlayerState.Aiming)
            {
                CurrentPlayerState = PlayerState.SettingPower;
                shotPower = 0;
            }
            else if (CurrentPlayerState == PlayerState.SettingPower)
            {
                // Saved in physics units, for the water reset in OutOfWater.
                LastShotLocation = this.BallBody.Position;
                LastArrowDirection = ArrowDirection;
                Vector2 oneMeterRight = Vector2.UnitX;
                // Rotates unit X by the arrow angle, then flips Y because physics Y points up
                // while screen Y points down. For example, -90 degrees rotates to (0,-1), which is
                // flipped to (0,1), straight up on screen.
                oneMeterRight = Vector2.Transform(oneMeterRight, Matrix.CreateRotationZ(ArrowDirection));
                oneMeterRight.Y = -oneMeterRight.Y;
                // The square root keeps high charge levels from growing the force linearly.
                Force += oneMeterRight * (float)Math.Sqrt(shotPower);
                this.BallBody.ApplyForce(Force * puttMod);
                this.CurrentPlayerState = PlayerState.Running;
                // Above 97% of max (7275) on a non-putt, the ball is on fire for 2500 ms.
                if (shotPower > maxShotPower * .97f && CurrentShotType != ShotType.Putt)
                {
                    BallOnFire = true;
                    HitPowerShot = true;
                    TimerManager.Instance.Add(2500, RemoveFireTimer);
                }

                
                // Starts the window that blocks the stop check in Update.
                this.shotCooldown = true;
                TimerManager.Instance.Add(200, ShotCooldownExpired); 

                StrokeCount++;
                if (CurrentShotType == ShotType.Putt) 
                    PuttSound.Play();
                else
                {
                    SwingSound.Play();
                    // The fire sound plays at volume 0.8, on top of the swing.
                    if (BallOnFire) FireballSound.Play(.8f, 0, 0);
                }
            }
        }

        
    }
}
