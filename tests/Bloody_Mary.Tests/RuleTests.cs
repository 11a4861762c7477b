/*
 * Tests two paths that the job tests leave out: a second pad with no profile that signs in and
 * plays, and game over with no high score. They use the same Session helpers and read Game1's
 * private fields by name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Bloody_Mary.Tests
{
    /// <summary>
    /// Branches that the jobs rest on and no job test takes.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void A_pad_with_no_profile_is_asked_to_sign_in_and_then_plays()
        {
            using (Session s = new Session())
            {
                s.To_Title();
                IntPtr two = s.Plug_In();
                // Pad two has no profile, since the collection signs one into slot one when
                // created; this Start signs a profile into the next free slot, Two, and stays on
                // press start.
                s.Press(Session.Start, two);
                Assert.True(s.Get<bool>("Press_Start"));
                Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.Two]);
                s.To_Title();
                // With a profile, pad two's Start reaches the menu and makes it the primary pad,
                // index 1.
                s.Press(Session.Start, two);
                s.Until(() => s.Get<bool>("DataLoaded") && s.Get<int>("SaveGameRequested") == 0);
                Assert.Equal(1, s.Get<int>("Primary_Pad"));
                Assert.False(s.Get<bool>("Press_Start"));
            }
        }

        [Fact]
        public void Game_over_without_a_high_score_plays_again_and_the_trial_goes_to_the_title()
        {
            using (Session s = new Session())
            {
                Guide.IsTrialMode = false;
                s.To_Play();
                s.Press(Session.X);
                for (int m = 0; m < 12 && s.Get<bool>("Game_Over") == false; m++) s.Miss();
                Assert.True(s.Get<bool>("Game_Over"), "fear " + s.Get<float>("Fear_Target") + " round " + s.Get<int>("Round") + " begin " + s.Get<bool>("Round_Begin"));
                // With no high score, X after game over fades straight into a new game on Play,
                // with no Guide box.
                s.Press(Session.X);
                s.Until(() => s.Get<bool>("Game_Over") == false && s.Faded);
                Assert.Equal(state.Play, s.State);
                Assert.False(Guide.IsVisible);

                Guide.IsTrialMode = true;
                // The first update after a fade still takes X as held from the press that started it.
                s.Frame();
                s.Press(Session.X);
                s.Press(Session.X);
                for (int m = 0; m < 12 && s.Get<bool>("Game_Over") == false; m++) s.Miss();
                Assert.True(s.Get<bool>("Game_Over"), "fear " + s.Get<float>("Fear_Target") + " round " + s.Get<int>("Round") + " begin " + s.Get<bool>("Round_Begin"));
                // In trial the same X goes to the title instead.
                s.Press(Session.X);
                s.To_Title();
            }
        }
    }
}
