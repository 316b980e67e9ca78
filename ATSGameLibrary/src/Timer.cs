using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ATSGameLibrary
{
    public delegate void TimerExpiredHandler(Timer timer);

    /// <summary>
    /// Counts game time from Start and raises OnTimerExpired once MillisecondsUntilExpire has
    /// passed; a repeating timer then starts over, any other stops.
    /// </summary>
    public class Timer
    {
        internal double ElapsedMilliseconds;

        public int MillisecondsUntilExpire { get; set; }

        public bool Repeating { get; set; }

        public event TimerExpiredHandler OnTimerExpired;

        /// <summary>
        /// Counts from zero again and puts the timer in TimerManager.Instance.
        /// </summary>
        public void Start()
        {
            ElapsedMilliseconds = 0;
            TimerManager.Instance.Register(this);
        }

        /// <summary>
        /// Lerps from one value to the other by the share of the time gone, 0 to 1.
        /// </summary>
        public float FloatLerp(float from, float to)
        {
            float amount = MathHelper.Clamp((float)(ElapsedMilliseconds / MillisecondsUntilExpire), 0f, 1f);
            return MathHelper.Lerp(from, to, amount);
        }

        internal void Expire()
        {
            if (OnTimerExpired != null)
            {
                OnTimerExpired(this);
            }
        }
    }

    /// <summary>
    /// Runs every started timer on the game's clock; the game calls Update once a frame.
    /// </summary>
    public class TimerManager
    {
        static readonly TimerManager instance = new TimerManager();

        List<Timer> timers = new List<Timer>();

        public static TimerManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Starts a one-shot timer that calls handler after the given time.
        /// </summary>
        public Timer Add(int milliseconds, TimerExpiredHandler handler)
        {
            Timer timer = new Timer();
            timer.MillisecondsUntilExpire = milliseconds;
            timer.OnTimerExpired += handler;
            timer.Start();
            return timer;
        }

        internal void Register(Timer timer)
        {
            if (!timers.Contains(timer))
            {
                timers.Add(timer);
            }
        }

        /// <summary>
        /// Adds this frame's game time to each timer and fires the expired ones. Works on a copy,
        /// since handlers start timers; a timer started during the frame counts from the next.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            foreach (Timer timer in timers.ToArray())
            {
                timer.ElapsedMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;
                if (timer.ElapsedMilliseconds >= timer.MillisecondsUntilExpire)
                {
                    timers.Remove(timer);
                    timer.Expire();
                    // Read after the handler, which may have turned the repeat off.
                    if (timer.Repeating)
                    {
                        timer.Start();
                    }
                }
            }
        }
    }
}
