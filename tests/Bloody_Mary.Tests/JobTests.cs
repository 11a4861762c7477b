using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Bloody_Mary.Tests
{
    public class JobTests
    {
        [Fact]
        public void Start_shows_loading_then_the_splash_then_press_start()
        {
            using (Session s = new Session())
            {
                s.Frame();
                Assert.Equal(state.Load, s.State);
                s.Until(() => s.State == state.Splash);
                Assert.NotNull(s.Get<Array>("video_won").GetValue(1));
                s.To_Title();
                Assert.True(s.Get<bool>("Press_Start"));
            }
        }
    }
}
