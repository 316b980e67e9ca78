// Stand-in for Microsoft.Xna.Framework.GamerServices, the console's sign-in and marketplace
// services, which no package serves. Nothing here talks to a service: the game is always a
// trial, nobody is signed in, and the guide's overlays never open.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Icons a message box may show.
    /// </summary>
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    /// <summary>
    /// The system guide. The game stays a trial: only a test's own call may change IsTrialMode.
    /// </summary>
    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        /// <summary>
        /// True while the game has not been bought; nothing in the game sets it.
        /// </summary>
        public static bool IsTrialMode { get; set; }

        /// <summary>
        /// No overlay ever opens.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// How many sign-in requests were made; the request itself opens nothing.
        /// </summary>
        public static int SignInRequests { get; private set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignInRequests++;
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return null;
        }
    }

    /// <summary>
    /// Signed-in profiles by controller; nobody is ever signed in.
    /// </summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
    }
}
