/*
 * Runs one level's session: `Start` sizes the camera and the GUI rectangles to the screen, loads
 * textures and sounds, resets the public static score counters and freezes time. `OnGUI` drives a
 * small state machine of ready, running and paused. While running it polls `checkFinal` until the
 * level is won or lost, then shows the result panel, the stars and the skip option, and saves
 * progress to `PlayerPrefs`. `Update` handles the Android back, menu and home keys, and turns
 * touches into raycasts. A raycast that hits an object sends it `OnMouseUp`.
 */
using UnityEngine;
using System;

[Serializable]
public class WorldUpdater : MonoBehaviour {

		/// <summary>
		/// When not null, the ready state shows this text in a panel instead of the Ready button.
		/// Pressing play sets it back to null, which brings up the Ready button.
		/// </summary>
		public string tutorial;
		/// <summary>
		/// Each click beyond this number costs one star in the star formula in `OnGUI`.
		/// </summary>
		public int minClicks;
		public int numTNT;
		public int targetMoney;
		/// <summary>
		/// Indexed by passenger type 0 to 3. A value of 0 means that type has no target, so both
		/// `checkFinal` and `showHUD` skip it.
		/// </summary>
		public int[] targetPassengers = new int[4];
		private bool has_tnt;

		[HideInInspector]
		public static int num_clicks;
		[HideInInspector]
		public static int num_tnt_restantes;
		public static float time_last_bomb;
		
		[HideInInspector]
		public static float gold_earned;
		[HideInInspector]
		public static int[] passengers_earned = new int[4];
		
		private float moveSpeed = 3;
		
		[HideInInspector]
		public bool finish = false;
		[HideInInspector]
		public int finish_result = 0;
		
		private GameObject[] respawns;
		
		private GameObject txt;		
		private GUIStyle textstyle;
		private GUIStyle butstyle;
		public GUIStyle tutstyle;
		
		/// <summary>
		/// Latches true once `checkFinal` returns nonzero. After that the checks stop, touches are
		/// ignored and the result panel is drawn.
		/// </summary>
		private bool finished = false;
		/// <summary>
		/// Last result of `checkFinal`: 1 means lost, 2 means won.
		/// </summary>
		private int end = 0;
		
		private Rect rect_title;
		private Rect rect_tut;
		private Rect rect_tutplay;
		
		private Rect rect_button_levels;
		private Rect rect_button_restart;
		private Rect rect_button_next;
		private Rect rect_button_pause;
		private Rect rect_button_lupa;
		
		private Texture tex_levels;
		private Texture tex_restart;
		private Texture tex_next;
		private Texture tex_play;
		private Texture tex_pause;
		private Texture tex_star;
		private Texture tex_bomb;
		private Texture tex_gold;
		private Texture tex_bg;
		
		private Texture tex_ready;
		private Rect rect_bg;
		private Rect rect_bg2;
		private Rect rect_play2;
		private Texture[] tex_passengers;
		
		private float time_to_start = 5f;
		/// <summary>
		/// Measured in real time because `Time.timeScale` is 0 before the level starts. It is reset
		/// when Ready is pressed. From that moment it times the 0.5 s fade of the Ready panel and
		/// the 10 s before the ad is hidden.
		/// </summary>
		private float start_time = 0;
		
		private int state = 0; // 0 = ready, 1 = running, 2 = paused
		
		private AudioClip click_clip;
		private AudioClip ding_clip;
		private AudioClip yahoo_clip;
		private AudioClip try_again_clip;
		/// <summary>
		/// Makes sure the win or lose sound plays only once, even though `OnGUI` runs many times.
		/// </summary>
		private bool is_yahoo = false;
		
		private GUIStyle buttonstyle;
		private float time_finish;
		/// <summary>
		/// `OnGUI` runs several times per frame. This flag keeps progress saving and the ad call to
		/// a single run per scene.
		/// </summary>
		private bool finish_done;
		private bool bannerHidden;
		/// <summary>
		/// Read once per load with a default of 3; a skip writes the decremented value straight to
		/// `PlayerPrefs`.
		/// </summary>
		private int skips_left;
		
		public virtual void Start () {

			Application.targetFrameRate = 30;

			bannerHidden = false;
		
			float ratio = (float)Screen.width/(float)Screen.height;
			// Maps the aspect ratio onto the lerp factor. At 16:9, ratio 1.7777 gives 0, so the
			// field of view is 14. At 4:3, ratio 1.3333 gives -2.25*(-0.4444), about 1.0, so it is
			// 18. `Lerp` clamps, so wider screens stay at 14 and narrower ones stay at 18.
			ratio = -2.25f * (ratio-1.7777f);
			camera.fieldOfView = Mathf.Lerp(14, 18, ratio);
			
			// A 5% margin on each side: for a 1000 px wide screen, `rect_bg` starts at x=50 and is
			// 900 px wide.
			float percent_bg = 0.05f;
			float w_bg = (float)Screen.width*(1-2*percent_bg);
			float h_bg = (float)Screen.height*(1-2*percent_bg);
			rect_bg = new Rect((float)Screen.width*percent_bg, (float)Screen.height*percent_bg, w_bg, h_bg);
			
			num_clicks = 0;
			num_tnt_restantes = numTNT;
		
			gold_earned = 0;
			passengers_earned[0] = 0;
			passengers_earned[1] = 0;
			passengers_earned[2] = 0;
			passengers_earned[3] = 0;
			
			click_clip = (AudioClip)Resources.Load("Audio/click",typeof(AudioClip));
			ding_clip = (AudioClip)Resources.Load("Audio/Rails/Start",typeof(AudioClip));
			yahoo_clip = (AudioClip)Resources.Load("Audio/WinLoose/Level complete con yahoo",typeof(AudioClip));
			// Picks the lose clip by scene index parity: an even index loads "Try again1", an odd
			// index loads "Try again2".
			try_again_clip = (AudioClip)Resources.Load("Audio/WinLoose/Try again"+(Application.loadedLevel%2+1),typeof(AudioClip));
			// A stored value of 0 mutes and pauses all audio; a missing key counts as sound on.
			int game_audio = PlayerPrefs.GetInt("GameAudio", 1);
			if (game_audio == 0 )
			{
				AudioListener.volume = 0;
				AudioListener.pause = true;
			}
			else
			{
				AudioListener.volume = 1;
				AudioListener.pause = false;
			}
			start_time = Time.realtimeSinceStartup;
			// Gameplay stays frozen until the Ready button sets the time scale back to 1.
			Time.timeScale=0;
			rect_title= new Rect(Screen.width*0.1f, Screen.height*0.2f, Screen.width*0.8f, Screen.height*0.4f);
			
			rect_button_levels = new Rect (Screen.width * 0.25f, Screen.height * 0.6f, Screen.width * 0.1f, Screen.width * 0.1f);
			rect_button_restart = new Rect (Screen.width * 0.45f, Screen.height * 0.6f, Screen.width * 0.1f, Screen.width * 0.1f);
			rect_button_next = new Rect (Screen.width * 0.65f, Screen.height * 0.6f, Screen.width * 0.1f, Screen.width * 0.1f);
			
			rect_button_pause = new Rect (Screen.height * 0.05f, Screen.height * 0.05f, Screen.width * 0.1f, Screen.width * 0.1f);
			rect_play2 = new Rect (Screen.width * 0.25f, Screen.height * 0.017f, Screen.width * 0.1f, Screen.width * 0.1f);
			rect_button_lupa = new Rect (Screen.width * 0.65f, Screen.height * 0.6f, Screen.width * 0.1f, Screen.width * 0.1f);
			
			rect_tutplay = new Rect (Screen.width * 0.45f, Screen.height * 0.7f, Screen.width * 0.1f, Screen.width * 0.1f);
			rect_tut = new Rect (Screen.width * 0.1f, Screen.height * 0.1f, Screen.width * 0.8f, Screen.height * 0.8f);
			
			
			tex_levels = (Texture)Resources.Load ("Buttons/backlevels");
			tex_restart = (Texture)Resources.Load ("Buttons/reload");
			tex_next = (Texture)Resources.Load ("Buttons/next");
			tex_play = (Texture)Resources.Load ("Buttons/play");
			tex_pause = (Texture)Resources.Load ("Buttons/pause");
			tex_star = (Texture)Resources.Load ("Buttons/star");
			tex_bomb = (Texture)Resources.Load ("Buttons/bomb");
			tex_gold = (Texture)Resources.Load ("Buttons/gold");
			tex_bg = (Texture)Resources.Load ("Textures/pause_bg");
			
			tex_ready = (Texture)Resources.Load ("Textures/ready_bg");
			tex_passengers = new Texture[4];
			tex_passengers[0] = (Texture)Resources.Load ("Textures/passenger0");
			tex_passengers[1] = (Texture)Resources.Load ("Textures/passenger1");
			tex_passengers[2] = (Texture)Resources.Load ("Textures/passenger2");
			tex_passengers[3] = (Texture)Resources.Load ("Textures/passenger3");
			
			// 38% of the screen width, with the height scaled by the ready texture's
			// height-to-width ratio so the image keeps its aspect.
			rect_bg2 = new Rect(0, 0, Screen.width*0.38f, Screen.width*0.38f * tex_ready.height / tex_ready.width);
			
			// Gathered once per level. `checkFinal` calls `GetComponent<TrainMovement>` on each of
			// these objects, so objects tagged "Player" after `Start` are not checked.
			respawns = GameObject.FindGameObjectsWithTag("Player");
			
			txt = GameObject.Find("wintext");
			if (txt != null) txt.active = false;

			textstyle = new GUIStyle();
			textstyle.font = (Font)Resources.Load("Fonts/GLAWB");
			textstyle.normal.textColor = Color.white;
			textstyle.alignment = TextAnchor.MiddleCenter;
			
			butstyle = new GUIStyle();
			
			buttonstyle = new GUIStyle();
			buttonstyle.normal.textColor = Color.white;
			buttonstyle.alignment = TextAnchor.MiddleCenter;

			// An empty string from the Inspector is treated as no tutorial.
			if (tutorial == "") tutorial = null;
			
			// Fixed per level. The bomb counter stays on the HUD even after `num_tnt_restantes`
			// reaches 0.
			if (numTNT > 0) has_tnt = true; else has_tnt = false;
			
			mobileIntegration.trackPageView(Application.loadedLevelName);
			
			// In the lite build with the world locked, an ad is shown here and hidden by `OnGUI`
			// after 10 s of play.
			if (LevelSelection.isLite && !MainMenu.world_unlocked) mobileIntegration.showAd();
			
			skips_left = PlayerPrefs.GetInt("NumberSkipsLeft", 3);
		}		
		
		private int frames = 0;
		private int fps = 0;
		private float updateInterval = 1.0f;
		private double lastInterval;
		
		public virtual void Update () {
		
			// Counts frames per second of real time. `lastInterval` starts at 0, so the first
			// window closes at the first frame one second after startup.
			frames++;
			float time = Time.realtimeSinceStartup;
			if(time >= lastInterval + updateInterval) {
				fps = frames;
				frames = 0;
				lastInterval = time;
			}
			
			if (Application.platform == RuntimePlatform.Android) {
				// From the ready or paused state these keys return to scene 0. While running they
				// pause the game, or leave it if the level is already finished.
				if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Home)) {
					if (state == 0) {
						AudioSource.PlayClipAtPoint(click_clip, transform.position);
						Application.LoadLevel(0);
					}
					else if (state == 2) {
						AudioSource.PlayClipAtPoint(click_clip, transform.position);
						Application.LoadLevel(0);
					}
					else {
						if (!finished) {
						Time.timeScale = 0;
						state = 2;
						}
						else {
							AudioSource.PlayClipAtPoint(click_clip, transform.position);
							Application.LoadLevel(0);
						}
					}
				}
			}
			
			for (var i = 0 ; i < Input.touchCount ; ++i) {
				// Touches count only while running and before the result; input on the overlays is
				// left to `OnGUI`.
				if (state != 0 && state != 2 && !finished) {
					RaycastHit hit = new RaycastHit();
					if (Input.GetTouch(i).phase == TouchPhase.Began) {
						Ray ray = camera.ScreenPointToRay(Input.GetTouch(i).position);
						// Layer mask 1<<9, which is 512, limits the ray to objects on layer 9.
						int layerMask = 1 << 9 ;
						if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
							hit.transform.SendMessage("OnMouseUp");
						}
					}
				}
			}
			
		}
		
		/// <summary>
		/// Returns 0 while play continues, 1 for a loss and 2 for a win. A crash outranks
		/// everything else. Without a crash, the level resolves only once no scoring train is still
		/// pending. An empty `respawns` array therefore resolves at the first check.
		/// </summary>
		public virtual int checkFinal () {
		
			bool no_more_points = true;
			bool is_crashed = false;
			bool dones_ok = true;
		
			int i;
			GameObject[] respawns_loc;
			TrainMovement tm;
			
			respawns_loc = respawns;
			for (i = 0 ; i < respawns_loc.Length ; ++i) {
				tm = respawns_loc[i].GetComponent<TrainMovement>();
				// A non-wagon with `color` above 0 that has not yet ended its run keeps the level
				// going.
				if (tm.color > 0 && !tm.is_wagon && !tm.finalizado) no_more_points = false;
				if (!tm.is_wagon && tm.finalizado && !tm.finalizado_ok) { is_crashed = true; }
				// This derailment test applies to wagons as well. It counts as a crash once
				// `tiempo_descarrilado` reaches 3.
				if (tm.descarrilado == 1 && tm.tiempo_descarrilado >= 3) { is_crashed = true; }
			}
			
			for (i = 0 ; i < 4 ; ++i) {
				if (targetPassengers[i] > 0 && passengers_earned[i] < targetPassengers[i]) dones_ok = false;
			}
			
			if (is_crashed) return 1;
			// With every train done, the level is lost on missing gold or any unmet passenger
			// target. For example, `targetMoney` 200 with 150 gold earned returns 1.
			if (no_more_points) {
				if (gold_earned < targetMoney) return 1;
				if (!dones_ok) return 1;
				return 2;
			}
			return 0;
		}
		
		/// <summary>
		/// Drawn several times per frame. Buttons respond only in the pass where the click happens,
		/// and state changes take effect on the next pass.
		/// </summary>
		public virtual void OnGUI () {		

			if (state == 0) { // ready
				if (tutorial == null) {
					showReadyButton(true, 1);
					
					showHUD();
					
				}
				else {
					showBG();
					MainMenu.showLabel(rect_tut.left + rect_tut.width*0.1f,rect_tut.top + rect_tut.height*0.1f, rect_tut.width*0.8f, rect_tut.height*0.8f, 30, tutorial);
					if (GUI.Button(rect_tutplay, tex_play, butstyle))
					{
						AudioSource.PlayClipAtPoint(click_clip, transform.position);
						tutorial = null;
					}
				}
			}
			
			else if (state == 2) { // pause
				showBG();
				MainMenu.showLabel(0,0, Screen.width, Screen.height*0.7f,100,"Paused");
				// Resume reuses the next-button position, with the play texture.
				if (GUI.Button(rect_button_next, tex_play, butstyle))
				{
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Time.timeScale = 1.0f;
					state = 1;
				}
				if (GUI.Button(rect_button_levels, tex_levels, butstyle))
				{
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					Application.LoadLevel(0);
				}
				if (GUI.Button(rect_button_restart, tex_restart, butstyle))
				{
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					MainMenu.loadLevel();
				}
			
			}
		
			else {
				float time = Time.realtimeSinceStartup - start_time;
				// Fades the Ready panel out over 0.5 s. At time 0.25 the alpha is 1-2*0.25 = 0.5.
				// Passing false keeps the button drawn but inert.
				if (time < 0.5f) {
					GUI.color = new Color(1,1,1,(1-2*time));
					showReadyButton(false, (1-2*time));
					GUI.color = new Color(1,1,1,1);
				}
				
				if (LevelSelection.isLite && !MainMenu.world_unlocked) {
					if (time > 10 && !bannerHidden) {
						bannerHidden = true;
						mobileIntegration.hideAd();
					}
				}
				
				if (!finished) {
					// Polled on every GUI pass until it returns nonzero, then `finished` latches
					// and polling stops.
					end = checkFinal();
					
					if (end > 0) finished = true;
					if (end == 2) { // you won!
						if (!is_yahoo) {
							AudioSource.PlayClipAtPoint(yahoo_clip, transform.position);
							is_yahoo = true;
							time_finish = Time.realtimeSinceStartup;
						}
					}
					else if (end > 0) { // you lose
						if (!is_yahoo) {
							AudioSource.PlayClipAtPoint(try_again_clip, transform.position);
							is_yahoo = true;
						}
					}
					
					// The pause button appears only after the fade ends and disappears once the
					// result is known.
					if (time > 0.5f) {
						if (GUI.Button(rect_button_pause, tex_pause, butstyle)) {
							AudioSource.PlayClipAtPoint(click_clip, transform.position);
							Time.timeScale = 0;
							state = 2;
						}
					}
				}
				
				showHUD();
				
				if (finished) {
					showBG();
				
					if (end == 2) { // YOU WON!					
						MainMenu.showLabel(0,0, Screen.width, Screen.height*0.55f,90,"Level complete!");
						if (GUI.Button(rect_button_next, tex_next, butstyle)) {
							AudioSource.PlayClipAtPoint(click_clip, transform.position);
							// At the world's last level, or at the lite unlock limit, the lite
							// build calls `loadNextLevel`. Otherwise the world's "final" scene
							// loads.
							if (MainMenu.currentLevel >= LevelSelection.LevelCount[MainMenu.currentWorld] 
								|| (LevelSelection.isLite && !MainMenu.world_unlocked && MainMenu.currentLevel >= LevelSelection.LevelsUnlocked[MainMenu.currentWorld])) {
								if (LevelSelection.isLite && !MainMenu.world_unlocked) MainMenu.loadNextLevel();
								else Application.LoadLevel(LevelSelection.LevelPath[MainMenu.currentWorld]+"final");
								}
							else {
								MainMenu.loadNextLevel();
							}
						}
						
						
						// Example: `minClicks` 3 and 5 clicks give 3-2 = 1; 250 gold adds 2,
						// making 3. The cap is applied only after the gold bonus, so clicking
						// fewer than `minClicks` times (3-(-1) = 4) still ends at 3.
						int stars = 3 - (num_clicks - minClicks);
						if (stars < 0) stars = 0;
						stars += (int) Mathf.Floor((gold_earned / 100));
						if (stars > 3) stars = 3;
						
						Rect star_rect;
						int i;
						float star_width = Screen.width*0.1f;	
						buttonstyle.normal.background = (Texture2D) tex_star;
						
						// Each star waits 0.5 s longer than the previous one, measured from
						// `time_finish`. It then grows from its centre to full size over 0.5 s.
						float anim_ini = 0.5f;
						float anim_star = 0;
						for (i = 0; i < stars; ++i) {
							if (Time.realtimeSinceStartup - time_finish < anim_ini * i) continue;
							anim_star = ((Time.realtimeSinceStartup - time_finish) - anim_ini * i) / anim_ini;
							if (anim_star > 1) anim_star = 1;
							star_rect = new Rect(
								(Screen.width-4*star_width)/2+i*(star_width*1.5f) + star_width*(1-anim_star)/2,
								Screen.height*0.4f + star_width*(1-anim_star)/2,	
								star_width*anim_star,
								star_width*anim_star);
							GUI.Button(star_rect, "", buttonstyle);
						}
						
						if (!finish_done) {
							if (LevelSelection.isLite) mobileIntegration.showAd();
							// Stores 1+stars, which ranges from 1 to 4, and keeps the higher of
							// the old and new values, so a replay never lowers the record. 0 means
							// not completed.
							PlayerPrefs.SetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, Mathf.Max(1+stars, PlayerPrefs.GetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, 0)));
							PlayerPrefs.Save(); 
							finish_done = true;
						}
					}
					
					else if (end == 1) { // YOU LOSE! :-(
						MainMenu.showLabel(0,0, Screen.width, Screen.height*0.65f,90,"Try again!");
						// The skip is offered only while skips remain.
						if (skips_left > 0) {
							MainMenu.showLabel(rect_button_next.x-Screen.width*0.05f,rect_button_next.yMax+Screen.height*0.01f, rect_button_next.width+Screen.width*0.1f, Screen.height*0.05f,18, "Skip level (" + skips_left + " left)");
							if (GUI.Button(rect_button_next, tex_next, butstyle)) {
								AudioSource.PlayClipAtPoint(click_clip, transform.position);
								if (!finish_done) {
									// Spends one skip and records the level as completed with no
									// stars. The `skips_left` field is not decremented here; the
									// next `Start` reads the new value.
									PlayerPrefs.SetInt("NumberSkipsLeft", skips_left-1);
									PlayerPrefs.SetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, Mathf.Max(1, PlayerPrefs.GetInt("LevelComplete_" + MainMenu.currentWorld + "_" + MainMenu.currentLevel, 0)));
									PlayerPrefs.Save(); 
									finish_done = true;
								}
								if (MainMenu.currentLevel >= LevelSelection.LevelCount[MainMenu.currentWorld]
									|| (LevelSelection.isLite && !MainMenu.world_unlocked && MainMenu.currentLevel >= LevelSelection.LevelsUnlocked[MainMenu.currentWorld])) {
									if (LevelSelection.isLite && !MainMenu.world_unlocked) MainMenu.loadNextLevel();
									else Application.LoadLevel(LevelSelection.LevelPath[MainMenu.currentWorld]+"final");
								}
								else {
									MainMenu.loadNextLevel();
								}
							}
						}
					}
					
					// The levels and restart buttons appear on both the win and the lose panels.
					if (GUI.Button(rect_button_levels, tex_levels, butstyle))
					{
						AudioSource.PlayClipAtPoint(click_clip, transform.position);
						Application.LoadLevel(0);
					}
					if (GUI.Button(rect_button_restart, tex_restart, butstyle))
					{
						AudioSource.PlayClipAtPoint(click_clip, transform.position);
						MainMenu.loadLevel();
					}
				}
			}
		}

		/// <summary>
		/// Lays out the counters from the right edge leftwards. Each counter present moves `xtxt`
		/// left by its own width: 0.15 for gold, 0.09 for TNT and 0.11 per passenger type. With
		/// both gold and TNT, gold sits at 0.85 and TNT at 0.76 of the screen width.
		/// </summary>
		public virtual void showHUD () {
			
			Rect rect_htxt;
   			
   			bool first = true;
   			float xtxt = 1f;
			int i;
			
			if (targetMoney > 0) {
				if (first) { xtxt -= 0.15f; first = false; }
				MainMenu.default_anchor = TextAnchor.MiddleLeft;
				MainMenu.showLabel(Screen.width*xtxt, 0, Screen.width*0.19f, Screen.height*0.2f, 30, "" + gold_earned + "/" + targetMoney);
			
				rect_htxt = new Rect(Screen.width*(xtxt-0.055f), Screen.width * 0, Screen.width*0.05f, Screen.width*0.05f);
				buttonstyle.normal.background = (Texture2D) tex_gold;
				GUI.Button(rect_htxt, "", buttonstyle);
				
				first = true;
			}
			
			if (has_tnt) {
				if (first) { xtxt -= 0.09f; first = false; }
				MainMenu.default_anchor = TextAnchor.MiddleLeft;
				MainMenu.showLabel(Screen.width*xtxt, 0, Screen.width*0.1f, Screen.height*0.2f, 30, ""+num_tnt_restantes);
				rect_htxt = new Rect(Screen.width*(xtxt-0.065f), Screen.width * -0.01f, Screen.width*0.06f, Screen.width*0.06f);
				buttonstyle.normal.background = (Texture2D) tex_bomb;
				GUI.Button(rect_htxt, "", buttonstyle);
				
				first = true;
			}

			for (i = 0; i < 4; ++i) {
				if (targetPassengers[i] > 0) {
					if (first) { xtxt -= 0.11f; first = false; }
					MainMenu.default_anchor = TextAnchor.MiddleLeft;
					MainMenu.showLabel(Screen.width*xtxt, 0, Screen.width*0.1f, Screen.height*0.2f, 30, ""+passengers_earned[i] + "/" + targetPassengers[i]);
					// The icon width uses the 150:230 width-to-height proportion.
					rect_htxt = new Rect(Screen.width*(xtxt-0.04f), Screen.width * 0.002f, Screen.width*0.045f * 150 / 230, Screen.width*0.045f);
					buttonstyle.normal.background = (Texture2D) tex_passengers[i];
					GUI.Button(rect_htxt, "", buttonstyle);
					
					first = true;
				}
			}
		
		}		
		
		/// <summary>
		/// Draws the dimmed pause backdrop over `rect_bg`, then restores opaque white so later
		/// controls draw normally.
		/// </summary>
		public virtual void showBG () {
			GUI.color = new Color(0,0,0,0.65f);
			buttonstyle.normal.background = (Texture2D) tex_bg;
			GUI.Box(rect_bg, "", buttonstyle);
			GUI.color = new Color(1,1,1,1);
		}
		
		/// <summary>
		/// Leaves `GUI.color` at the given alpha, so the label and button drawn next in
		/// `showReadyButton` fade along with the backdrop.
		/// </summary>
		public virtual void showBG2 (float alpha) {
			GUI.color = new Color(0,0,0,0.75f*alpha);
			buttonstyle.normal.background = (Texture2D) tex_ready;
			GUI.Box(rect_bg2, "", buttonstyle);
			GUI.color = new Color(1,1,1,alpha);
		}
		
		/// <summary>
		/// Only a call with `click` true can start the level. It restores the time scale, switches
		/// to running and restarts `start_time` for the fade.
		/// </summary>
		public virtual void showReadyButton (bool click, float alpha) {
			showBG2(alpha);
			MainMenu.default_anchor = TextAnchor.UpperRight;
			MainMenu.showLabel(0,0,Screen.width*0.3f, Screen.height*0.16f,60," Ready?");
			
			if (GUI.Button(rect_play2, tex_play, butstyle))
			{
				if (click) {
					AudioSource.PlayClipAtPoint(ding_clip, transform.position);
					Time.timeScale = 1.0f;
					state = 1;
					start_time = Time.realtimeSinceStartup;
				}
			}
		}

}
