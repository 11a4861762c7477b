// Stand-in for XNA's video playback (Video and VideoPlayer in Microsoft.Xna.Framework.Media), which MonoGame
// leaves unimplemented on DesktopGL. A clip is only its length, read from its .xnb by VideoReader, and plays on a
// real-time clock; no frames are decoded, so GetTexture has none.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public class Video
    {
        public TimeSpan Duration { get; internal set; }
    }

    /// <summary>
    /// A clip's .xnb holds its length in milliseconds as an int32.
    /// </summary>
    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            return new Video { Duration = TimeSpan.FromMilliseconds(input.ReadInt32()) };
        }
    }

    public class VideoPlayer
    {
        readonly Stopwatch Clock = new Stopwatch();
        bool Playing;

        public Video Video { get; private set; }

        public MediaState State
        {
            get
            {
                if (Playing == false || Clock.Elapsed >= Video.Duration) return MediaState.Stopped;
                return Clock.IsRunning ? MediaState.Playing : MediaState.Paused;
            }
        }

        public void Play(Video video)
        {
            Video = video;
            Playing = true;
            Clock.Restart();
        }

        public void Stop()
        {
            Playing = false;
        }

        public void Pause()
        {
            Clock.Stop();
        }

        public void Resume()
        {
            Clock.Start();
        }

        public Texture2D GetTexture()
        {
            return null;
        }
    }
}
