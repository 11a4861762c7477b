/*
 * Runs the whole game as one state machine: Update and Draw branch on State to the load, splash,
 * title, MIROVIA, mirror, play and highscores methods, and every screen change goes through
 * FadeTo, whose fade FadeScreen advances from Draw before running the next screen's init. A
 * message box, the Guide or a pending save each hold back navigation, so only one of them acts at
 * a time. After Start is pressed, Check_Profile drives LoadData on each update until the
 * highscores are read from storage, and a new highscore is written through a 30-update
 * SaveGameRequested countdown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace Bloody_Mary
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager 		graphics;
        SpriteBatch 				spriteBatch;
		
		#region Global Variables
		/// <summary>
		/// Pad state polled this update, normally for Primary_Pad by the current screen's
		/// navigation method; Update copies it into Old_Control at the end of the update, so a
		/// press counts once, when the button is down now and was up before.
		/// </summary>
		GamePadState 				Control;
		GamePadState 				Old_Control;
		/// <summary>
		/// Current screen, starting on Load; Update and Draw branch on it, and FadeScreen sets it
		/// to TargetState when a fade reaches full black.
		/// </summary>
		state						State						= state.Load;
		state 						TargetState;
		SpriteFont 					Font;
        SpriteFont 					Font2;
		/// <summary>
		/// True while the title screen waits for Start. Starting true keeps the LOADING overlay off
		/// until Start is pressed, which is after Load has loaded its bar texture; setting it true
		/// again after a profile or storage problem sends the player back to the Start prompt.
		/// </summary>
		bool						Press_Start					= true;
		/// <summary>
		/// Updates to skip in the Load state before the blocking content load, so Draw can present
		/// the LOADING screen before Update stalls.
		/// </summary>
		int							Load_Wait					= 3;
		/// <summary>
		/// The one pending message-box request; while its Show flag is set, Update runs no screen
		/// navigation.
		/// </summary>
		error						Error						= new error();
        /// <summary>
        /// Set once the highscores have been read or a fresh save file created; until then
        /// Check_Profile keeps calling LoadData and the title menu is neither drawn nor accepts
        /// input.
        /// </summary>
        bool                        DataLoaded;
        StorageDevice               Storage_Device;
        StorageContainer            Storage_Container;
        IAsyncResult                Selector_Result;         
        IAsyncResult                Container_Result;
        /// <summary>
        /// True once the device selector has been opened, so LoadData waits for its result instead
        /// of opening it again; clearing it makes the next LoadData call open a new selector.
        /// </summary>
        bool                        StorageDeviceSelected;
        string                      File_Name                   = "Bloody_Mary_Save";
        SaveGameData                savegamedata                = new SaveGameData();
        /// <summary>
        /// Serialized with XmlSerializer as the whole save file, so the class and its field must
        /// stay public. Scores mirrors Highscore.Score; Save_Set and Load_Set copy values between
        /// them.
        /// </summary>
        public class SaveGameData
        {
            public score[]          Scores                      = new score[10];
        }
        /// <summary>
        /// Updates left before saving: code sets it to 30 to request a save, Update counts it down
        /// and calls SaveData when it is 1, so the SAVING overlay is drawn for the 29 updates
        /// before. While it is above 0, navigation and fades are held.
        /// </summary>
        int                         SaveGameRequested           = 0;
		/// <summary>
		/// Fade progress from 0 (clear) to Fade_Speed (black); Draw covers the screen with black at
		/// opacity Fade / Fade_Speed, e.g. 5 of 15 gives a third.
		/// </summary>
		int							Fade;
		int							Fade_Speed					= 15;
		/// <summary>
		/// Fade_Speed while fading out toward TargetState, then 0 while fading back in; Update runs
		/// navigation only when both Fade and Fade_Target are 0.
		/// </summary>
		int							Fade_Target;
        /// <summary>
        /// Counts splash updates; nothing in this class resets it.
        /// </summary>
        int                         Splash_Counter;
        Texture2D                   image_upsell;
        /// <summary>
        /// The XACT "Music" category; the title menu mutes or restores it by setting its volume to
        /// 0 or 1, without stopping the cue.
        /// </summary>
        AudioCategory               Volume;
        AudioEngine                 MyAudioEngine;
        WaveBank                    MyWaveBank;
        SoundBank                   MySoundBank;
        /// <summary>
        /// The current music cue; each track change stops it and fetches a new cue from the sound
        /// bank by name.
        /// </summary>
        Cue                         Music;
		#endregion
		
		#region Title Screen Variables
		/// <summary>
		/// Long-menu entries in the index order Title_Nav handles them. The last entry is shown and
		/// selectable only in trial mode, and the Music entry is found by its text so its on or off
		/// state can be appended.
		/// </summary>
		string[]					Menu_Items					= new string[] { "Play", "Bloody Mary, Bloody Mary, Bloody Mary", "Highscores", "Music", "AldaTia", "Unlock Full Game" };
		Color 						Text_Color					= Color.White;
		Texture2D					image_title;
        Texture2D                   image_box;
        Texture2D                   image_mirovia_bar;
        Texture2D                   image_mirovia_back;
        Texture2D                   image_mirovia_arrow;
        Texture2D                   image_mirovia_controls;
        Texture2D                   image_mirovia_logo;
        Texture2D                   image_mirovia_coin;
        Texture2D                   image_control_a;
        Texture2D                   image_control_b;
        Texture2D                   image_control_x;
        Texture2D                   image_control_y;
        Texture2D                   image_control_back;
        Texture2D                   image_menu_pointer;
        VideoPlayer                 player                      = new VideoPlayer();
        Texture2D                   videoTexture;
        bool                        Music_Is_On                 = true;
		/// <summary>
		/// Chooses the button-per-action menu (Draw_Main_Menu_Short and the A, B, Y and X handling
		/// in Title_Nav) instead of the scrolling list; it starts false.
		/// </summary>
		bool						Menu_Short					= false;
		int							Menu_Selection;
		#endregion
		
		
		#region Play Screen Variables
		/// <summary>
		/// Latched when Back on the menu returns to the Start prompt, so the same held Back is not
		/// also read there as an exit; cleared once no pad holds Back.
		/// </summary>
		bool                        Back_Pressed;
        /// <summary>
        /// Records that the full version has been seen, so Check_Trial_Mode resets the menu
        /// selection just once after an unlock.
        /// </summary>
        bool                        I_Bought_The_Game;
        bool						Pause;
        int                         Pause_Counter;
        /// <summary>
        /// True when the pause came from the Guide opening, so Update resumes play when the Guide
        /// closes; a pause from Start stays until the player resumes, and only that kind draws the
        /// pause panel.
        /// </summary>
        bool                        Guide_Paused;
		/// <summary>
		/// Index of the pad that pressed Start on the title screen; every later screen reads input
		/// from it, and messages, the keyboard and the storage selector use it as the player index.
		/// </summary>
		int							Primary_Pad;
		/// <summary>
		/// Phase in radians, advanced by 0.1 per title update and wrapped at two pi; it drives the
		/// PRESS START scale pulse and the menu pointer's sway.
		/// </summary>
		float						Pulse;
        /// <summary>
        /// Coin rotation in degrees for the splash and MIROVIA screens, one per update, wrapping at
        /// 360.
        /// </summary>
        float                       Coin;
		#endregion
		
		#region Game Variables
        /// <summary>
        /// When false, the Start press marks data as loaded and no storage, profile or save work is
        /// done.
        /// </summary>
        bool                        Uses_Data                   = true;
		/// <summary>
		/// False during the intro videos and after game over, true while rounds are being played.
		/// </summary>
		bool						Game_Begin;
        /// <summary>
        /// True while a round's timer runs and shots are tested; false between rounds, when X
        /// starts the next one.
        /// </summary>
        bool                        Round_Begin;
		bool						Game_Over;
        /// <summary>
        /// Set by the first X after game over; while set, Play_Nav calls Highscores_Name_Entry on
        /// each update in the full version, or leaves for the title in trial mode.
        /// </summary>
        bool                        Enter_Highscores;
        bool                        Win_Game;
        bool                        Win_Round;
		int							Round;
		int							Score;
		/// <summary>
		/// Difficulty set from 1 to 4; New_Round advances it whenever the ghost pool is used up,
		/// and passing 4 wins the game.
		/// </summary>
		int 						Set;
		/// <summary>
		/// Counter cycling 0 to 11; found ghosts, and all ghosts near the end of the timer, are
		/// drawn only while it is below 6, so they blink six updates on and six off.
		/// </summary>
		int							Flash;
		/// <summary>
		/// Size of the random ghost pool for the current set; with Ghosts_At_Once taken per round,
		/// a set lasts Max_Ghosts / Ghosts_At_Once rounds, which is 5 for each of the four sets
		/// Init_Level and New_Round configure.
		/// </summary>
		int							Max_Ghosts					= 6;
		int							Ghosts_At_Once				= 2;
        int 		 				Mary_Timer;
        int                         Mary_Stage;
        Texture2D                   image_bathroom;
        Texture2D                   image_left;
        /// <summary>
        /// Updates elapsed on the current round's timer: the ghosts fade in over the first half of
        /// Ghost_Fade_Max and the round times out when it reaches Ghost_Fade_Max. After a won round
        /// it is run up to the maximum while the remaining time is paid out as score.
        /// </summary>
        float						Ghost_Fade;
        /// <summary>
        /// Round length in set 1; later sets scale it, e.g. set 2 gives 1200 * 2 * 0.75 = 1800
        /// updates.
        /// </summary>
        float                       Ghost_Fade_Master           = 1200f;
        float 		 				Ghost_Fade_Max;
        /// <summary>
        /// Fear bar fraction from 0 to 1; it eases toward Fear_Target by 0.01 per update, and
        /// Add_Fear ends the game when the target reaches 1.
        /// </summary>
        float 		 				Fear;
		float						Fear_Target;
        /// <summary>
        /// Updates left for the feedback image chosen by Warning_Init; Play_Draw sinks and fades
        /// the image as this counts down from Warning_Max.
        /// </summary>
        float 		 				Warning;
        float 		 				Warning_Max                 = 60f;
		float 		 				Mary_Fade;
		/// <summary>
		/// Updates since game over, capped at Game_Over_Timer_Max; Play_Draw fades the game-over
		/// image in over those 600 updates.
		/// </summary>
		float		 				Game_Over_Timer;				float		 				Game_Over_Timer_Max			= 600f;
		/// <summary>
		/// Score as text, padded to five digits by Update_Score_Display.
		/// </summary>
		string		 				Score_Display;
		/// <summary>
		/// Aim point in screen pixels, moved by the left stick and clamped in Play_Nav.
		/// </summary>
		Vector2						Reticle_Position;
		Vector2						Warning_Position;
        Texture2D                   image_reticle;
        Texture2D                   image_time_bottom;
        Texture2D                   image_time_top;
        Texture2D                   image_score_back;
        Texture2D                   image_warning;
        Texture2D                   image_background;
        Texture2D                   image_fear;
        Texture2D                   image_miss;
        Texture2D                   image_time_up;
        Texture2D                   image_game_over;
        Texture2D                   image_got_it;
        Texture2D                   image_mary;
		Texture2D					image_mirror;
        Texture2D                   image_highscores;
		#endregion
		

        //the Highscore class
        highscore Highscore = new highscore(false);

        /// <summary>
        /// Caption for each MIROVIA cover, indexed like image_covers, so both must hold the same
        /// count, 51.
        /// </summary>
        string[]					Titles						= { "A Killer's Dream", "Crisis Nuclear Holocaust", "Mirror", "Advanced Rock Paper Scissors", "Arrow Run", "Bed Time Nursery Rhymes", "Blow", "Cassie's Corner", "Drop Zone", "Head Shot", "Head Shot 2", "Head Shot Z", "Head Shot God", "Reef Rave", "The Drinking Game", "The Headsman", "Wacky Water Fun", "War: The Card Game Advanced", "Who Did I Date Last Night?", "Don't Be Nervous Talking To Girls", "Hotel Danger", "Boom Chick Chick", "Mind Warp", "Murder On Snake Road", "Asylum", "Hockey Fights", "Toad Man's Bizarre Quest", "Catch Me If You Can", "Johnny's Minefield", "Johnny's Skydiving Lessons", "Ranger", "Try Not To Fart", "RAID", "So Many Girls So Little Time", "Game 35", "Outbreak On Uranus", "Shooting Models", "Fortune Cookies In Bed", "Office Affairs", "LOAD", "Lazy Gamer", "Why Did I Buy This?", "Help Fight Breast Cancer", "Shoot or Date", "Virtual Money Plant", "Hide and Scare", "Fatal Seduction", "The Jump Hero", "No Luca No", "The Secret To The Perfect Pickup Line", "Bloody Mary" };
		Texture2D[]					image_covers				= new Texture2D[51];
		mirovia							MIROVIA							= new mirovia();

		/// <summary>
		/// One entry per ghost image, indexed like image_ghost: X and Y are the hit-test centre in
		/// screen pixels and Z a radius added to half the reticle width, so a shot hits when the
		/// reticle is closer to the centre than that sum.
		/// </summary>
		Vector3[]					Ghost_Stats					= new Vector3[] {new Vector3(678, 622, 68), new Vector3(833, 468, 68), new Vector3(567, 298, 46), new Vector3(685, 213, 48), new Vector3(768, 574, 34), 
																		 new Vector3(1011, 321, 90), new Vector3(531, 629, 71), new Vector3(896, 631, 75), new Vector3(701, 299, 31), new Vector3(1137, 602, 68), 
																		 new Vector3(518, 534, 79), new Vector3(600, 455, 89), new Vector3(738, 407, 29), new Vector3(842, 222, 50), new Vector3(1074, 310, 46), 
																		 new Vector3(926, 580, 64), new Vector3(1016, 482, 77), new Vector3(476, 411, 65), new Vector3(574, 123, 74), new Vector3(1100, 144, 73), 
																		 new Vector3(770, 123, 47), new Vector3(968, 204, 74), new Vector3(540, 217, 50), new Vector3(848, 306, 40), new Vector3(945, 385, 41) };
		/// <summary>
		/// Peak opacity of each ghost's fade-in, indexed like image_ghost; Init_Game multiplies
		/// every entry by 1.5 once, e.g. 0.04 becomes 0.06.
		/// </summary>
		float[]						Sign_Fade					= new float[] {0.15f, 0.04f, 0.15f, 0.02f, 0.15f, 0.03f, 0.25f, 0.25f, 0.03f, 0.05f, 
																			   0.25f, 0.04f, 0.03f, 0.03f, 0.025f, 0.15f, 0.04f, 0.175f, 0.025f, 0.025f, 
																			   0.025f, 0.03f, 0.03f, 0.15f, 0.02f};
		/// <summary>
		/// Ghost indices not yet used in the current set; Get_Ghosts removes the ones it hands out,
		/// and an empty pool makes New_Round start the next set.
		/// </summary>
		List<int>					Ghost_Pool;
		/// <summary>
		/// Ghost indices of the current round; Found holds a parallel hit flag for each.
		/// </summary>
		List<int>					Ghosts;
		List<bool>					Found;
		/// <summary>
		/// Loaded from ghost/1 to ghost/25 and drawn at the screen origin, so where a ghost appears
		/// comes from the image itself and must match its Ghost_Stats entry.
		/// </summary>
		Texture2D[]					image_ghost					= new Texture2D[25];
        /// <summary>
        /// Video groups Load fills from files named like video/between (1); each array's size sets
        /// how many files are expected for that group.
        /// </summary>
        Video[]                     video_between               = new Video[10], video_game = new Video[8], video_intro = new Video[4], video_losing = new Video[7], video_lost = new Video[2], video_won = new Video[2];

		
		/// <summary>
		/// Requests a 1280 by 720 back buffer, which the hard-coded screen positions throughout
		/// assume, and adds the gamer services component that the Guide, sign-in and storage calls
		/// rely on.
		/// </summary>
		public Game1()
		{
			graphics = new GraphicsDeviceManager(this);
			graphics.PreferredBackBufferWidth = 1280;
			graphics.PreferredBackBufferHeight = 720;
			
			Content.RootDirectory = "Content";
			
			Components.Add(new GamerServicesComponent(this));
		}

		/// <summary>
		/// Creates the XACT engine and banks from the built content files and fetches track0, so
		/// Music already holds a cue when Init_Title first stops it.
		/// </summary>
		protected override void Initialize()
		{
            //set-up audio for game
            MyAudioEngine = new AudioEngine("Content\\audio.xgs");
            MyWaveBank = new WaveBank(MyAudioEngine, "Content\\Wave Bank.xwb");
            MySoundBank = new SoundBank(MyAudioEngine, "Content\\Sound Bank.xsb");

            //cues etc
            Volume = MyAudioEngine.GetCategory("Music");
            Music = MySoundBank.GetCue("track0");
			
			base.Initialize();
		}


		/// <summary>
		/// Loads only the fonts and the image behind LOADING; everything else waits for the Load
		/// state, so that screen can be drawn first.
		/// </summary>
		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			Font= Content.Load<SpriteFont>("Font");
			Font2 = Content.Load<SpriteFont>("Font2");
            image_upsell = Content.Load<Texture2D>("upsell");
		}


		protected override void UnloadContent()
		{
		}


		/// <summary>
		/// Message boxes are serviced first; navigation runs only when no message or Guide is up,
		/// no save is pending and no fade is running, and the profile and trial checks follow it in
		/// the same update.
		/// </summary>
		protected override void Update(GameTime gameTime)
		{
            if (Error.Show) Error_Show();
            if (Error.Show == false && Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == false)
            {
                // A pending save counts down here in place of navigation; the save itself runs at
                // 1, after the SAVING overlay has been drawn on the preceding updates.
                if (SaveGameRequested > 0)
                {
                    if (SaveGameRequested == 1) SaveData();
                    SaveGameRequested--;
                }
                else
                {
                    // The fade must be idle, so input cannot start a second transition mid-fade.
                    if (Fade == 0 && Fade_Target == 0)
                    {
                        if (State == state.Load) Load();
                        else if (State == state.Splash) Splash_Nav();
                        else if (State == state.Title) Title_Nav();
                        else if (State == state.MIROVIA) MIROVIA_Nav();
                        else if (State == state.Bloody_Mary) Bloody_Mary_Nav();
                        else if (State == state.Highscores) Highscores_Nav();
                        else Play_Nav();
                        Check_Profile();
                        Check_Trial_Mode();
                    }
                }
            }
			if (State == state.Splash || State == state.MIROVIA)
			{
                Coin++;
                if (Coin == 360) Coin = 0;
			}
            // The Guide opening during unpaused play pauses the game and marks the pause as
            // Guide-caused, so the next line resumes only that kind of pause.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == true && State == state.Play && Pause == false)
            {
                Guide_Paused = true;
                Pause_Game();
            }
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == false && State == state.Play && Pause == true && Guide_Paused == true) UnPause_Game();
            // Done for every state, so edge tests compare with the state polled by this update's
            // navigation; updates that skipped navigation leave Control unchanged.
            Old_Control = Control;
            // The XACT engine is updated each frame so its cues keep playing.
            MyAudioEngine.Update();
			base.Update(gameTime);
		}


		/// <summary>
		/// Draws the current screen, then the storage overlays, then advances the fade and covers
		/// everything with black in proportion to it; because FadeScreen is called here,
		/// transitions advance once per drawn frame.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);
			spriteBatch.Begin();
			if (State == state.Load)
			{
                spriteBatch.Draw(image_upsell, Vector2.Zero, Color.White);
                spriteBatch.DrawString(Font, "LOADING", new Vector2(640, 485), Color.White, 0, new Vector2(Font.MeasureString("LOADING").X / 2, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
			}
			else if (State == state.Title) Title_Draw();
			else if (State == state.Splash) Splash_Draw();
			else if (State == state.MIROVIA) MIROVIA_Draw();
			else if (State == state.Bloody_Mary) Bloody_Mary_Draw();
			else if (State == state.Highscores) Highscores_Draw();
			else Play_Draw();
            // SAVING shows during the save countdown, and LOADING from the Start press until
            // LoadData finishes, unless a removed memory unit set No_Load.
            if (Uses_Data)
            {
                if (SaveGameRequested > 0)
                {
                    spriteBatch.Draw(image_mirovia_bar, new Vector2(640, 360), null, Color.White, 0, new Vector2(image_mirovia_bar.Width / 2, image_mirovia_bar.Height / 2), 1, SpriteEffects.None, 0);
                    spriteBatch.DrawString(Font, "SAVING", new Vector2(640, 360), Color.White, 0, new Vector2(Font.MeasureString("SAVING").X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                }
                if (Press_Start == false && DataLoaded == false && Error.No_Load == false)
                {
                    spriteBatch.Draw(image_mirovia_bar, new Vector2(640, 360), null, Color.White, 0, new Vector2(image_mirovia_bar.Width / 2, image_mirovia_bar.Height / 2), 1, SpriteEffects.None, 0);
                    spriteBatch.DrawString(Font, "LOADING", new Vector2(640, 360), Color.White, 0, new Vector2(Font.MeasureString("LOADING").X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                }
            }
            FadeScreen();
            // image_box tinted black with alpha Fade / Fade_Speed, e.g. Fade 10 of 15 gives about
            // 67 percent.
            if (Fade > 0) spriteBatch.Draw(image_box, new Rectangle(0, 0, 1280, 720), new Color(0, 0, 0) * MathHelper.Lerp(0, 1, Fade / (float)Fade_Speed));
			spriteBatch.End();
			base.Draw(gameTime);
		}
		
		#region Splash Screen

        /// <summary>
        /// Waits Load_Wait updates, then loads every remaining asset in one blocking step, sets up
        /// the game data and fades to the splash. Video and ghost files are numbered from 1, the
        /// cover files from 0.
        /// </summary>
        private void Load()
        {
            if (Load_Wait > 0) Load_Wait--;
            else
            {
                for (int b = 0; b < video_between.Length; b++) video_between[b] = Content.Load<Video>("video/between (" + (b + 1).ToString() + ")");
                for (int b = 0; b < video_game.Length; b++) video_game[b] = Content.Load<Video>("video/game (" + (b + 1).ToString() + ")");
                for (int b = 0; b < video_intro.Length; b++) video_intro[b] = Content.Load<Video>("video/intro (" + (b + 1).ToString() + ")");
                for (int b = 0; b < video_losing.Length; b++) video_losing[b] = Content.Load<Video>("video/losing (" + (b + 1).ToString() + ")");
                for (int b = 0; b < video_lost.Length; b++) video_lost[b] = Content.Load<Video>("video/lost (" + (b + 1).ToString() + ")");
                for (int b = 0; b < video_won.Length; b++) video_won[b] = Content.Load<Video>("video/won (" + (b + 1).ToString() + ")");                             
                image_background = Content.Load<Texture2D>("background");
                image_highscores = Content.Load<Texture2D>("highscores");
                image_mirror = Content.Load<Texture2D>("mirror");
                image_mary = Content.Load<Texture2D>("mary");
                image_got_it = Content.Load<Texture2D>("got_it");
                image_game_over = Content.Load<Texture2D>("game_over");
                image_miss = Content.Load<Texture2D>("miss");
                image_time_up = Content.Load<Texture2D>("time_up");
                image_fear = Content.Load<Texture2D>("fear");
                image_score_back = Content.Load<Texture2D>("score_back");
                image_time_bottom = Content.Load<Texture2D>("time_bottom");
                image_time_top = Content.Load<Texture2D>("time_top");
                image_reticle = Content.Load<Texture2D>("reticle");
                image_bathroom = Content.Load<Texture2D>("bathroom");
                image_left = Content.Load<Texture2D>("game");
                image_title = Content.Load<Texture2D>("title");
                image_box = Content.Load<Texture2D>("box");
                image_control_a = Content.Load<Texture2D>("control_a");
                image_control_b = Content.Load<Texture2D>("control_b");
                image_control_x = Content.Load<Texture2D>("control_x");
                image_control_y = Content.Load<Texture2D>("control_y");
                image_control_back = Content.Load<Texture2D>("back");
                image_menu_pointer = Content.Load<Texture2D>("menu_pointer");
                image_mirovia_bar = Content.Load<Texture2D>("MIROVIA/mirovia_bar");
                image_mirovia_back = Content.Load<Texture2D>("MIROVIA/mirovia_back");
                image_mirovia_arrow = Content.Load<Texture2D>("MIROVIA/mirovia_arrow");
                image_mirovia_controls = Content.Load<Texture2D>("MIROVIA/mirovia_controls");
                image_mirovia_coin = Content.Load<Texture2D>("MIROVIA/mirovia_coin");
                image_mirovia_logo = Content.Load<Texture2D>("MIROVIA/mirovia_logo");
                for (int c = 0; c < image_covers.Length; c++) image_covers[c] = Content.Load<Texture2D>("MIROVIA/cover (" + c.ToString() + ")");
                for (int c = 0; c < image_ghost.Length; c++) image_ghost[c] = Content.Load<Texture2D>("ghost/" + (c + 1).ToString());
                // Init_Game must run only once, since it scales Sign_Fade in place.
                Init_Game();
                FadeTo(state.Splash);
            }
        }

		/// <summary>
		/// Creates the score objects for the live table and for the save copy; both arrays hold 10,
		/// and the loop runs over Highscore.Score's length for both.
		/// </summary>
		private void Init_Game()
		{
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true) I_Bought_The_Game = false;
            for (int s = 0; s < Highscore.Score.Length; s++)
            {
                Highscore.Score[s] = new score();
                savegamedata.Scores[s] = new score();
            }
			Microsoft.Xna.Framework.GamerServices.Guide.NotificationPosition = Microsoft.Xna.Framework.GamerServices.NotificationPosition.BottomCenter;
            // Scales the peak ghost opacities by 1.5 in place, e.g. 0.15 becomes 0.225; a second
            // call would scale them again.
            for (int c = 0; c < Sign_Fade.Length; c++) Sign_Fade[c] *= 1.5f;
		}

		
		/// <summary>
		/// Plays the splash cue on the first update and starts the fade to the title at update 120,
		/// about two seconds at the default 60 updates per second.
		/// </summary>
		private void Splash_Nav()
		{
			Splash_Counter++;
			if (Splash_Counter == 1) MySoundBank.PlayCue("silverdollar");
			if (Splash_Counter == 120) FadeTo(state.Title);
		}
		
		private void Splash_Draw()
		{
            spriteBatch.Draw(image_mirovia_coin, new Vector2(640, 360), null, Color.White, MathHelper.ToRadians(Coin), new Vector2(image_mirovia_coin.Width / 2, image_mirovia_coin.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(image_mirovia_logo, new Vector2(640, 360), null, Color.White, 0, new Vector2(image_mirovia_logo.Width / 2, image_mirovia_logo.Height / 2), 1, SpriteEffects.None, 0);
		}
		
		#endregion
		
		#region Title Screen
		
		/// <summary>
		/// Runs when a fade lands on Title: switches to the title music, stops any gameplay video
		/// and clears the pause flags, so a game quit while paused does not come back paused.
		/// Storage handles are dropped only when returning to the Start prompt, so coming back from
		/// another screen keeps the loaded device.
		/// </summary>
		private void Init_Title()
		{
            Music.Stop(AudioStopOptions.Immediate);
            Music = MySoundBank.GetCue("title");
            Music.Play();
            player.Stop();
            if (Press_Start == true)
            {
                StorageDeviceSelected = false;
                Storage_Device = null;
                Storage_Container = null;
                Container_Result = null;
            }
			Menu_Selection = 0;
			State = state.Title;
            Pause = false;
            Guide_Paused = false;
		}
		
		/// <summary>
		/// Has two modes. While Press_Start is set it scans all four pads for Start, which picks
		/// Primary_Pad and begins loading, or Back, which exits. Otherwise it drives the menu from
		/// Primary_Pad once storage is loaded and connected and no save is pending; Back there
		/// returns to the Start prompt and drops the storage handles, so the next Start selects a
		/// device again.
		/// </summary>
		private void Title_Nav()
		{
			if (Press_Start == true)
            {
                // Back_Pressed clears only once no pad holds Back, so the Back that left the menu
                // cannot exit the game while it is still held.
                bool Back_Held_GP0 = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
                bool Back_Held_GP1 = GamePad.GetState(PlayerIndex.Two).Buttons.Back == ButtonState.Pressed;
                bool Back_Held_GP2 = GamePad.GetState(PlayerIndex.Three).Buttons.Back == ButtonState.Pressed;
                bool Back_Held_GP3 = GamePad.GetState(PlayerIndex.Four).Buttons.Back == ButtonState.Pressed;
                if (Back_Held_GP0 == false && Back_Held_GP1 == false && Back_Held_GP2 == false && Back_Held_GP3 == false) Back_Pressed = false;
                if (Back_Pressed == false)
                {
                    // The first pad found pressing Start becomes Primary_Pad and the loop stops;
                    // Control keeps the last pad polled.
                    for (int q = 0; q < 4; q++)
                    {
                        Control = GamePad.GetState((PlayerIndex)q);
                        if (Control.Buttons.Start == ButtonState.Pressed)
                        {
                            // Create_Set resets the table to placeholders, and clearing the two
                            // flags makes Check_Profile open the device selector through LoadData
                            // on the following updates.
                            if (Uses_Data)
                            {
                                Create_Set();
                                DataLoaded = false;
                                StorageDeviceSelected = false;
                            }
                            else DataLoaded = true;
                            Menu_Selection = 0;
                            Press_Start = false;
                            Primary_Pad = q;
                            MySoundBank.PlayCue("click");
                            break;
                        }
                        else if (Control.Buttons.Back == ButtonState.Pressed && Back_Pressed == false) Exit();
                    }
                }
            }
            else if (Uses_Data == false || (DataLoaded == true && Storage_Device != null && Storage_Device.IsConnected == true && SaveGameRequested == 0))
			{
                // Menu input needs storage ready, or no data use, and no save in progress, so no
                // selection can start a game before the highscores are loaded.
                Control = GamePad.GetState((PlayerIndex)Primary_Pad);
				// In the short menu each action has its own button, and each fires only on the
				// press edge.
				if (Menu_Short == true)
				{
					if (Control.Buttons.A == ButtonState.Pressed)
					{
                        if (Old_Control.Buttons.A == ButtonState.Released)
						{
							FadeTo(state.Play);
							MySoundBank.PlayCue("click");
						}
					}
					else if (Control.Buttons.B == ButtonState.Pressed)
					{
						if (Old_Control.Buttons.B == ButtonState.Released)
						{
							if (Music_Is_On == true)
							{
                                Music_Is_On = false;
                                Volume.SetVolume(0);
							}
							else
							{
                                Music_Is_On = true;
                                Volume.SetVolume(1);
							}
							MySoundBank.PlayCue("click");
						}
					}
					else if (Control.Buttons.Y == ButtonState.Pressed)
					{
						if (Old_Control.Buttons.Y == ButtonState.Released)
						{
							FadeTo(state.MIROVIA);
							MySoundBank.PlayCue("click");
						}
					}
                    else if (Control.Buttons.X == ButtonState.Pressed)
                    {
                        if (Old_Control.Buttons.X == ButtonState.Released)
                        {
                            // Unlocking needs trial mode and a profile signed in to LIVE that may
                            // purchase content; otherwise a message is shown instead of the
                            // marketplace.
                            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true)
                            {
                                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive == true && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent == true)
                                {
                                    MySoundBank.PlayCue("click");
                                    Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                                }
                                else
                                {
                                    Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1).ToString(), "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert);
                                }
                            }
                        }
                    }
				}
				else
				{
					// The thumbstick moves the selection only if it was centred on the previous
					// update, so holding it moves one step rather than one per update.
					if (Control.DPad.Down == ButtonState.Pressed || Control.ThumbSticks.Left.Y < 0)
					{
                        if (Old_Control.DPad.Down == ButtonState.Released && Old_Control.ThumbSticks.Left.Y == 0)
						{
							Menu_Selection++;
                            // Wraps past the last visible entry: trial mode shows six entries, the
                            // full version five. E.g. in the full version 4 plus down gives 5,
                            // which equals Menu_Items.Length - 1 and wraps to 0.
                            if ((Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true && Menu_Selection == Menu_Items.Length) || (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == false && Menu_Selection == Menu_Items.Length - 1)) Menu_Selection = 0;
                            MySoundBank.PlayCue("nav");
						}
					}
					else if (Control.DPad.Up == ButtonState.Pressed || Control.ThumbSticks.Left.Y > 0)
					{
                        if (Old_Control.DPad.Up == ButtonState.Released && Old_Control.ThumbSticks.Left.Y == 0)
						{
							Menu_Selection--;
                            // Up from the top wraps to the last visible entry, index 5 in trial
                            // mode or 4 otherwise.
                            if (Menu_Selection == -1)
                            {
                                if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true) Menu_Selection = Menu_Items.Length - 1;
                                else Menu_Selection = Menu_Items.Length - 2;
                            }
                            MySoundBank.PlayCue("nav");
						}
					}
					else if (Control.Buttons.A == ButtonState.Pressed)
					{
                        if (Old_Control.Buttons.A == ButtonState.Released)
						{
							// Selections are handled by index in Menu_Items order, and a click cue
							// plays after any of them.
							if (Menu_Selection == 0)
                            {
                                Music.Stop(AudioStopOptions.Immediate);
                                // The upper bound is exclusive, so this picks track0 or track1.
                                Music = MySoundBank.GetCue("track" + MyMath.GetRandomInteger(0, 2));
                                Music.Play();
								FadeTo(state.Play);
                            }
							if (Menu_Selection == 1)
                            {
                                // The title cue is fetched but not played, so the mirror screen
                                // starts without music.
                                Music.Stop(AudioStopOptions.Immediate);
                                Music = MySoundBank.GetCue("title");
								FadeTo(state.Bloody_Mary);
                            }
							if (Menu_Selection == 2)
							{
								FadeTo(state.Highscores);
							}
							else if (Menu_Selection == 3)
							{
								// Muting only changes the Music category volume, so the cue keeps
								// running and is heard again when turned back on.
								if (Music_Is_On == true)
                                {
                                    Music_Is_On = false;
                                    Volume.SetVolume(0);
                                }
								else
                                {
                                    Music_Is_On = true;
                                    Volume.SetVolume(1);
                                }
							}
							else if (Menu_Selection == 4)
							{
								FadeTo(state.MIROVIA);
							}
                            else if (Menu_Selection == 5)
                            {
                                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive == true && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent == true)
                                {
                                    // Selection returns to Play before the marketplace opens;
                                    // Check_Trial_Mode also resets it once the unlock takes effect
                                    // and entry 5 is no longer shown.
                                    Menu_Selection = 0;
                                    MySoundBank.PlayCue("click");
                                    Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                                }
                                else
                                {
                                    Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1).ToString(), "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert);
                                }
                            }
							MySoundBank.PlayCue("click");
						}
					}
				}
                // Back on the menu returns to the Start prompt; Back_Pressed keeps the
                // Start-prompt branch from reading this same press as an exit.
                if (Control.Buttons.Back == ButtonState.Pressed)
                {
                    if (Old_Control.Buttons.Back == ButtonState.Released)
                    {
                        Press_Start = true;
                        StorageDeviceSelected = false;
                        Storage_Device = null;
                        Storage_Container = null;
                        Container_Result = null;
                        MySoundBank.PlayCue("click");
                        Back_Pressed = true;
                    }
                }
			}
			Pulse += 0.1f;
			if (Pulse >= MathHelper.TwoPi) Pulse -= MathHelper.TwoPi;
		}
		
		/// <summary>
		/// The menu is drawn only once data is loaded and no save is pending, matching when
		/// Title_Nav accepts menu input; the Back hint reads EXIT at the Start prompt and NEW
		/// PROFILE in the menu, the two things Back does there.
		/// </summary>
		private void Title_Draw()
		{
			spriteBatch.Draw(image_title, Vector2.Zero, Color.White);
			if (Press_Start == true) spriteBatch.DrawString(Font, "PRESS START", new Vector2(640, 560), Text_Color, 0, new Vector2(Font.MeasureString("PRESS START").X / 2, Font.MeasureString("0").Y / 2), 0.75f + (float)Math.Sin(Pulse) / 20f, SpriteEffects.None, 0);
			else if (DataLoaded == true && SaveGameRequested == 0)
			{
				if (Menu_Short == true) Draw_Main_Menu_Short();
				else Draw_Main_Menu_Long();
			}
            spriteBatch.Draw(image_control_back, new Vector2(128, 648 - image_control_back.Height / 2), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1, SpriteEffects.None, 0);
            if (Press_Start == true) spriteBatch.DrawString(Font, "EXIT", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
            else spriteBatch.DrawString(Font, "NEW PROFILE", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
		}

        /// <summary>
        /// Lays out one icon and label per action at 40-pixel steps down from y 400; the Unlock row
        /// appears only in trial mode, matching Title_Nav's X handling.
        /// </summary>
        private void Draw_Main_Menu_Short()
        {
            int Icon_X = 500;
            int Text_X = Icon_X + 30;
            int Spacing = 40;
            int Top = 400;
            spriteBatch.Draw(image_control_a, new Vector2(Icon_X, Top), null, Color.White, 0, new Vector2(image_control_a.Width / 2, image_control_a.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "Play", new Vector2(Text_X, Top), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(image_control_y, new Vector2(Icon_X, Top + Spacing), null, Color.White, 0, new Vector2(image_control_x.Width / 2, image_control_x.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "AldaTia", new Vector2(Text_X, Top + Spacing), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true)
            {
                spriteBatch.Draw(image_control_b, new Vector2(Icon_X, Top + Spacing * 2), null, Color.White, 0, new Vector2(image_control_b.Width / 2, image_control_b.Height / 2), 1, SpriteEffects.None, 0);
                if (Music_Is_On == true) spriteBatch.DrawString(Font, "Music (on)", new Vector2(Text_X, Top + Spacing * 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                else spriteBatch.DrawString(Font, "Music (off)", new Vector2(Text_X, Top + Spacing * 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                spriteBatch.Draw(image_control_x, new Vector2(Icon_X, Top + Spacing * 3), null, Color.White, 0, new Vector2(image_control_x.Width / 2, image_control_x.Height / 2), 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, "Unlock Full Game", new Vector2(Text_X, Top + Spacing * 3), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(image_control_b, new Vector2(Icon_X, Top + Spacing * 2), null, Color.White, 0, new Vector2(image_control_b.Width / 2, image_control_b.Height / 2), 1, SpriteEffects.None, 0);
                if (Music_Is_On == true) spriteBatch.DrawString(Font, "Music (on)", new Vector2(Text_X, Top + Spacing * 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                else spriteBatch.DrawString(Font, "Music (off)", new Vector2(Text_X, Top + Spacing * 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Draws each visible entry at y = 400 + 40 * index, e.g. Highscores (2) at 480, with the
        /// Music entry showing its state; the pointer sits left of the selected row and sways by up
        /// to a pixel with Pulse.
        /// </summary>
        private void Draw_Main_Menu_Long()
        {
            int Text_X = 265;
            int Spacing = 40;
            int Top = 400;
            int Count;
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true) Count = Menu_Items.Length;
            else Count = Menu_Items.Length - 1;
            for (int m = 0; m < Count; m++)
            {
                if (Menu_Items[m] == "Music")
                {
                    if (Music_Is_On == true) spriteBatch.DrawString(Font, Menu_Items[m] + " (on)", new Vector2(Text_X, m * Spacing + Top), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                    else spriteBatch.DrawString(Font, Menu_Items[m] + " (off)", new Vector2(Text_X, m * Spacing + Top), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                }
                else spriteBatch.DrawString(Font, Menu_Items[m], new Vector2(Text_X, m * Spacing + Top), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                if (m == Menu_Selection) spriteBatch.Draw(image_menu_pointer, new Vector2(Text_X - image_menu_pointer.Width + 5 + (float)Math.Sin(Pulse), m * Spacing + Top - image_menu_pointer.Height / 2), Color.White);
            }
        }
		
		#endregion
		
		#region MIROVIA Screen
		
		/// <summary>
		/// Starts on the middle cover and sizes the thumbnail strip: with 51 covers, Image is 51 /
		/// 2 = 25 and Width is 1152 / 51 = 22 pixels, both by integer division, and Scale is 22 /
		/// 1280, about 0.0172.
		/// </summary>
		private void MIROVIA_Init()
		{
			MIROVIA.Image = image_covers.Length / 2;
			MIROVIA.Width = 1152 / image_covers.Length;
			MIROVIA.Scale = (float)MIROVIA.Width / 1280;
		}
		
		/// <summary>
		/// Advances the cover slide, then reads input. Each update subtracts the speed's size from
		/// Move_Duration and adds the signed speed to Move_Amount; when Move_Duration lands exactly
		/// on 0 the current cover steps with wrap-around, negative speed (Right) to the next and
		/// positive (Left) to the previous. Duration_Max must therefore be a multiple of both
		/// speeds. Holding a direction starts a new slide as soon as the last one ends.
		/// </summary>
		private void MIROVIA_Nav()
		{
			Control = GamePad.GetState((PlayerIndex)Primary_Pad);
			if (MIROVIA.Move_Duration > 0)
			{
				MIROVIA.Move_Duration -= Math.Abs(MIROVIA.Move_Speed);
				MIROVIA.Move_Amount += MIROVIA.Move_Speed;
				if (MIROVIA.Move_Duration == 0)
				{
					if (MIROVIA.Move_Speed < 0)
					{
						MIROVIA.Image++;
						if (MIROVIA.Image > image_covers.Length - 1) MIROVIA.Image = 0;
					}
					else
					{
						MIROVIA.Image--;
						if (MIROVIA.Image < 0) MIROVIA.Image = image_covers.Length - 1;
					}
					MIROVIA.Move_Amount = 0;
				}
			}
			else MIROVIA.Move_Amount = 0;
			
			// Slides start only when no zoom is open or closing and no slide is running.
			if (Control.DPad.Left == ButtonState.Pressed)
			{
				if (MIROVIA.Zoom_Timer == 0 && MIROVIA.Move_Duration == 0)
				{
					MIROVIA.Move_Duration = MIROVIA.Duration_Max;
					MIROVIA.Move_Speed = MIROVIA.Speed_Dpad;
					MIROVIA.Move_Amount = 0;
					MySoundBank.PlayCue("nav");
				}
			}
			else if (Control.DPad.Right == ButtonState.Pressed)
			{
				if (MIROVIA.Zoom_Timer == 0 && MIROVIA.Move_Duration == 0)
				{
					MIROVIA.Move_Duration = MIROVIA.Duration_Max;
					MIROVIA.Move_Speed = -MIROVIA.Speed_Dpad;
					MIROVIA.Move_Amount = 0;
					MySoundBank.PlayCue("nav");
				}
			}
			else if (Control.ThumbSticks.Left.X != 0)
			{
				if (MIROVIA.Zoom_Timer == 0 && MIROVIA.Move_Duration == 0)
				{
					if (Control.ThumbSticks.Left.X < 0)
					{
						MIROVIA.Move_Duration = MIROVIA.Duration_Max;
						MIROVIA.Move_Speed = MIROVIA.Speed_LS;
						MIROVIA.Move_Amount = 0;
						MySoundBank.PlayCue("nav");
					}
					if (Control.ThumbSticks.Left.X > 0)
					{
						MIROVIA.Move_Duration = MIROVIA.Duration_Max;
						MIROVIA.Move_Speed = -MIROVIA.Speed_LS;
						MIROVIA.Move_Amount = 0;
						MySoundBank.PlayCue("nav");
					}
				}
			}
			else if (Control.Buttons.Back == ButtonState.Pressed)
			{
                // Back and B close an open zoom once the slide is idle; otherwise they leave for
                // the title, but only after the zoom has fully shrunk back.
                if (Old_Control.Buttons.Back == ButtonState.Released)
				{
					if (MIROVIA.Move_Duration == 0 && MIROVIA.Is_Zoomed == true) MIROVIA.Is_Zoomed = false;
					else if (MIROVIA.Zoom_Timer == 0) FadeTo(state.Title);
                    MySoundBank.PlayCue("click");
				}
			}
			else if (Control.Buttons.A == ButtonState.Pressed)
			{
				// A toggles the zoom on a press edge, but not during a slide.
				if (MIROVIA.Move_Duration == 0 && Old_Control.Buttons.A == ButtonState.Released)
				{
					if (MIROVIA.Is_Zoomed == false)
					{
						MIROVIA.Is_Zoomed = true;
						MIROVIA.Zoom_Timer = 0;
					}
					else MIROVIA.Is_Zoomed = false;
                    MySoundBank.PlayCue("click");
				}
			}
			else if (Control.Buttons.B == ButtonState.Pressed)
			{
                if (Old_Control.Buttons.B == ButtonState.Released)
				{
					if (MIROVIA.Move_Duration == 0 && MIROVIA.Is_Zoomed == true) MIROVIA.Is_Zoomed = false;
					else if (MIROVIA.Zoom_Timer == 0) FadeTo(state.Title);
					MySoundBank.PlayCue("click");
				}
			}
			// Zoom_Timer ramps by one per update toward Zoom_Timer_Max while zoomed and back to 0
			// otherwise; MIROVIA_Draw interpolates the zoomed cover's position and scale from it.
			if (MIROVIA.Is_Zoomed) 
			{
				if (MIROVIA.Zoom_Timer < MIROVIA.Zoom_Timer_Max) MIROVIA.Zoom_Timer++;
			}
			else if (MIROVIA.Zoom_Timer > 0) MIROVIA.Zoom_Timer--;
		}
		
		/// <summary>
		/// Draws the backdrop, the turning coin and logo, the title bar with the current cover's
		/// caption, the sliding cover row, a thumbnail strip with an arrow under the current cover,
		/// the control hints and, while zooming, the enlarged current cover.
		/// </summary>
		private void MIROVIA_Draw()
		{
			int Bar_X = 640 - image_mirovia_bar.Width / 2;
			int Bar_Y = 72;
			int Y = 300;
			int Pic_Y = 154;
			spriteBatch.Draw(image_mirovia_back, Vector2.Zero, new Color(255, 255, 255, 255));
			spriteBatch.Draw(image_mirovia_coin, new Vector2(640, 360 + 107), null, Color.White, MathHelper.ToRadians(Coin), new Vector2(image_mirovia_coin.Width / 2, image_mirovia_coin.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(image_mirovia_logo, new Vector2(640, 360 + 107), null, Color.White, 0, new Vector2(image_mirovia_logo.Width / 2, image_mirovia_logo.Height / 2), 1, SpriteEffects.None, 0);
			spriteBatch.Draw(image_mirovia_bar, new Vector2(Bar_X, Bar_Y), Color.White);
			spriteBatch.DrawString(Font, Titles[MIROVIA.Image], new Vector2(640, Bar_Y + image_mirovia_bar.Height / 2), Color.White, 0, new Vector2(Font.MeasureString(Titles[MIROVIA.Image]).X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
			int i;
			// Cover i sits at x = 640 + (i - Image) * Duration_Max + Move_Amount, so covers are
			// one slide length apart and a finished slide moves each by exactly one slot. Its
			// scale falls from 0.25 by 0.0001 per pixel from the centre, e.g. 220 pixels out gives
			// 0.228.
			for (i = 0; i < image_covers.Length; i++)
			{
				if (MIROVIA.Move_Duration > 0)
				{
					// During a slide the outgoing cover shrinks from 0.3 to its row scale and the
					// incoming neighbour grows from its row scale to 0.3, as Move_Duration /
					// Duration_Max goes from 1 to 0.
					if (i == MIROVIA.Image) spriteBatch.Draw(image_covers[i], new Vector2(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount, Y), null, Color.White, 0, new Vector2(image_covers[i].Width / 2, image_covers[i].Height / 2), MathHelper.Lerp(0.25f - 0.0001f * (Math.Abs(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount - 640)), 0.3f, MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
					else if (MIROVIA.Move_Amount < 0 && i == MIROVIA.Image + 1) spriteBatch.Draw(image_covers[i], new Vector2(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount, Y), null, Color.White, 0, new Vector2(image_covers[i].Width / 2, image_covers[i].Height / 2), MathHelper.Lerp(0.3f, 0.25f - 0.0001f * (Math.Abs(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount - 640)), MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
					else if (MIROVIA.Move_Amount > 0 && i == MIROVIA.Image - 1) spriteBatch.Draw(image_covers[i], new Vector2(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount, Y), null, Color.White, 0, new Vector2(image_covers[i].Width / 2, image_covers[i].Height / 2), MathHelper.Lerp(0.3f, 0.25f - 0.0001f * (Math.Abs(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount - 640)), MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
					else spriteBatch.Draw(image_covers[i], new Vector2(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount, Y), null, Color.White, 0, new Vector2(image_covers[i].Width / 2, image_covers[i].Height / 2), 0.25f - 0.0001f * (Math.Abs(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount - 640)), SpriteEffects.None, 0);
				}
				else spriteBatch.Draw(image_covers[i], new Vector2(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount, Y), null, Color.White, 0, new Vector2(image_covers[i].Width / 2, image_covers[i].Height / 2), 0.25f - 0.0001f * (Math.Abs(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount - 640)), SpriteEffects.None, 0);
			}
			// The focused cover is drawn again last so it overlaps its neighbours: the current one
			// when idle, or the incoming one during a slide, its index wrapped at both ends.
			if (MIROVIA.Move_Duration == 0) spriteBatch.Draw(image_covers[MIROVIA.Image], new Vector2(640, Y), null, Color.White, 0, new Vector2(image_covers[MIROVIA.Image].Width / 2, image_covers[MIROVIA.Image].Height / 2), 0.3f, SpriteEffects.None, 0);
			else
			{
				if (MIROVIA.Move_Speed < 0) i = MIROVIA.Image + 1;
				else i = MIROVIA.Image - 1;
				if (i < 0) i = image_covers.Length - 1;
				if (i > image_covers.Length - 1) i = 0;
				spriteBatch.Draw(image_covers[i], new Vector2(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount, Y), null, Color.White, 0, new Vector2(image_covers[i].Width / 2, image_covers[i].Height / 2), MathHelper.Lerp(0.3f, 0.25f - 0.0001f * (Math.Abs(640 + i * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount - 640)), MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
			}
			for (i = 0; i < image_covers.Length; i++)
			{
				// Thumbnails start at x 64 and step Width pixels, so 51 covers span 51 * 22 = 1122
				// pixels.
				spriteBatch.Draw(image_covers[i], new Vector2(64 + i * MIROVIA.Width, Pic_Y), null, Color.White, 0, new Vector2(0, image_covers[i].Height / 2), MIROVIA.Scale, SpriteEffects.None, 0);
			}
			// The arrow is centred under the current thumbnail, using cover 0's size for every
			// thumbnail.
			spriteBatch.Draw(image_mirovia_arrow, new Vector2(64 + image_covers[0].Width / 2 * MIROVIA.Scale + MIROVIA.Image * MIROVIA.Width, Pic_Y + image_covers[0].Height / 2 * MIROVIA.Scale), null, Color.LightGreen, 0, new Vector2(image_mirovia_arrow.Width / 2, 0), 1f, SpriteEffects.None, 0);
			spriteBatch.Draw(image_mirovia_controls, new Vector2(640, 648 - image_mirovia_controls.Height), null, Color.White, 0, new Vector2(image_mirovia_controls.Width / 2, 0), 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(image_control_back, new Vector2(128, 648 - image_control_back.Height / 2), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "BACK", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Color.White, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
			// The zoomed cover moves from the row's y of 300 to the screen centre and grows from
			// 0.3 to full size as Zoom_Timer / Zoom_Timer_Max goes from 0 to 1.
			if (MIROVIA.Zoom_Timer > 0) spriteBatch.Draw(image_covers[MIROVIA.Image], Vector2.Lerp(new Vector2(640, Y), new Vector2(640, 360), MIROVIA.Zoom_Timer / MIROVIA.Zoom_Timer_Max), null, Color.White, 0, new Vector2(image_covers[MIROVIA.Image].Width / 2, image_covers[MIROVIA.Image].Height / 2), MathHelper.Lerp(0.3f, 1f, MIROVIA.Zoom_Timer / MIROVIA.Zoom_Timer_Max), SpriteEffects.None, 0);
		}
		#endregion
		
		#region Play Screen
		
		/// <summary>
		/// Runs when a fade lands on Play, for a first game and for each retry: resets score, fear,
		/// round and timer, sets up set 1 (a pool of 5 ghosts, one per round, 1200-update rounds),
		/// places the reticle and starts the first intro video. No ghosts are picked here;
		/// New_Round picks them when the first round begins.
		/// </summary>
		private void Init_Level()
		{
            Ghost_Fade = 0;
            Win_Round = false;
            Win_Game = false;
			Game_Over = false;
            Enter_Highscores = false;
            Game_Over_Timer = 0;
			Warning = 0;
			Set = 1;
			Fear = 0;
			Fear_Target = 0;
			Score = 0;
			Score_Display = "00000";
			Round = 0;
			Game_Begin = false;
            Pause = false;
            Guide_Paused = false;
			Max_Ghosts = 5;
			Ghosts_At_Once = 1;
			Ghost_Fade_Max = Ghost_Fade_Master;
			Get_Ghost_Pool();
			Reticle_Position = new Vector2(803, 360);
			Found = new List<bool>();
            player.Play(video_intro[0]);
		}
		
		/// <summary>
		/// Draws Max_Ghosts distinct indices without replacement from all of image_ghost by
		/// removing each pick from a candidate list, so Max_Ghosts must not exceed its length of
		/// 25.
		/// </summary>
		private void Get_Ghost_Pool()
		{
			List<int> temp = new List<int>();
            int t;
            for (t = 0; t < image_ghost.Length; t++) temp.Add(t);
            Ghost_Pool = new List<int>();
            for (t = 0; t < Max_Ghosts; t++)
            {
            	int select = MyMath.GetRandomInteger(0, temp.Count);
            	Ghost_Pool.Add(temp[select]);
            	temp.RemoveAt(select);
            }			
		}
		
		/// <summary>
		/// Moves Ghosts_At_Once random indices from the pool into this round's list, adding an
		/// unfound flag for each; the pool always has enough because each set's pool size is a
		/// multiple of its per-round count.
		/// </summary>
		private void Get_Ghosts()
		{
			Ghosts = new List<int>();
			Found = new List<bool>();
			for (int b = 0; b < Ghosts_At_Once; b++)
			{
				int Select = MyMath.GetRandomInteger(0, Ghost_Pool.Count);
				Ghosts.Add(Ghost_Pool[Select]);
				Ghost_Pool.RemoveAt(Select);
				Found.Add(false);
			}			
		}
		
		/// <summary>
		/// Resets the mirror screen: the prompt fades over 300 updates and the scare waits for the
		/// stage-0 count.
		/// </summary>
		private void Bloody_Mary_Init()
		{
			Mary_Timer = 0;
			Mary_Stage = 0;
			Mary_Fade = 300;
		}
		
		/// <summary>
		/// In stage 0 counts to 3600 updates (60 * 60, a minute at 60 updates per second), then
		/// plays the scream and switches to stage 1, where the timer counts to 30 so the scare
		/// image shows for 30 updates. Back or B leaves for the title at any stage.
		/// </summary>
		private void Bloody_Mary_Nav()
		{
			Control = GamePad.GetState((PlayerIndex)Primary_Pad);
			if (Mary_Fade > 0) Mary_Fade--;
			if (Mary_Stage == 0)
			{
				if (Mary_Timer < 60 * 60) 
				{
					Mary_Timer++;
					if (Mary_Timer == 60 * 60)
					{
                        MySoundBank.PlayCue("scream");
						Mary_Stage = 1;
						Mary_Timer = 0;
					}
				}
			}
			else if (Mary_Timer < 30) Mary_Timer++;
			if (Control.Buttons.Back == ButtonState.Pressed && Old_Control.Buttons.Back == ButtonState.Released || Control.Buttons.B == ButtonState.Pressed && Old_Control.Buttons.B == ButtonState.Released)
			{
				FadeTo(state.Title);
				MySoundBank.PlayCue("click");
			}
		}
		
		/// <summary>
		/// The prompt's opacity is Mary_Fade / 300, e.g. 150 left gives half; the mirror is drawn
		/// over the scare image.
		/// </summary>
		private void Bloody_Mary_Draw()
		{
			spriteBatch.DrawString(Font, "Now you try saying Bloody Mary 3 times", new Vector2(640, 360), Color.White * MathHelper.Lerp(0, 1, Mary_Fade / 300), 0, new Vector2(Font.MeasureString("Now you try saying Bloody Mary 3 times").X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
			if (Mary_Stage == 1 && Mary_Timer < 30) spriteBatch.Draw(image_mary, Vector2.Zero, Color.White);
			spriteBatch.Draw(image_mirror, Vector2.Zero, Color.White);
		}
		
		/// <summary>
		/// Runs one gameplay update for Primary_Pad. Unpaused, it has two phases: before Game_Begin
		/// (intro videos, or game over and highscore entry), and after it, where X starts each
		/// round, A shoots at the round's ghosts, and the round timer, score payout, fear, flash
		/// and feedback counters advance. Pausing freezes all of that; Back asks to quit at any
		/// time.
		/// </summary>
		private void Play_Nav()
		{
			Control = GamePad.GetState((PlayerIndex)Primary_Pad);
            // A disconnected pad raises a message; navigation stays off while it shows, and it is
            // raised again on each update until the pad reconnects.
            if (Control.IsConnected == false) Error_Call((PlayerIndex)Primary_Pad, "GAMEPAD " + (Primary_Pad + 1).ToString() + " DISCONNECTED", "Your Xbox 360 Gamepad has become disconnected!", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert);
			if (Pause == false)
			{
				if (Control.Buttons.Start == ButtonState.Pressed && Old_Control.Buttons.Start == ButtonState.Released)
				{
					Pause_Game();
					MySoundBank.PlayCue("click");
				}
			}
			else
			{
				// Old_Control is synced before resuming because the unpaused branch below runs in
				// this same update, so no button edge from this update is acted on again there.
				if (Control.Buttons.Start == ButtonState.Pressed && Old_Control.Buttons.Start == ButtonState.Released || Control.Buttons.B == ButtonState.Pressed && Old_Control.Buttons.B == ButtonState.Released)
				{
					Old_Control = Control;
					UnPause_Game();
					MySoundBank.PlayCue("click");
				}
                Pause_Counter++;
                if (Pause_Counter > 30) Pause_Counter = 0;
			}
			if (Pause == false)
			{
                if (Game_Begin == false)
                {
                    // X before the game starts skips the intro to its last video and begins; after
                    // game over the first X opens highscore entry, and a second X fades to Play,
                    // which restarts through Init_Level.
                    if (Control.Buttons.X == ButtonState.Pressed && Old_Control.Buttons.X == ButtonState.Released)
                    {
                        if (Game_Over == false)
                        {
                            player.Play(video_intro[3]);
                            Game_Begin = true;
                            Round_Begin = false;
                            MySoundBank.PlayCue("click");
                            Music.Stop(AudioStopOptions.Immediate);
                            Music = MySoundBank.GetCue("track" + MyMath.GetRandomInteger(0, 2));
                            Music.Play();
                        }
                        else
                        {
                            if (Enter_Highscores == false) Enter_Highscores = true;
                            else FadeTo(state.Play);
                            MySoundBank.PlayCue("click");
                        }
                    }
                    if (Enter_Highscores == true)
                    {
                        // Trial mode records no highscores and returns to the title instead.
                        if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == false) Highscores_Name_Entry();
                        else FadeTo(state.Title);
                    }
                    // The intro videos chain: each one stopping starts the next, and the fourth
                    // stopping begins the game.
                    if (Game_Over == false)
                    {
                        if (player.State == MediaState.Stopped && player.Video == video_intro[0]) player.Play(video_intro[1]);
                        if (player.State == MediaState.Stopped && player.Video == video_intro[1]) player.Play(video_intro[2]);
                        if (player.State == MediaState.Stopped && player.Video == video_intro[2]) player.Play(video_intro[3]);
                        if (player.State == MediaState.Stopped && player.Video == video_intro[3]) {Game_Begin = true; Round_Begin = false; }
                    }
                    else if (Game_Over_Timer < Game_Over_Timer_Max) Game_Over_Timer++;
                }
				else
				{
                    // The left stick moves the reticle up to 15 pixels per update, with Y negated
                    // because screen Y grows downward; it is then clamped to x 454 to 1152 and y
                    // 72 to 648.
                    Reticle_Position += new Vector2(Control.ThumbSticks.Left.X, -Control.ThumbSticks.Left.Y) * 15;
					Reticle_Position = new Vector2(MathHelper.Clamp(Reticle_Position.X, 648 - 194, 648 + 504), MathHelper.Clamp(Reticle_Position.Y, 648 - 576, 648));
                    if (Round_Begin == false)
                    {
                        if (Control.Buttons.X == ButtonState.Pressed && Old_Control.Buttons.X == ButtonState.Released)
                        {
                            // In trial mode the break after round 5, the end of set 1, offers the
                            // purchase instead of a sixth round, on every X press until the game
                            // is unlocked.
                            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true && Round == 5)
                            {
                                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive == true && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent == true)
                                {
                                    Menu_Selection = 0;
                                    MySoundBank.PlayCue("click");
                                    Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                                }
                                else
                                {
                                    Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1).ToString(), "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert);
                                }
                            }
                            else
                            {
                                Round_Begin = true;
                                // If the intro is still playing when the first round starts, a
                                // random between-rounds video replaces it.
                                if (player.State == MediaState.Playing && player.Video == video_intro[3]) player.Play(video_between[MyMath.GetRandomInteger(0, video_between.Length)]);
                                //The Score is only incremented after a round - if you fail to make time, then you don't gain any points.
                                if (Round > 0) Score += ((int)(Ghost_Fade_Max - Ghost_Fade) / 5) * 25;
                                Update_Score_Display();
                                // New_Round increments Round and picks the ghosts, moving to a new
                                // set or ending the game when the pool is empty.
                                New_Round();
                            }
                            MySoundBank.PlayCue("click");
                        }
                    }
                    else
                    {
                        if (Control.Buttons.A == ButtonState.Pressed && Old_Control.Buttons.A == ButtonState.Released)
                        {
                            // Every unfound ghost within reach is marked found, so one shot can
                            // catch several overlapping ghosts; a shot catching none is a miss.
                            bool Is_Miss = true;
                            for (int c = 0; c < Ghosts.Count; c++)
                            {
                                // Reach is half the reticle width plus the ghost's Ghost_Stats Z.
                                if (Found[c] == false && Vector2.Distance(Reticle_Position, new Vector2(Ghost_Stats[Ghosts[c]].X, Ghost_Stats[Ghosts[c]].Y)) < image_reticle.Width / 2 + Ghost_Stats[Ghosts[c]].Z)
                                {
                                    Is_Miss = false;
                                    Found[c] = true;
                                    Warning_Init(image_got_it, Reticle_Position);
                                    MySoundBank.PlayCue("hit");
                                }
                            }
							if (Is_Miss)
							{
                                // A losing video starts only if the current video is not already
                                // one, so repeated misses do not restart it.
                                if (player.Video != video_losing[0] && player.Video != video_losing[1] && player.Video != video_losing[2] && player.Video != video_losing[3] && player.Video != video_losing[4] && player.Video != video_losing[5] && player.Video != video_losing[6]) player.Play(video_losing[MyMath.GetRandomInteger(0, video_losing.Length)]);
	                            // Each miss adds 0.1 to the fear target.
	                            Add_Fear(0.1f);
								Warning_Init(image_miss, Reticle_Position);
                                MySoundBank.PlayCue("hit");
							}
							else if (Found.Contains(false) == false)
							{
                                // GetRandomInteger(1, 3) returns 1 or 2, so a reaction video plays
                                // after about half of the won rounds.
                                if (MyMath.GetRandomInteger(1, 3) == 1) player.Play(video_game[MyMath.GetRandomInteger(0, video_game.Length)]);
								Round_Begin = false;
								Win_Round = true;
							}
                        }
                    }
                    if (Round_Begin == true)
                    {
                        // The timer runs one step per update. Running out marks every ghost found
                        // so Play_Draw flashes them all, adds 0.2 fear and shows the time-up image
                        // at the reticle's starting point.
                        if (Ghost_Fade < Ghost_Fade_Max)
                        {
                            // Keeps a between-rounds video playing whenever the last one has
                            // stopped.
                            if (player.State == MediaState.Stopped) player.Play(video_between[MyMath.GetRandomInteger(0, video_between.Length)]);
                            Ghost_Fade++;
                            if (Ghost_Fade >= Ghost_Fade_Max)
                            {
                                if (Found.Contains(false) == true)
                                {
                                    if (player.Video != video_losing[0] && player.Video != video_losing[1] && player.Video != video_losing[2] && player.Video != video_losing[3] && player.Video != video_losing[4] && player.Video != video_losing[5] && player.Video != video_losing[6]) player.Play(video_losing[MyMath.GetRandomInteger(0, video_losing.Length)]);
                                }
                                for (int f = 0; f < Found.Count; f++) Found[f] = true;
                                Add_Fear(0.2f);
                                Round_Begin = false;
                                Warning_Init(image_time_up, new Vector2(803, 360));
                                MySoundBank.PlayCue("hit");
                            }
                        }
                    }
                    else
                    {
                        if (player.State == MediaState.Stopped) player.Play(video_between[MyMath.GetRandomInteger(0, video_between.Length)]);
                        // After a won round the remaining time is paid out at 5 timer steps and 25
                        // points per update until the timer is full; a partial last step pays
                        // nothing. Scores stay multiples of 25 and alternate odd and even, and
                        // Score / 2.0 == Score / 2 holds only for even ones, so the score cue
                        // plays every other step.
                        if (Win_Round == true && Ghost_Fade < Ghost_Fade_Max)
                        {
                            Ghost_Fade += 5;
                            if (Ghost_Fade > Ghost_Fade_Max) Ghost_Fade = Ghost_Fade_Max;
                            else
                            {
                                Score += 25;
                                Update_Score_Display();
                                if (Score / 2.0 == Score / 2) MySoundBank.PlayCue("score");
                            }
                        }
                    }
				}
				// Fear rises toward its target by 0.01 per update, so a 0.1 miss fills in over 10
				// updates.
				if (Fear < Fear_Target) 
				{
					Fear += 0.01f;
					if (Fear > Fear_Target) Fear = Fear_Target;
				}
                Flash++;
                if (Flash > 11) Flash = 0;
                if (Warning > 0) Warning--;
                // During play and after game over, a finished music cue is replaced by a random
                // track.
                if ((Game_Begin == true || Game_Over == true) && Music.IsPlaying == false)
                {
                    Music = MySoundBank.GetCue("track" + MyMath.GetRandomInteger(0, 2));
                    Music.Play();
                }
			}
			// Back raises the quit confirmation; Error_Show recognises it by the title WARNING and
			// returns to the title on the second button.
			if (Control.Buttons.Back == ButtonState.Pressed && Old_Control.Buttons.Back == ButtonState.Released)
            {
                Error_Call((PlayerIndex)Primary_Pad, "WARNING", "QUIT GAME?", new List<string>() { "Keep Playing", "Return To Title Screen" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Warning);
                MySoundBank.PlayCue("click");
            }
		}
        #region Play Screen Functions
        /// <summary>
        /// Unpaused, draws in layers: background, the current video frame, the bathroom and left
        /// panel, then phase-dependent text and ghosts, the timer, score and fear bars, the
        /// feedback image and the game-over image. Paused by Start it draws only the pause panel,
        /// and paused by the Guide nothing of its own.
        /// </summary>
        private void Play_Draw()
        {
            if (Pause == false)
            {
                //draw background
                spriteBatch.Draw(image_background, Vector2.Zero, Color.White);
                // The texture is fetched only while the player is not stopped, so the last frame
                // stays on screen between videos.
                if (player.State != MediaState.Stopped) videoTexture = player.GetTexture();
                if (videoTexture != null) spriteBatch.Draw(videoTexture, new Vector2(675, 250), null, Color.White, 0, new Vector2(videoTexture.Width / 2, 0), 1f, SpriteEffects.None, 0);

                //draw bathroom
                spriteBatch.Draw(image_bathroom, Vector2.Zero, Color.White);
                //draw left hand side
                spriteBatch.Draw(image_left, Vector2.Zero, Color.White);
                if (Game_Begin == false)
                {
                    spriteBatch.Draw(image_control_x, new Vector2(291 - image_time_bottom.Width / 2 + 4 + image_control_x.Width / 2, 415), null, Color.White, 0, new Vector2(image_control_x.Width / 2, image_control_x.Height / 2), 1, SpriteEffects.None, 0);
                    if (Game_Over == false) spriteBatch.DrawString(Font, "SKIP INTRO", new Vector2(291, 415), Color.Black, 0, new Vector2(Font.MeasureString("SKIP INTRO").X / 2, Font.MeasureString("0").Y / 2), 0.8f, SpriteEffects.None, 0);
                    else
                    {
                        if (Win_Game == false) spriteBatch.DrawString(Font, "TRY AGAIN", new Vector2(291, 415), Color.Black, 0, new Vector2(Font.MeasureString("TRY AGAIN").X / 2, Font.MeasureString("0").Y / 2), 0.8f, SpriteEffects.None, 0);
                        else spriteBatch.DrawString(Font, "YOU WIN", new Vector2(291, 415), Color.Black, 0, new Vector2(Font.MeasureString("YOU WIN").X / 2, Font.MeasureString("0").Y / 2), 0.8f, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    if (Round == 0)  spriteBatch.DrawString(Font, "ROUND 1", new Vector2(291, 309), Color.Black, 0, new Vector2(Font.MeasureString("ROUND 1").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                    else spriteBatch.DrawString(Font, "ROUND " + Round, new Vector2(291, 309), Color.Black, 0, new Vector2(Font.MeasureString("ROUND " + Round).X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                    // Ghosts are drawn during a round, once its timer has run out and after it is
                    // won.
                    if (Round_Begin == true || Ghost_Fade == Ghost_Fade_Max || Win_Round == true)
                    {
                        for (int b = 0; b < Ghosts.Count; b++)
                        {
                            // Found ghosts, and every ghost in the last 60 updates of the timer,
                            // blink at full opacity; the rest fade in to their Sign_Fade peak over
                            // the first half of the round, e.g. in a 1200-update round a ghost is
                            // at half its peak at update 300.
                            if (Found[b] == true || Ghost_Fade > Ghost_Fade_Max - 60)
                            {
                                if (Flash < 6) spriteBatch.Draw(image_ghost[Ghosts[b]], Vector2.Zero, Color.White);
                            }
                            else spriteBatch.Draw(image_ghost[Ghosts[b]], Vector2.Zero, Color.White * MathHelper.Lerp(0, Sign_Fade[Ghosts[b]], MathHelper.Clamp(Ghost_Fade, 0, Ghost_Fade_Max / 2) / (Ghost_Fade_Max / 2)));
                        }
                    }
                    if (Round_Begin == false)
                    {
                        spriteBatch.Draw(image_control_x, new Vector2(291 - image_time_bottom.Width / 2 + 4 + image_control_x.Width / 2, 415), null, Color.White, 0, new Vector2(image_control_x.Width / 2, image_control_x.Height / 2), 1, SpriteEffects.None, 0);
                        if (Round == 0) spriteBatch.DrawString(Font, "BEGIN ROUND", new Vector2(291, 415), Color.Black, 0, new Vector2(Font.MeasureString("BEGIN ROUND").X / 2, Font.MeasureString("0").Y / 2), 0.8f, SpriteEffects.None, 0);
                        else
                        {
                            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == true && Round == 5) spriteBatch.DrawString(Font, "BUY GAME", new Vector2(291, 415), Color.Black, 0, new Vector2(Font.MeasureString("BUY GAME").X / 2, Font.MeasureString("0").Y / 2), 0.8f, SpriteEffects.None, 0);
                            else spriteBatch.DrawString(Font, "NEXT ROUND", new Vector2(291, 415), Color.Black, 0, new Vector2(Font.MeasureString("NEXT ROUND").X / 2, Font.MeasureString("0").Y / 2), 0.8f, SpriteEffects.None, 0);
                        }
                        // Each hint is drawn in black one pixel down and right, then in yellow,
                        // giving a drop shadow.
                        spriteBatch.DrawString(Font, "Signs will slowly", new Vector2(292, 461), Color.Black, 0, new Vector2(Font.MeasureString("Signs will slowly").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                        spriteBatch.DrawString(Font, "fade into view", new Vector2(292, 501), Color.Black, 0, new Vector2(Font.MeasureString("fade into view").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                        spriteBatch.DrawString(Font, "Signs will slowly", new Vector2(291, 460), Color.Yellow, 0, new Vector2(Font.MeasureString("Signs will slowly").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                        spriteBatch.DrawString(Font, "fade into view", new Vector2(291, 500), Color.Yellow, 0, new Vector2(Font.MeasureString("fade into view").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(image_reticle, Reticle_Position, null, Color.White, 0, new Vector2(image_reticle.Width / 2, image_reticle.Height / 2), 1f, SpriteEffects.None, 0);
                        if (Ghost_Fade < Ghost_Fade_Max)
                        {
                            spriteBatch.DrawString(Font, "TIME LIMIT", new Vector2(291, 415), Color.Black, 0, new Vector2(Font.MeasureString("TIME LIMIT").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                            if (Ghosts.Count == 1) spriteBatch.DrawString(Font, "There is 1 sign", new Vector2(292, 476), Color.Black, 0, new Vector2(Font.MeasureString("There is 1 sign").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                            else spriteBatch.DrawString(Font, "There are " + Ghosts.Count + " signs", new Vector2(292, 476), Color.Black, 0, new Vector2(Font.MeasureString("There are " + Ghosts.Count + " signs").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                            if (Ghosts.Count == 1) spriteBatch.DrawString(Font, "There is 1 sign", new Vector2(291, 475), Color.Yellow, 0, new Vector2(Font.MeasureString("There is 1 sign").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                            else spriteBatch.DrawString(Font, "There are " + Ghosts.Count + " signs", new Vector2(291, 475), Color.Yellow, 0, new Vector2(Font.MeasureString("There are " + Ghosts.Count + " signs").X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                        }
                    }

                }
                spriteBatch.Draw(image_time_bottom, new Vector2(295, 364), null, Color.White, 0, new Vector2(image_time_bottom.Width / 2, image_time_bottom.Height / 2), 1f, SpriteEffects.None, 0);
                // The timer fill is the frame's inner area, shrinking linearly from full width to
                // 0 as Ghost_Fade reaches Ghost_Fade_Max.
                spriteBatch.Draw(image_box, new Rectangle(291 - image_time_bottom.Width / 2 + 4, 360 - image_time_bottom.Height / 2 + 4, (int)MathHelper.Lerp(image_time_bottom.Width - 8, 0, Ghost_Fade / Ghost_Fade_Max), image_time_bottom.Height - 8), new Color(74, 84, 128));
                spriteBatch.Draw(image_time_top, new Vector2(295, 364), null, Color.White, 0, new Vector2(image_time_top.Width / 2, image_time_top.Height / 2), 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(image_score_back, new Vector2(291, 648 - image_score_back.Height / 2 - 20), null, Color.White, 0, new Vector2(image_score_back.Width / 2, image_score_back.Height / 2), 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, Score_Display, new Vector2(291, 648 - image_score_back.Height / 2 - 20 + 2), Color.White, 0, new Vector2(Font.MeasureString(Score_Display).X / 2, Font.MeasureString("0").Y / 2), 1f, SpriteEffects.None, 0);
                // Fear bar: a white then black frame, then red filling up to 226 pixels as Fear
                // goes from 0 to 1, e.g. 0.5 gives 113.
                spriteBatch.Draw(image_box, new Rectangle(175, 555, 232, 22), Color.White);
                spriteBatch.Draw(image_box, new Rectangle(176, 556, 230, 20), Color.Black);
                spriteBatch.Draw(image_box, new Rectangle(178, 558, (int)MathHelper.Lerp(0, 226, Fear), 16), Color.Red);
                spriteBatch.Draw(image_fear, new Vector2(295, 528), null, Color.White, 0, new Vector2(image_fear.Width / 2, 0), 1f, SpriteEffects.None, 0);
                // The feedback image starts at its position fully opaque and sinks 50 pixels while
                // fading out as Warning counts from 60 to 0.
                if (Warning > 0) spriteBatch.Draw(image_warning, new Vector2(Warning_Position.X, MathHelper.Lerp(Warning_Position.Y + 50, Warning_Position.Y, Warning / Warning_Max)), null, Color.White * MathHelper.Lerp(0, 1, Warning / Warning_Max), 0, new Vector2(image_warning.Width / 2, image_warning.Height / 2), 1f, SpriteEffects.None, 0);
                // The game-over image fades in over Game_Over_Timer's 600 updates, and only for a
                // loss.
                if (Game_Over == true && Win_Game == false) spriteBatch.Draw(image_game_over, new Vector2(648 + 155, 744 - 544), null, Color.White * MathHelper.Lerp(0, 1, Game_Over_Timer / Game_Over_Timer_Max), 0, new Vector2(image_game_over.Width / 2, image_game_over.Height / 2), 1f, SpriteEffects.None, 0);
            }
            //this is the pause menu
            else if (Guide_Paused == false)
            {
                spriteBatch.Draw(image_mirovia_bar, new Vector2(640, 360), null, Color.White, 0, new Vector2(image_mirovia_bar.Width / 2, image_mirovia_bar.Height / 2), 1, SpriteEffects.None, 0);
                // PAUSE blinks, drawn for 15 of Pause_Counter's 31 values.
                if (Pause_Counter < 15) spriteBatch.DrawString(Font, "PAUSE", new Vector2(640 - Font.MeasureString("PAUSE").X / 2, 360 - Font.MeasureString("0").Y / 2 + 2), Color.Yellow, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.Draw(image_control_b, new Vector2(1280 - image_control_b.Width - 128, 360 - image_control_b.Height / 2), Color.White);
                spriteBatch.DrawString(Font, "RETURN TO GAME", new Vector2(1280 - image_control_b.Width - 128 - 5 - Font.MeasureString("RETURN TO GAME").X, 360 - Font.MeasureString("0").Y / 2 + 2), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.Draw(image_control_back, new Vector2(128, 360 - image_control_back.Height / 2), Color.White);
                spriteBatch.DrawString(Font, "QUIT GAME", new Vector2(128 + image_control_back.Width + 5, 360 - Font.MeasureString("0").Y / 2 + 2), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Starts the next round. When the pool is empty it moves to the next set, each with 5 more
        /// ghosts, one more per round and a timer of Ghost_Fade_Master * Set * 0.75, i.e. 1800,
        /// 2700 and 3600 updates for sets 2 to 4. Past set 4 the game is won: Round steps back so
        /// ROUND 20 stays displayed, and no ghosts are picked. Otherwise the timer restarts and new
        /// ghosts are drawn.
        /// </summary>
        private void New_Round()
        {
            Win_Round = false;
            Round++;
            if (Ghost_Pool.Count == 0)
            {
                Set++;
                if (Set == 2)
                {
                    Max_Ghosts = 10;
                    Ghosts_At_Once = 2;
                    Get_Ghost_Pool();
                    Ghost_Fade_Max = Ghost_Fade_Master * 2 * 0.75f;
                }
                else if (Set == 3)
                {
                    Max_Ghosts = 15;
                    Ghosts_At_Once = 3;
                    Get_Ghost_Pool();
                    Ghost_Fade_Max = Ghost_Fade_Master * 3 * 0.75f;
                }
                else if (Set == 4)
                {
                    Max_Ghosts = 20;
                    Ghosts_At_Once = 4;
                    Get_Ghost_Pool();
                    Ghost_Fade_Max = Ghost_Fade_Master * 4 * 0.75f;
                }
                else
                {
                    Win_Game = true;
                    Game_Over = true;
                    Game_Begin = false;
                    Round--;
                    player.Play(video_won[MyMath.GetRandomInteger(0, video_won.Length)]);
                }
            }
            if (Win_Game == false)
            {
                Ghost_Fade = 0;
                Get_Ghosts();
            }
        }

        /// <summary>
        /// Raises the fear target and, when it reaches 1, clamps it there and ends the game with a
        /// random lost video; e.g. a target of 0.9 plus a 0.2 timeout becomes 1 and ends the game.
        /// </summary>
        private void Add_Fear(float fear)
        {
            Fear_Target += fear;
            if (Fear_Target >= 1f)
            {
                Fear_Target = 1f;
                Game_Over = true;
                Game_Begin = false;
                player.Play(video_lost[MyMath.GetRandomInteger(0, video_lost.Length)]);
            }
        }

        /// <summary>
        /// Shows a feedback image at a position for Warning_Max updates, replacing any image still
        /// showing.
        /// </summary>
        private void Warning_Init(Texture2D image, Vector2 position)
        {
            image_warning = image;
            Warning_Position = position;
            Warning = Warning_Max;
        }

        /// <summary>
        /// This left-pads the score to five digits. For a score of 250, the last three zeros of
        /// "00000" are removed and "250" is appended, giving "00250". A longer score is shown whole.
        /// </summary>
        private void Update_Score_Display()
        {
            string Value = Score.ToString();
            int Length = Value.Length;
            Score_Display = "00000";
            Score_Display = Score_Display.Remove(Math.Max(Score_Display.Length - Length, 0));
            Score_Display += Value;
        }

        #endregion

        #endregion
		
		#region Highscores Screen
		
		/// <summary>
		/// This fills the per-row values that Highscores_Draw reads: the score in five digits, as the
		/// in-game counter shows it, and the name's text scale.
		/// </summary>
		private void Highscores_Init()
		{
			// Scale is recreated on each call and Display rewritten from the current scores, so
			// this must run after any table change before the table is drawn; Load_Set and the
			// fade into Highscores both call it.
			Highscore.Scale = new float[Highscore.Score.Length];
			for (int q = 0; q < Highscore.Score.Length; q++)
			{
				Highscore.Display[q] = Highscore.Score[q].Score.ToString("00000");
				Highscore.Scale[q] = 0.75f;
			}
		}
		
		/// <summary>
		/// Back or B returns to the title, but not while a save is pending.
		/// </summary>
		private void Highscores_Nav()
		{
			Control = GamePad.GetState((PlayerIndex)Primary_Pad);
			if (((Control.Buttons.Back == ButtonState.Pressed && Old_Control.Buttons.Back == ButtonState.Released) || 
			     (Control.Buttons.B == ButtonState.Pressed && Old_Control.Buttons.B == ButtonState.Released)) && 
			     SaveGameRequested == 0)
			{
				FadeTo(state.Title);
				MySoundBank.PlayCue("click");
			}
		}
		
		/// <summary>
		/// Names are right-aligned to x 540, scores centred on 640 and rounds left-aligned from
		/// 740, with rows 42 pixels apart starting at y 255.
		/// </summary>
		private void Highscores_Draw()
		{
			spriteBatch.Draw(image_highscores, Vector2.Zero, Color.White);
			spriteBatch.DrawString(Font, "NAME", new Vector2(540, 213), new Color(200, 0, 0), 0, new Vector2(Font.MeasureString("NAME").X, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
			spriteBatch.DrawString(Font, "SCORE", new Vector2(640, 213), new Color(200, 0, 0), 0, new Vector2(Font.MeasureString("SCORE").X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
			spriteBatch.DrawString(Font, "ROUND", new Vector2(740, 213), new Color(200, 0, 0), 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
			for (int q = 0; q < Highscore.Score.Length; q += 1)
			{
				spriteBatch.DrawString(Font, Highscore.Score[q].Name, new Vector2(540, q * 42 + 213 + 42), Color.White, 0, new Vector2(Font.MeasureString(Highscore.Score[q].Name).X, Font.MeasureString("0").Y / 2), Highscore.Scale[q], SpriteEffects.None, 0);
				spriteBatch.DrawString(Font, Highscore.Display[q], new Vector2(640, q * 42 + 213 + 42), Color.White, 0, new Vector2(Font.MeasureString(Highscore.Display[q]).X / 2, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
				spriteBatch.DrawString(Font, Highscore.Score[q].Round.ToString(), new Vector2(740, q * 42 + 213 + 42), Color.White, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
			}
            // The Back hint is hidden while a save is pending, when Highscores_Nav ignores Back.
            if (SaveGameRequested == 0)
            {
                spriteBatch.Draw(image_control_back, new Vector2(1152 - image_control_back.Width, 648 - image_control_back.Height / 2), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, "BACK", new Vector2(1152 - image_control_back.Width - 5 - Font.MeasureString("BACK").X * 0.75f, 648 - image_control_back.Height / 2 + 2), Color.White, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
            }
		}

        /// <summary>
        /// Runs on each update while Enter_Highscores is set and works over several updates. With
        /// no keyboard pending it checks whether the score beats the lowest entry and, if so, opens
        /// the keyboard with the profile name as default. When the keyboard completes, the name
        /// replaces the lowest entry and the table is re-sorted; the next update requests a save
        /// and fades to Highscores. A score that does not qualify fades straight back to Play for a
        /// new game.
        /// </summary>
        private void Highscores_Name_Entry()
        {
            if (Highscore.Keyboard_Result == null)
            {
                Highscore.New = false;
                // Entered stays set from the keyboard opening until the save request, so a
                // qualifying score is offered the keyboard once.
                if (Highscore.Entered == false && Score > Highscore.Score[Highscore.Score.Length - 1].Score)
                {
                    Highscore.Entered = true;
                    Highscore.New = true;
                }
            }
            // Reached on the update after the keyboard result was handled: the save is requested
            // once and Entered cleared.
            if (Highscore.New == false && Highscore.Entered == true)
            {
                Highscore.Entered = false;
                SaveGameRequested = 30;
            }
            if (Highscore.New == true)
            {
                if (Highscore.Keyboard_Result == null)
                {
                    try
                    {
                        // Without a signed-in profile the default name is Player followed by the
                        // zero-based pad index.
                        if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] == null) Highscore.Keyboard_Result = Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput((PlayerIndex)Primary_Pad, "NEW HIGHSCORE!", "Enter Name", "Player " + Primary_Pad.ToString(), null, null);
                        else Highscore.Keyboard_Result = Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput((PlayerIndex)Primary_Pad, "NEW HIGHSCORE!", "Enter Name", Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Gamertag, null, null);
                    }
                    catch
                    {
                        // If the keyboard cannot be opened, clearing Entered lets the next update
                        // offer it again.
                        Highscore.Entered = false;
                    }
                }
                else if (Highscore.Keyboard_Result.IsCompleted == true)
                {
                    string Name = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(Highscore.Keyboard_Result);
                    // A null result is given the same default name the keyboard offered.
                    if (Name == null)
                    {
                        if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] == null) Name = "Player " + Primary_Pad.ToString();
                        else Name = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Gamertag;
                    }
                    // Names are cut to 15 characters.
                    if (Name.Length > 15) Name = Name.Remove(15, Name.Length - 15);
                    // The new entry overwrites the last row, the lowest since the table is sorted
                    // by descending score, and the sort moves it to its rank.
                    if (Score > Highscore.Score[Highscore.Score.Length - 1].Score)
                    {
                        Highscore.Score[Highscore.Score.Length - 1].Name = Name;
                        Highscore.Score[Highscore.Score.Length - 1].Score = Score;
                        Highscore.Score[Highscore.Score.Length - 1].Round = Round;
                        List<score> Sorted = new List<score>();
                        int s;
                        for (s = 0; s < Highscore.Score.Length; s++) Sorted.Add(Highscore.Score[s]);
                        Sorted.Sort((s1, s2) => s2.Score.CompareTo(s1.Score));
                        for (s = 0; s < Highscore.Score.Length; s++) Highscore.Score[s] = Sorted[s];
                    }
                    Highscore.Keyboard_Result = null;
                }
            }
            // A non-qualifying score goes back to Play, or the update that requested the save
            // fades to Highscores; that fade waits until the save countdown ends, since FadeScreen
            // holds while SaveGameRequested is above 0.
            if (Highscore.New == false || SaveGameRequested == 30)
            {
                if (SaveGameRequested == 30) FadeTo(state.Highscores);
                else FadeTo(state.Play);
            }
        }
		
		#endregion
		
		#region Functions
		
		/// <summary>
		/// Starts a transition: FadeScreen raises Fade to Fade_Speed and switches the state at full
		/// black.
		/// </summary>
		private void FadeTo(state next_state)
		{
			TargetState = next_state;
			Fade_Target = Fade_Speed;
		}

		/// <summary>
		/// Called from Draw and held while a save is pending. On reaching full black it switches
		/// State, runs the new screen's init and sets the target to 0, so later calls fade back in;
		/// with Fade_Speed 15 a transition takes 15 frames out and 15 back.
		/// </summary>
		private void FadeScreen()
		{
            if (SaveGameRequested == 0)
            {
                if (Fade < Fade_Target)
                {
                    Fade++;
                    if (Fade >= Fade_Target)
                    {
                        Fade = Fade_Target;
                        State = TargetState;
                        if (State == state.MIROVIA) MIROVIA_Init();
                        if (State == state.Title) Init_Title();
                        if (State == state.Play) Init_Level();
                        if (State == state.Bloody_Mary) Bloody_Mary_Init();
                        if (State == state.Highscores) Highscores_Init();
                        Fade_Target = 0;
                    }
                }
                else if (Fade >= Fade_Target)
                {
                    Fade--;
                    if (Fade <= Fade_Target) Fade = Fade_Target;
                }
            }
		}		

        /// <summary>
        /// Pauses music and video together; Play_Draw shows the pause panel only when Guide_Paused
        /// is false.
        /// </summary>
        private void Pause_Game()
        {
            if (Music.IsPlaying == true) Music.Pause();
            player.Pause();
            Pause = true;
        }

        /// <summary>
        /// Resumes music and video and clears Guide_Paused, so a later Guide opening can mark its
        /// own pause again.
        /// </summary>
        private void UnPause_Game()
        {
            if (Music.IsPaused == true) Music.Resume();
            player.Resume();
            Pause = false;
            Guide_Paused = false;
        }
		
		#endregion

        #region Error Screens
        /// <summary>
        /// Queues a message box that Error_Show opens on a later update. The title also selects
        /// what happens when it closes, so the titles WARNING, Select Storage Device and Memory
        /// Unit Removed carry behaviour.
        /// </summary>
        private void Error_Call(PlayerIndex player, string title, string text, List<string> buttons, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon alert)
        {
            Error.Player = player;
            Error.Show = true;
            Error.Requested = true;
            Error.Title = title;
            Error.Text = text;
            Error.Buttons = buttons;
            Error.Alert = alert;
        }

        /// <summary>
        /// Opens the box once the Guide is free, trying again on later updates while
        /// BeginShowMessageBox throws. When the result completes it acts by title: WARNING returns
        /// to the title on button 1, the two storage titles reset storage state so loading starts
        /// again (Memory Unit Removed also hides the LOADING overlay), and any other title just
        /// ends the box. Clearing Show lets navigation run again.
        /// </summary>
        private void Error_Show()
        {
            if (Error.Show == true)
            {
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == false && Error.Requested == true)
                {
                    try
                    {
                        Error.Result = Microsoft.Xna.Framework.GamerServices.Guide.BeginShowMessageBox(Error.Player, Error.Title, Error.Text, Error.Buttons, 0, Error.Alert, null, null);
                        Error.Requested = false;
                    }
                    catch
                    {
                    }
                }
                if (Error.Requested == false && Error.Result.IsCompleted == true)
                {
                    int? result = null;
                    if (Error.Title == "WARNING")
                    {
                        result = Microsoft.Xna.Framework.GamerServices.Guide.EndShowMessageBox(Error.Result);
                        // Button 1 is the second label, Return To Title Screen, in the quit
                        // confirmation.
                        if (result == 1 && result != null)
                        {
                            player.Stop();
                            FadeTo(state.Title);
                        }
                    }
                    else if (Error.Title == "Select Storage Device" || Error.Title == "Memory Unit Removed")
                    {
                        if (Error.Title == "Memory Unit Removed") Error.No_Load = true;
                        DataLoaded = false;
                        StorageDeviceSelected = false;
                    }
                    else Microsoft.Xna.Framework.GamerServices.Guide.EndShowMessageBox(Error.Result);
                    Error.Show = false;
                }
            }
        }
        #endregion

        #region Data Functions
        /// <summary>
        /// Opens the save container by waiting on its handle, replaces the save file with a new
        /// one, copies the table into savegamedata and serializes it as XML. An exception anywhere
        /// ends the save without a message.
        /// </summary>
        private void SaveData()
        {
            try
            {
                IAsyncResult Container_Result = Storage_Device.BeginOpenContainer(File_Name, null, null);
                Container_Result.AsyncWaitHandle.WaitOne();
                using StorageContainer Container = Storage_Device.EndOpenContainer(Container_Result);
                Container_Result.AsyncWaitHandle.Close();
                string FILENAME = File_Name + ".sav";
                if (Container.FileExists(FILENAME)) Container.DeleteFile(FILENAME);
                using Stream Write = Container.CreateFile(FILENAME);
                XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                Save_Set();
                serializer.Serialize(Write, savegamedata);
                Write.Close();
                Container.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called by Check_Profile on each update until DataLoaded. The first call opens the device
        /// selector; later calls wait for it to complete, then open the container by waiting on its
        /// handle and read the save. A missing file is created empty, the table reset to
        /// placeholders and a save requested in 30 updates so real data gets written; an existing
        /// one is deserialized and copied into the table.
        /// </summary>
        private void LoadData()
        {
            try
            {
                if (StorageDeviceSelected == false)
                {
                    Selector_Result = StorageDevice.BeginShowSelector((PlayerIndex)Primary_Pad, null, null);
                    StorageDeviceSelected = true;
                }
                else if (Selector_Result.IsCompleted == true)
                {
                    // The selector result is ended once; a device kept from an earlier call is
                    // reused.
                    if (Storage_Device == null)
                    {
                        Storage_Device = StorageDevice.EndShowSelector(Selector_Result);
                    }
                    Container_Result = Storage_Device.BeginOpenContainer(File_Name, null, null);
                    Container_Result.AsyncWaitHandle.WaitOne();
                    Storage_Container = Storage_Device.EndOpenContainer(Container_Result);
                    Container_Result.AsyncWaitHandle.Close();
                    string FILENAME = File_Name + ".sav";
                    if (Storage_Container.FileExists(FILENAME) == false)
                    {
                        Stream Create = Storage_Container.CreateFile(FILENAME);
                        Create.Close();
                        Create_Set();
                        SaveGameRequested = 30;
                        Storage_Container.Dispose();
                        DataLoaded = true;
                        return;
                    }
                    using Stream Read = Storage_Container.OpenFile(FILENAME, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                    savegamedata = (SaveGameData)serializer.Deserialize(Read);
                    Load_Set();
                    Read.Close();
                    Storage_Container.Dispose();
                    DataLoaded = true;                    
                }
            }
            catch
            {
                // The message depends on how far loading got: no container requested yet,
                // container not opened, or reading the file failed. Any failure returns to the
                // Start prompt.
                if (Container_Result == null) Error_Call((PlayerIndex)Primary_Pad, "Load Cancelled", "A Storage Device is required to play this game", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Warning);
                else if (Storage_Container == null) Error_Call((PlayerIndex)Primary_Pad, "Load Interrupted", "The Storage Device was removed while loading", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Warning);
                else Error_Call((PlayerIndex)Primary_Pad, "Save Corrupt", "Your SAVE file may have become corrupted.  Return to the Dashboard and delete " + File_Name + " from your Storage Device", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Warning);
                if (Storage_Container != null) Storage_Container.Dispose();
                Press_Start = true;
                FadeTo(state.Title);
            }
        }

        /// <summary>
        /// Fills the table with placeholder rows of eight dots, score 0 and round 0, for a profile
        /// without saved data.
        /// </summary>
        private void Create_Set()
        {
            for (int i = 0; i < Highscore.Score.Length; i++)
            {
                Highscore.Score[i].Name = "........";
                Highscore.Score[i].Score = 0;
                Highscore.Score[i].Round = 0;
            }
        }

        /// <summary>
        /// Copies field by field into Highscore's own score objects, keeping them apart from
        /// savegamedata's, then refreshes the display strings; a file with fewer than 10 scores
        /// throws here, and LoadData reports it as corrupt.
        /// </summary>
        private void Load_Set()
        {
            for (int i = 0; i < Highscore.Score.Length; i++)
            {
                Highscore.Score[i].Name = savegamedata.Scores[i].Name;
                Highscore.Score[i].Score = savegamedata.Scores[i].Score;
                Highscore.Score[i].Round = savegamedata.Scores[i].Round;
            }
            Highscores_Init();
        }

        /// <summary>
        /// Copies the table into savegamedata's existing score objects, which Init_Game created or
        /// the last load deserialized.
        /// </summary>
        private void Save_Set()
        {
            for (int i = 0; i < Highscore.Score.Length; i++)
            {
                savegamedata.Scores[i].Name = Highscore.Score[i].Name;
                savegamedata.Scores[i].Score = Highscore.Score[i].Score;
                savegamedata.Scores[i].Round = Highscore.Score[i].Round;
            }
        }
        #endregion

        #region Profile Checking
        /// <summary>
        /// Guards the session after Start: the primary pad needs a signed-in, non-guest profile,
        /// otherwise the player goes back to the Start prompt and sees either the guest message or
        /// a one-pane sign-in. With a profile it keeps LoadData going until loaded, and a storage
        /// device disconnecting afterwards also returns to the Start prompt.
        /// </summary>
        private void Check_Profile()
        {
            if (Uses_Data == true && Press_Start == false && State != state.Load) 
            {
                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] == null || Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsGuest == true)
                {
                    Press_Start = true;
                    FadeTo(state.Title);
                    if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsGuest == true) Error_Call((PlayerIndex)Primary_Pad, "Guest Profile", "This game cannot be played using a GUEST profile.", new List<string>() { "Ok" }, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Warning);
                    else Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, false);
                }
                else if (DataLoaded == false) LoadData();
                else if (Storage_Device.IsConnected == false)
                {
                    Press_Start = true;
                    FadeTo(state.Title);
                }
            }
        }

        /// <summary>
        /// When trial mode ends, resets the selection once, since the Unlock entry at index 5 is no
        /// longer shown or reachable.
        /// </summary>
        private void Check_Trial_Mode()
        {
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode == false && I_Bought_The_Game == false)
            {
                Menu_Selection = 0;
                I_Bought_The_Game = true;
            }
        }
        #endregion
    }
}
