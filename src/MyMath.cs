/*
 * Helpers around one shared Random instance, which Game1 uses to pick cues, videos and ghosts.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Bloody_Mary
{
    public static class MyMath
    {
        private static Random Random = new Random();
        /// <summary>
        /// The upper bound is exclusive, so (0, 2) yields 0 or 1; Game1 relies on this to choose
        /// between track0 and track1.
        /// </summary>
        public static int GetRandomInteger(int v1, int v2)
        {
            return Random.Next(v1, v2);
        }
        /// <summary>
        /// Adds one to the upper bound, so both ends are inclusive: (1, 3) yields 1, 2 or 3.
        /// </summary>
        public static float GetRandomNumber(int v1, int v2)
        {
            return Random.Next(v1, v2 + 1);
        }
        public static float Distance(float v1, float v2)
        {
            return 0;
        }
        public static float MaxNumber(float v1, float v2)
        {
            return Math.Max(v1, v2);
        }
        public static float MinNumber(float v1, float v2)
        {
            return Math.Min(v1, v2);
        }
        public static float CosWave(float value, float a, float b)
        {
            return Convert.ToSingle(Math.Cos(value) * a + b);
        }
    }
}
