using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bloody_Mary.Tests
{
    /// <summary>
    /// Game1 as Program creates it, run one frame at a time, with a virtual SDL gamepad on player one and
    /// the storage device's folder in a temp folder.
    /// </summary>
    sealed class Session : IDisposable
    {
        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] static extern int SDL_JoystickDetachVirtual(int index);
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly MethodInfo Pump = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.SdlGamePlatform").GetMethod("SdlRunLoop", Private);

        public const int A = 0, B = 1, X = 2, Back = 4, Start = 6, Up = 11, Down = 12, Left = 13, Right = 14;
        public readonly Game1 Game = new Game1();
        public readonly string Save_Folder;
        public bool Exited;
        public IntPtr Pad;
        readonly object Platform;

        public Session(string save_folder = null)
        {
            Save_Folder = save_folder ?? Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Save_Folder);
            Game.IsFixedTimeStep = false;
            Game.Exiting += (sender, e) => Exited = true;
            Platform = typeof(Game).GetField("Platform", Private).GetValue(Game);
            Pad = Plug_In();
        }

        public string Save_File { get { return Path.Combine(Save_Folder, "Bloody_Mary_Save", "Bloody_Mary_Save.sav"); } }

        public T Get<T>(string field)
        {
            return (T)typeof(Game1).GetField(field, Private).GetValue(Game);
        }

        public state State { get { return Get<state>("State"); } }
        public error Error { get { return Get<error>("Error"); } }
        public bool Faded { get { return Get<int>("Fade") == 0 && Get<int>("Fade_Target") == 0; } }

        public IntPtr Plug_In()
        {
            IntPtr pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            Frame();
            return pad;
        }

        public void Unplug()
        {
            SDL_JoystickDetachVirtual(0);
            Frame(2);
        }

        /// <summary>
        /// A frame is SDL's event pump, then one Update and, unless left out, one Draw (where fades advance).
        /// </summary>
        public void Frame(int count = 1, bool draw = true)
        {
            for (int f = 0; f < count; f++)
            {
                Pump.Invoke(Platform, null);
                if (draw == false) Game.SuppressDraw();
                Game.RunOneFrame();
            }
        }

        public void Until(Func<bool> done, int max = 1000, bool draw = true)
        {
            for (int f = 0; f < max && done() == false; f++) Frame(1, draw);
            Assert.True(done(), "the game did not get there in " + max + " frames");
        }

        public void Hold(int button, bool down, IntPtr pad = default)
        {
            SDL_JoystickSetVirtualButton(pad == default ? Pad : pad, button, (byte)(down ? 1 : 0));
        }

        public void Press(int button, IntPtr pad = default)
        {
            Hold(button, true, pad);
            Frame();
            Hold(button, false, pad);
            Frame();
        }

        public void Stick(int x, int y)
        {
            SDL_JoystickSetVirtualAxis(Pad, 0, (short)(x * 32767));
            SDL_JoystickSetVirtualAxis(Pad, 1, (short)(y * 32767));
        }

        public void Type(string text)
        {
            foreach (char c in text) typeof(GameWindow).GetMethod("OnTextInput", Private).Invoke(Game.Window, new object[] { new TextInputEventArgs(c) });
            Frame();
        }

        public void To_Title()
        {
            Until(() => State == state.Title && Faded);
        }

        public void To_Menu()
        {
            To_Title();
            Press(Start);
            Until(() => Get<bool>("DataLoaded") && Get<int>("SaveGameRequested") == 0 && Faded);
        }

        /// <summary>
        /// This moves the menu pointer down to the item, presses A and waits for the fade to the screen.
        /// </summary>
        public void Choose(int item, state screen)
        {
            while (Get<int>("Menu_Selection") != item) Press(Down);
            Press(A);
            Until(() => State == screen && Faded);
        }

        /// <summary>
        /// Play from the menu, with the intro skipped.
        /// </summary>
        public void To_Play()
        {
            To_Menu();
            Choose(0, state.Play);
            Cue track = Get<Cue>("Music");
            Press(X);
            Assert.True(Get<bool>("Game_Begin"));
            // The skip stops the menu's track before it starts another.
            Assert.DoesNotContain(track, (List<Cue>)typeof(AudioEngine).GetField("ActiveCues", Private).GetValue(Get<AudioEngine>("MyAudioEngine")));
        }

        /// <summary>
        /// The stick moves the reticle at full speed until it is within 15 px of the point.
        /// </summary>
        public void Aim(Vector2 point)
        {
            for (int f = 0; f < 200; f++)
            {
                Vector2 d = point - Get<Vector2>("Reticle_Position");
                if (Math.Abs(d.X) < 15 && Math.Abs(d.Y) < 15) break;
                Stick(Math.Abs(d.X) < 15 ? 0 : Math.Sign(d.X), Math.Abs(d.Y) < 15 ? 0 : Math.Sign(d.Y));
                Frame(1, false);
            }
            Stick(0, 0);
            Frame();
        }

        public Vector2 Sign(int sign)
        {
            Vector3 stats = Get<Vector3[]>("Ghost_Stats")[sign];
            return new Vector2(stats.X, stats.Y);
        }

        /// <summary>
        /// Begins the next round with X and shoots each sign of it that is not yet found.
        /// </summary>
        public void Win_Round()
        {
            Press(X);
            List<int> ghosts = Get<List<int>>("Ghosts");
            for (int g = 0; g < ghosts.Count; g++)
            {
                if (Get<List<bool>>("Found")[g]) continue;
                Aim(Sign(ghosts[g]));
                Press(A);
            }
            Assert.True(Get<bool>("Win_Round"));
        }

        /// <summary>
        /// Shoots at whichever corner of the mirror lies farthest from the round's signs.
        /// </summary>
        public void Miss()
        {
            Vector2 near = new Vector2(454, 72), far = new Vector2(1152, 648);
            foreach (int g in Get<List<int>>("Ghosts")) if (Vector2.Distance(Sign(g), near) < 200) near = far;
            Aim(near);
            Press(A);
        }

        public void Dispose()
        {
            Guide.IsTrialMode = true;
            Game.Dispose();
            // Game.Dispose shuts OpenAL down for good; this lets the next Game1 in the process start it again.
            typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        }
    }
}
