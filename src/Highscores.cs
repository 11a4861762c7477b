/*
 * Holds the ten-entry highscore table that Game1 shows, updates after a finished game and copies
 * to and from the save data, with the state of the name-entry keyboard. Game1 re-sorts by
 * descending score after each insert, so the last entry is the one a new score must beat.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace Bloody_Mary
{
    public class highscore
    {
        public score[]          Score               = new score[10];
        public float[]          Scale;
        public override string  ToString()
        {
            return ("Score Class");
        }
        public string[]         Display             = new string[10];
        /// <summary>
        /// Non-null while the name keyboard is open or its result is unread; Game1 sets it back to
        /// null after taking the name.
        /// </summary>
        public IAsyncResult     Keyboard_Result     = null;
        public bool             New                 = false;
        public bool             Entered             = false;

        public highscore(bool Entered_Score)
        {
            Entered = Entered_Score;
        }
    }
    public class score
    {
        public override string ToString()
        {
            return ("Score Class");
        }
        public string Name = "";
        public int Score = 0;
        public int Round = 0;
    }
}
