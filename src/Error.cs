/*
 * Holds one pending message-box request and its progress flags. Game1 fills it through Error_Call,
 * opens and finishes the box in Error_Show, and reads No_Load to hide the LOADING overlay after a
 * removed memory unit.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Bloody_Mary
{
    public class error
    {
        public bool Error                   = false;
        public bool Show                    = false;
        public bool Requested               = false;
        public bool Shown                   = false;
        public bool No_Load                 = false;
        public PlayerIndex Player;
        public IAsyncResult Result          = null;
        public string Title                 = "";
        public string Text                  = "";
        public MessageBoxIcon Alert         = MessageBoxIcon.Warning;
        public List<string> Buttons         = new List<string>();
    }
}
