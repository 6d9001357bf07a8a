// Stand-in for Microsoft.Xna.Framework.GamerServices, which MonoGame does not have. It is not a
// sign-in or billing service: one local profile is signed in on PlayerIndex.One, named after the
// system user, who may not buy anything; the game always runs in trial mode (unpaid); message
// boxes and the marketplace are printed to the console. Only the members the game calls exist.
namespace Microsoft.Xna.Framework.GamerServices
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>Icon shown beside a message box.</summary>
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    /// <summary>The system guide: trial state, visibility, message boxes and the marketplace.</summary>
    public static class Guide
    {
        /// <summary>Always true: nothing here ever unlocks the full game.</summary>
        public static bool IsTrialMode { get { return true; } }

        /// <summary>The stand-in never shows an overlay.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>Prints the title and the text, and completes at once with no button chosen.</summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[Guide] " + title);
            Console.WriteLine(text);
            IAsyncResult result = Task.FromResult<object>(state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>There is no marketplace here; the request is printed.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("[Guide] Marketplace for " + player);
        }
    }

    /// <summary>What a profile may do.</summary>
    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    /// <summary>A profile.</summary>
    public class Gamer
    {
        private static readonly IList<SignedInGamer> s_signedIn = new List<SignedInGamer>
        {
            new SignedInGamer(Environment.UserName, PlayerIndex.One)
        }.AsReadOnly();

        public string Gamertag { get; protected set; }

        /// <summary>The one local profile, on PlayerIndex.One.</summary>
        public static IList<SignedInGamer> SignedInGamers { get { return s_signedIn; } }
    }

    /// <summary>A profile signed in on a pad.</summary>
    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges { get; private set; }

        public bool IsDisposed { get { return false; } }
    }
}
