// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (the Xbox Guide, profiles and marketplace), which no
// package has. A local profile is signed in on pad one; there is no LIVE, so nothing can be bought and the game
// stays in trial. The Guide's message box and keyboard are shown in the game window's title.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public enum NotificationPosition { TopLeft, TopCenter, TopRight, CenterLeft, Center, CenterRight, BottomLeft, BottomCenter, BottomRight }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
            Guide.Game = game;
            game.Window.TextInput += Guide.Typed;
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Answer();
        }
    }

    public static class Guide
    {
        internal static Game Game;
        static string Window_Title;
        static TaskCompletionSource<int?> Box;
        static string Box_Text;
        static List<string> Box_Buttons;
        static int Focus;
        static PlayerIndex Box_Player;
        static GamePadState Old_Pad;
        static TaskCompletionSource<string> Keyboard;
        static string Keyboard_Prompt;
        static string Keyboard_Default;
        static string Typed_Text;

        /// <summary>
        /// There is no marketplace here, so the game is never bought. Only a test sets this.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;
        public static NotificationPosition NotificationPosition { get; set; }
        public static bool IsVisible { get { return Box != null || Keyboard != null; } }

        /// <summary>
        /// Signs a profile into the next free slot at once and ignores both arguments, while XNA's
        /// Guide shows a sign-in pane instead.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Gamer.SignedInGamers.Sign_In();
        }

        /// <summary>
        /// Does nothing in this stub, while XNA opens the marketplace for the player.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// The callback, state and icon are ignored here, while XNA calls the callback when the box
        /// closes.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            // A second box replaces an open one here, while XNA throws
            // GuideAlreadyVisibleException when the Guide is already visible.
            Box = new TaskCompletionSource<int?>();
            Box_Text = title + ": " + text;
            Box_Buttons = new List<string>(buttons);
            Focus = focusButton;
            Box_Player = player;
            Old_Pad = GamePad.GetState(player);
            Window_Title = Game.Window.Title ?? System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
            Show_Box();
            return Box.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        /// <summary>
        /// Here too the callback and state are ignored, unlike XNA, and text comes from the game
        /// window's text input, not an on-screen keyboard.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Keyboard = new TaskCompletionSource<string>();
            Keyboard_Prompt = title + " " + description + ": ";
            Keyboard_Default = defaultText;
            Typed_Text = "";
            Window_Title = Game.Window.Title ?? System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
            Game.Window.Title = Keyboard_Prompt;
            return Keyboard.Task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }

        static void Show_Box()
        {
            string text = Box_Text;
            for (int b = 0; b < Box_Buttons.Count; b++) text += b == Focus ? "  [" + Box_Buttons[b] + "]" : "  " + Box_Buttons[b];
            Game.Window.Title = text;
        }

        static bool Pressed(ButtonState now, ButtonState before)
        {
            return now == ButtonState.Pressed && before == ButtonState.Released;
        }

        /// <summary>
        /// The open message box is answered with its player's pad: the D-pad moves the focus, A
        /// chooses the focused button and B closes the box with no choice.
        /// </summary>
        internal static void Answer()
        {
            if (Box == null) return;
            GamePadState pad = GamePad.GetState(Box_Player);
            if (Pressed(pad.DPad.Right, Old_Pad.DPad.Right) || Pressed(pad.DPad.Down, Old_Pad.DPad.Down)) Focus = (Focus + 1) % Box_Buttons.Count;
            if (Pressed(pad.DPad.Left, Old_Pad.DPad.Left) || Pressed(pad.DPad.Up, Old_Pad.DPad.Up)) Focus = (Focus + Box_Buttons.Count - 1) % Box_Buttons.Count;
            Show_Box();
            if (Pressed(pad.Buttons.A, Old_Pad.Buttons.A)) Close_Box(Focus);
            else if (Pressed(pad.Buttons.B, Old_Pad.Buttons.B)) Close_Box(null);
            Old_Pad = pad;
        }

        static void Close_Box(int? choice)
        {
            TaskCompletionSource<int?> done = Box;
            Box = null;
            Game.Window.Title = Window_Title;
            done.SetResult(choice);
        }

        internal static void Typed(object sender, TextInputEventArgs e)
        {
            if (Keyboard == null) return;
            if (e.Character == '\r') Close_Keyboard(Typed_Text.Length == 0 ? Keyboard_Default : Typed_Text);
            else if (e.Character == '\u001b') Close_Keyboard(null);
            else
            {
                if (e.Character == '\b') { if (Typed_Text.Length > 0) Typed_Text = Typed_Text.Remove(Typed_Text.Length - 1); }
                else if (char.IsControl(e.Character) == false) Typed_Text += e.Character;
                Game.Window.Title = Keyboard_Prompt + Typed_Text;
            }
        }

        static void Close_Keyboard(string text)
        {
            TaskCompletionSource<string> done = Keyboard;
            Keyboard = null;
            Game.Window.Title = Window_Title;
            done.SetResult(text);
        }
    }

    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>
    /// A local profile named after the user's login: no guest, and not on LIVE, so it may buy nothing.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public string Gamertag { get; } = Environment.UserName;
        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] Gamers = new SignedInGamer[4];

        internal SignedInGamerCollection()
        {
            Sign_In();
        }

        public SignedInGamer this[PlayerIndex index] { get { return Gamers[(int)index]; } }

        internal void Sign_In()
        {
            int free = Array.IndexOf(Gamers, null);
            if (free >= 0) Gamers[free] = new SignedInGamer();
        }
    }
}
