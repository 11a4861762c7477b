/*
 * Drives a real Game1 one frame at a time through Session, following whole tasks a player does,
 * from the load screen to saved high scores. Each test presses buttons on a virtual pad, waits
 * with Until for a state or flag, and reads Game1's private fields by name with Get, so a renamed
 * field fails these tests only when they run. Guide message boxes and the keyboard appear in the
 * window title, which several tests match by text. Guide.IsTrialMode is static and shared between
 * tests; Session.Dispose sets it back to true, and the assembly runs tests one at a time.
 */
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
    /// <summary>
    /// One test a job, each from a new Game1 as Program starts it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Game1's field Volume holds the music category, and its level is read from the first
        /// element of AudioCategory's private _volume array; if MonoGame names that field
        /// otherwise, GetField gives null and this throws.
        /// </summary>
        static float Music_Volume(Session s)
        {
            AudioCategory music = s.Get<AudioCategory>("Volume");
            return ((float[])typeof(AudioCategory).GetField("_volume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(music))[0];
        }

        [Fact]
        public void Start_shows_loading_then_the_splash_then_press_start()
        {
            using (Session s = new Session())
            {
                // After one frame the game is still on its Load state.
                s.Frame();
                Assert.Equal(state.Load, s.State);
                s.Until(() => s.State == state.Splash);
                // Only index 1 of video_won is checked, and it must be filled once the splash
                // shows.
                Assert.NotNull(s.Get<Array>("video_won").GetValue(1));
                s.To_Title();
                Assert.True(s.Get<bool>("Press_Start"));
            }
        }

        [Fact]
        public void Back_on_press_start_quits()
        {
            using (Session s = new Session())
            {
                s.To_Title();
                s.Press(Session.Back);
                // Exited is set by Session's handler on Game.Exiting, so Back here ends the game
                // rather than changing screen.
                Assert.True(s.Exited);
            }
        }

        [Fact]
        public void Start_reaches_the_menu_and_a_first_run_saves_a_blank_table()
        {
            using (Session s = new Session())
            {
                // The temp save folder starts empty, so reaching the menu writes a new save file.
                s.To_Menu();
                Assert.False(s.Get<bool>("Press_Start"));
                Game1.SaveGameData saved;
                using (FileStream file = File.OpenRead(s.Save_File)) saved = (Game1.SaveGameData)new XmlSerializer(typeof(Game1.SaveGameData)).Deserialize(file);
                // Every saved row must be blank: name "........", score 0, round 0.
                Assert.All(saved.Scores, row => Assert.Equal(("........", 0, 0), (row.Name, row.Score, row.Round)));
                // Back from the menu returns to press start, and five more frames without Exited
                // show that the same press does not also quit.
                s.Press(Session.Back);
                Assert.True(s.Get<bool>("Press_Start"));
                s.Frame(5);
                Assert.False(s.Exited);
            }
        }

        [Fact]
        public void Menu_wraps_over_six_items_in_trial_and_five_in_the_full_game_and_A_opens_the_item()
        {
            using (Session s = new Session())
            {
                s.To_Menu();
                // Up from item 0 wraps to the last item, and 5 there means six items in trial.
                s.Press(Session.Up);
                Assert.Equal(5, s.Get<int>("Menu_Selection"));
                s.Press(Session.Down);
                Assert.Equal(0, s.Get<int>("Menu_Selection"));
                Guide.IsTrialMode = false;
                s.Frame();
                s.Press(Session.Up);
                // With trial off the same wrap lands on 4, so the full game has five items.
                Assert.Equal(4, s.Get<int>("Menu_Selection"));
                s.Press(Session.Down);
                Assert.Equal(0, s.Get<int>("Menu_Selection"));
                // Choose presses Down twice from 0, then waits for the high score screen and its
                // fade.
                s.Choose(2, state.Highscores);
            }
        }

        [Fact]
        public void Music_item_switches_the_music_category_and_its_label()
        {
            using (Session s = new Session())
            {
                s.To_Menu();
                // Choose waits on the Title state here, and after its A the music is off with the
                // category at 0.
                s.Choose(3, state.Title);
                Assert.False(s.Get<bool>("Music_Is_On"));
                Assert.Equal(0, Music_Volume(s));
                // A second A turns the music on at 1, so each A flips both the flag and the
                // category volume.
                s.Press(Session.A);
                Assert.True(s.Get<bool>("Music_Is_On"));
                Assert.Equal(1, Music_Volume(s));
            }
        }

        [Fact]
        public void Catalogue_scrolls_one_cover_wraps_at_both_ends_and_zooms()
        {
            using (Session s = new Session())
            {
                s.To_Menu();
                s.Choose(4, state.MIROVIA);
                mirovia carousel = s.Get<mirovia>("MIROVIA");
                Assert.Equal(25, carousel.Image);
                s.Press(Session.Right);
                // One D-pad press scrolls exactly one cover: the move counts down to 0 and Image
                // goes from 25 to 26.
                s.Until(() => carousel.Move_Duration == 0);
                Assert.Equal(26, carousel.Image);
                // Holding the stick fully right keeps scrolling, and the wait stops while a move
                // away from cover 50 is under way.
                s.Stick(1, 0);
                s.Until(() => carousel.Image == 50 && carousel.Move_Duration > 0);
                s.Stick(0, 0);
                // Letting go finishes the move in flight, which lands on cover 0, so the covers
                // wrap from 50 to 0.
                s.Until(() => carousel.Move_Duration == 0);
                Assert.Equal(0, carousel.Image);
                // Left from cover 0 wraps back to 50.
                s.Press(Session.Left);
                s.Until(() => carousel.Move_Duration == 0);
                Assert.Equal(50, carousel.Image);
                s.Press(Session.A);
                // A zooms in, and Zoom_Timer climbs to Zoom_Timer_Max, 30.
                s.Until(() => carousel.Zoom_Timer == carousel.Zoom_Timer_Max);
                s.Press(Session.Right);
                // While zoomed, Right starts no move.
                Assert.Equal(0, carousel.Move_Duration);
                s.Press(Session.B);
                // B drops the zoom at once but stays on the carousel while the timer runs back to
                // 0; only a second B leaves for the title.
                Assert.False(carousel.Is_Zoomed);
                Assert.Equal(state.MIROVIA, s.State);
                s.Until(() => carousel.Zoom_Timer == 0);
                s.Press(Session.B);
                s.To_Title();
            }
        }

        [Fact]
        public void Bloody_Mary_screams_after_3600_updates_and_B_returns()
        {
            using (Session s = new Session())
            {
                s.To_Menu();
                s.Choose(1, state.Bloody_Mary);
                // These updates run without Draw and are counted from the end of Choose's fade, so
                // after 3590 of them the scream has not come.
                s.Frame(3590, false);
                Assert.Equal(0, s.Get<int>("Mary_Stage"));
                // Stage 1 must come within 20 more updates, so somewhere from update 3591 to 3610.
                s.Until(() => s.Get<int>("Mary_Stage") == 1, 20);
                s.Press(Session.B);
                s.To_Title();
            }
        }

        [Fact]
        public void Highscores_screen_shows_the_saved_table()
        {
            Game1.SaveGameData table = new Game1.SaveGameData();
            // Rows score 1000 down to 100 in steps of 100, with rounds 10 down to 1.
            for (int r = 0; r < 10; r++) table.Scores[r] = new score { Name = "Row" + r, Score = 1000 - r * 100, Round = 10 - r };
            using (Session s = new Session())
            {
                // The container folder does not exist yet in the new temp folder, so it is made
                // first; the game then loads this table instead of writing a blank one.
                Directory.CreateDirectory(Path.GetDirectoryName(s.Save_File));
                using (FileStream file = File.Create(s.Save_File)) new XmlSerializer(typeof(Game1.SaveGameData)).Serialize(file, table);
                s.To_Menu();
                s.Choose(2, state.Highscores);
                highscore shown = s.Get<highscore>("Highscore");
                // Scores show as five digits with leading zeros, so 1000 becomes "01000".
                Assert.Equal(("Row0", "01000", 10), (shown.Score[0].Name, shown.Display[0], shown.Score[0].Round));
                // Row 9 has 1000 - 9 * 100 = 100, shown as "00100", with round 1.
                Assert.Equal(("Row9", "00100", 1), (shown.Score[9].Name, shown.Display[9], shown.Score[9].Round));
                s.Press(Session.B);
                s.To_Title();
            }
        }

        [Fact]
        public void Intro_clips_chain_into_the_first_round()
        {
            using (Session s = new Session())
            {
                s.To_Menu();
                s.Choose(0, state.Play);
                Array intro = s.Get<Array>("video_intro");
                dynamic player = s.Get<object>("player");
                Cue track = s.Get<Cue>("Music");
                // The four intro clips must play in order, each within 3000 frames, and play must
                // not begin during any of them.
                for (int c = 0; c < 4; c++)
                {
                    // Until runs the lambda within this pass of the loop, so it sees the current
                    // c.
                    s.Until(() => player.Video == intro.GetValue(c), 3000);
                    Assert.False(s.Get<bool>("Game_Begin"));
                }
                s.Until(() => s.Get<bool>("Game_Begin"), 3000);
                Assert.Equal(0, s.Get<int>("Round"));
                Assert.False(s.Get<bool>("Round_Begin"));
                // The menu's track ended during the intro, so play starts another.
                Assert.NotSame(track, s.Get<Cue>("Music"));
                Assert.True(s.Get<Cue>("Music").IsPlaying);
            }
        }

        [Fact]
        public void A_round_is_won_by_finding_its_sign_and_lost_to_misses_and_time()
        {
            using (Session s = new Session())
            {
                s.To_Play();
                s.Press(Session.X);
                // One miss raises Fear_Target to 0.1.
                s.Miss();
                Assert.Equal(0.1f, s.Get<float>("Fear_Target"), 3);
                s.Win_Round();
                // After the win, the ghost fade runs up to Ghost_Fade_Max within 300 updates
                // without Draw.
                s.Until(() => s.Get<float>("Ghost_Fade") == s.Get<float>("Ghost_Fade_Max"), 300, false);
                int score = s.Get<int>("Score");
                // Points come in multiples of 25, and Score_Display is the score as five digits.
                Assert.True(score > 0 && score % 25 == 0);
                Assert.Equal(score.ToString("00000"), s.Get<string>("Score_Display"));

                s.Press(Session.X);
                // X now begins the next round, which makes Round 2.
                Assert.Equal(2, s.Get<int>("Round"));
                // No shot is fired, so this waits up to 1300 updates for the round to end by
                // itself, after which fear is 0.3 and every sign of the round is marked found.
                s.Until(() => s.Get<bool>("Round_Begin") == false, 1300, false);
                Assert.Equal(0.3f, s.Get<float>("Fear_Target"), 3);
                Assert.DoesNotContain(false, s.Get<List<bool>>("Found"));

                s.Press(Session.X);
                // Misses go on until game over, eight at most; fear must end at exactly 1, play
                // must stop, and the loss takes no points from the score.
                for (int m = 0; m < 8 && s.Get<bool>("Game_Over") == false; m++) s.Miss();
                Assert.True(s.Get<bool>("Game_Over"));
                Assert.Equal(1f, s.Get<float>("Fear_Target"));
                Assert.False(s.Get<bool>("Game_Begin"));
                Assert.Equal(score, s.Get<int>("Score"));
            }
        }

        [Fact]
        public void Each_set_leads_to_the_next_with_more_signs_and_time_and_set_four_wins()
        {
            using (Session s = new Session())
            {
                Guide.IsTrialMode = false;
                s.To_Play();
                for (int set = 1; set <= 4; set++)
                {
                    HashSet<int> seen = new HashSet<int>();
                    for (int r = 0; r < 5; r++)
                    {
                        s.Win_Round();
                        Assert.Equal(set, s.Get<int>("Set"));
                        // Ghost_Fade_Max is 1200 in set one and 1200 × set × 0.75 after it, so
                        // 1800, 2700 and 3600 for sets two to four.
                        Assert.Equal(1200f * (set == 1 ? 1 : set * 0.75f), s.Get<float>("Ghost_Fade_Max"));
                        // Each round of set n has n signs, and no sign comes twice in a set's five
                        // rounds, so set four alone uses 20 different signs.
                        Assert.Equal(set, s.Get<List<int>>("Ghosts").Count);
                        foreach (int g in s.Get<List<int>>("Ghosts")) Assert.True(seen.Add(g), "a set repeated a sign");
                    }
                }
                // Twenty wins end the game: the next X sets Win_Game and Game_Over with Round at
                // 20.
                s.Press(Session.X);
                Assert.Equal(s.Get<int>("Score").ToString("00000"), s.Get<string>("Score_Display"));
                Assert.True(s.Get<bool>("Win_Game"));
                Assert.True(s.Get<bool>("Game_Over"));
                Assert.Equal(20, s.Get<int>("Round"));
            }
        }

        [Fact]
        public void Trial_asks_to_unlock_after_round_five_and_from_the_menu()
        {
            using (Session s = new Session())
            {
                s.To_Menu();
                // Up from item 0 reaches item 5, which only trial mode has.
                s.Press(Session.Up);
                s.Press(Session.A);
                Assert.True(Guide.IsVisible);
                Assert.Contains("A signed in gamer profile is required", s.Game.Window.Title);
                // A closes the box, and the game's error flag clears with it.
                s.Press(Session.A);
                Assert.False(s.Error.Show);
                // From item 5 one Down wraps to item 0.
                s.Choose(0, state.Play);
                s.Press(Session.X);
                for (int r = 0; r < 5; r++) s.Win_Round();
                // After five won rounds, X brings a message for player one instead of round six,
                // and closing it leaves Round at 5 with no round begun.
                s.Press(Session.X);
                Assert.Equal("MESSAGE FOR PLAYER 1", s.Error.Title);
                Assert.True(Guide.IsVisible);
                s.Press(Session.A);
                Assert.False(Guide.IsVisible);
                Assert.Equal(5, s.Get<int>("Round"));
                Assert.False(s.Get<bool>("Round_Begin"));
            }
        }

        [Fact]
        public void Start_pauses_clip_and_music_and_Start_or_B_resumes()
        {
            using (Session s = new Session())
            {
                s.To_Play();
                dynamic player = s.Get<object>("player");
                // Start pauses both the clip, whose player then reports Paused, and the music cue.
                s.Press(Session.Start);
                Assert.True(s.Get<bool>("Pause"));
                Assert.Equal(MediaState.Paused, (MediaState)player.State);
                Assert.True(s.Get<Cue>("Music").IsPaused);
                s.Press(Session.Start);
                Assert.False(s.Get<bool>("Pause"));
                Assert.Equal(MediaState.Playing, (MediaState)player.State);
                Assert.True(s.Get<Cue>("Music").IsPlaying && s.Get<Cue>("Music").IsPaused == false);
                s.Press(Session.Start);
                s.Press(Session.B);
                Assert.False(s.Get<bool>("Pause"));
            }
        }

        [Fact]
        public void Back_asks_to_quit_and_its_second_button_returns_to_the_title()
        {
            using (Session s = new Session())
            {
                s.To_Play();
                s.Press(Session.Back);
                // The quit box opens with its first button in focus, shown in brackets.
                Assert.Contains("QUIT GAME?  [Keep Playing]  Return To Title Screen", s.Game.Window.Title);
                // B closes the box with no choice, so play goes on unpaused and is still on Play
                // after 20 frames.
                s.Press(Session.B);
                s.Frame(20);
                Assert.Equal(state.Play, s.State);
                Assert.False(s.Get<bool>("Pause"));
                s.Press(Session.Back);
                // Right moves the focus to the second button, which A then chooses.
                s.Press(Session.Right);
                Assert.Contains("Keep Playing  [Return To Title Screen]", s.Game.Window.Title);
                s.Press(Session.A);
                s.To_Title();
                Assert.False(Guide.IsVisible);
            }
        }

        [Fact]
        public void A_high_score_takes_the_typed_name_is_sorted_saved_shown_and_loaded_again()
        {
            string folder;
            int score;
            using (Session s = new Session())
            {
                // The save folder is kept so that a second Session can load what this one wrote.
                folder = s.Save_Folder;
                Guide.IsTrialMode = false;
                s.To_Play();
                s.Win_Round();
                s.Press(Session.X);
                // One round is won and the next is lost, so the game ends in round 2 with the
                // first round's score.
                for (int m = 0; m < 12 && s.Get<bool>("Game_Over") == false; m++) s.Miss();
                Assert.True(s.Get<bool>("Game_Over"), "fear " + s.Get<float>("Fear_Target") + " round " + s.Get<int>("Round") + " begin " + s.Get<bool>("Round_Begin"));
                score = s.Get<int>("Score");
                s.Press(Session.X);
                Assert.True(Guide.IsVisible);
                // The name goes to the Guide keyboard, and the carriage return finishes it.
                s.Type("Mary Worth of the Mirror\r");
                s.Until(() => s.State == state.Highscores && s.Faded);
                highscore table = s.Get<highscore>("Highscore");
                // Only the first 15 characters are kept, so "Mary Worth of the Mirror" becomes
                // "Mary Worth of t"; the entry sorts above the blank rows with its score and round
                // 2.
                Assert.Equal(("Mary Worth of t", score, 2), (table.Score[0].Name, table.Score[0].Score, table.Score[0].Round));
                Assert.Equal("........", table.Score[1].Name);
                Assert.Contains("Mary Worth of t", File.ReadAllText(s.Save_File));
            }
            // A new Game1 on the same folder loads the same top row.
            using (Session s = new Session(folder))
            {
                s.To_Menu();
                Assert.Equal(("Mary Worth of t", score), (s.Get<highscore>("Highscore").Score[0].Name, s.Get<highscore>("Highscore").Score[0].Score));
            }
        }

        [Fact]
        public void A_corrupt_save_says_so_and_returns_to_press_start()
        {
            using (Session s = new Session())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(s.Save_File));
                // The save file stops in the middle of its XML, so loading it after Start fails.
                File.WriteAllText(s.Save_File, "<SaveGameData><Scores>");
                s.To_Title();
                s.Press(Session.Start);
                s.Until(() => Guide.IsVisible);
                // The failure is reported in a Guide box titled Save Corrupt, and closing it
                // returns to press start.
                Assert.Equal("Save Corrupt", s.Error.Title);
                s.Press(Session.A);
                s.To_Title();
                Assert.True(s.Get<bool>("Press_Start"));
            }
        }

        [Fact]
        public void An_unplugged_pad_in_play_is_reported()
        {
            using (Session s = new Session())
            {
                s.To_Play();
                // Detaching the virtual pad makes the game report pad one disconnected in a Guide
                // box.
                s.Unplug();
                Assert.Equal("GAMEPAD 1 DISCONNECTED", s.Error.Title);
                Assert.True(Guide.IsVisible);
                // The new virtual pad becomes Pad, so the next press comes from it and its A
                // closes the box.
                s.Pad = s.Plug_In();
                s.Press(Session.A);
                Assert.False(s.Error.Show);
            }
        }
    }
}
