namespace Bloody_Mary
{
    /// <summary>
    /// This holds the AldaTia catalogue's carousel. MIROVIA_Init sets Image, Width and Scale each time
    /// the screen opens.
    /// </summary>
    public class mirovia
    {
        public int Image                    = 0;
        public int Width                    = 0;
        public float Scale                  = 0;
        /// <summary>
        /// Move_Duration counts down from Duration_Max by the speed of the scroll, and Move_Amount
        /// is how far the covers have moved so far.
        /// </summary>
        public int Move_Duration            = 0;
        public int Move_Speed               = 0;
        public int Move_Amount              = 0;
        /// <summary>
        /// This is the spacing between covers in pixels, a multiple of both scroll speeds.
        /// </summary>
        public int Duration_Max             = 360;
        public int Speed_Dpad               = 20;
        public int Speed_LS                 = 40;
        public int Zoom_Timer               = 0;
        public float Zoom_Timer_Max         = 30f;
        public bool Is_Zoomed               = false;
    }
}
