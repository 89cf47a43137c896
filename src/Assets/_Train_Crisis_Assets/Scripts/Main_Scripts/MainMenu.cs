/*
 * Runs the game's front end as an immediate-mode GUI state machine: a splash and welcome fade, the
 * main menu, a swipeable era carousel, a level grid, and screens for previews, failed licence
 * checks, coin purchase and unlock offers. The static fields state, last_state and time_start
 * choose what OnGUI draws each frame and time every cross-fade. Because they are static they
 * survive scene loads, so loadNextLevel can set them before loading scene 0 and the menu reopens
 * on that screen. Update handles the Android back key and carousel drag snapping, and OnGUI sends
 * each frame to the draw methods. A modal alert reports its answer through flags that callers
 * poll, and each era's asset bundle is downloaded on demand before its level grid is shown.
 */
using System.Collections;
using UnityEngine;

public class MainMenu : MonoBehaviour {
	
	Texture tex_mute;
	Texture tex_unmute;
	Texture tex_facebook;
	Texture tex_twitter;
	Texture tex_gplus;
	Texture tex_playbg;
	Texture tex_pausebg;
	Texture tex_logo;
	Texture tex_next;
	Texture tex_play;
	Texture tex_no;
	Texture tex_preview;
	Texture tex_candau;
	Texture tex_lite;
	Texture tex_full_version;
	Texture tex_1_era;
	Texture tex_2_eras;
	Texture tex_get_free;
	Texture tex_unlock;
	Texture tex_coins;
	Texture tex_new_levels;
	Texture tex_renmetra;
	Texture tex_welcome;
	Texture txtBanner;
	
	Rect rect_button_mute;
	Rect rect_button_facebook;
	Rect rect_button_twitter;
	Rect rect_button_gplus;
	Rect rect_button_play;
	Rect rect_logo;
	Rect rect_next;
	Rect rect_preview;
	Rect rect_ok;
	Rect rect_no;
	Rect rect_levels;
	Rect rect_lite;
	Rect rect_full_version;
	Rect rect_full;
	Rect rect_renmetra;
	Rect rect_welcome;
	Rect rectBanner;
	Rect rectTextBanner;
	
	GUIStyle buttonstyle;
	GUIStyle playbuttonstyle;
	GUIStyle logostyle;
	
	int audio_active;
	
	/// <summary>
	/// Current screen: 0 splash, 1 welcome fade, 2 main menu, 3 era selection, 4 level selection, 5
	/// preview or end-of-content message, 6 failed licence message, 7 coin purchase, 8 unlock
	/// offer. Static, so a value set during gameplay is still there when the menu scene starts
	/// again.
	/// </summary>
	static int state = 0;
	/// <summary>
	/// The screen being left, so OnGUI knows which outgoing screen to slide and fade out over the
	/// first half second after a change.
	/// </summary>
	static int last_state = 0;
	/// <summary>
	/// Real-time moment of the last screen change. All transition timing is measured from it, and
	/// Update also uses it to ignore back-key presses within one second of a change.
	/// </summary>
	static float time_start;
	Texture[] tex_worlds;
	float bw;
	/// <summary>
	/// Spacing value that Start and drawLevelSelection both reassign. Because it is static, the era
	/// carousel spacing and the snapping maths use whatever value was written last.
	/// </summary>
	static float bm;
	float bh;
	float bm2;
	/// <summary>
	/// Width of one era card in the carousel, fixed in Start. One carousel page spans bw_w + bm
	/// pixels, and every scroll position is a whole number of these pages.
	/// </summary>
	static float bw_w;
	
	/* Level selection stuffs */
	Texture tex_level_complete;
	Texture tex_level_blocked;
	Texture tex_level_blocked_grey;
	Texture tex_star;
	Texture tex_backbutton;
	Rect rect_level;
	Rect rect_star;
	Rect rect_button_back;
	Rect rect_bg;
	GUIStyle levelbuttonstyle;
	GUIStyle starstyle;
	
	/// <summary>
	/// Level picked in the grid, or 0 when none has been picked. A non-zero value starts a
	/// one-second fade to black in drawLevelSelection, after which the level scene loads.
	/// </summary>
	int next_level;
	float next_level_time;
	
	public static int currentWorld;
	public static int currentLevel;
	
	/// <summary>
	/// Settled horizontal carousel offset in pixels. It is 0 for the first era and negative for
	/// later ones; example: era 2 sits at -2*(bw_w+bm).
	/// </summary>
	static float scrollOffset = 0.0f;
	/// <summary>
	/// Live drag distance for the gesture in progress. It is added on top of scrollOffset while the
	/// finger is down and folded into scrollOffset when the finger lifts.
	/// </summary>
	static float scrollCurrent = 0.0f;
	float scrollStart = 0.0f;
	bool scrolling = false;
	
	/// <summary>
	/// Snap target that scrollOffset eases toward after a release or an automatic advance to the
	/// next era.
	/// </summary>
	static float scrollDest = 0.0f;
	
	/// <summary>
	/// Page index, 0 or negative, that the carousel last snapped to. A release can move it by at
	/// most one page from here.
	/// </summary>
	float lastCw = 0.0f;
	
	/* Alerta */
	AudioClip click_clip;
	AudioClip error_clip;
	
	/// <summary>
	/// While true, showAlerta draws the dimmed box and message and runs the modal window that holds
	/// the buttons.
	/// </summary>
	bool alerta_visible;
	string alerta_text;
	bool alerta_buttons;
	/// <summary>
	/// Answer from a two-button alert: true for the play button, false for the no button. Callers
	/// read it once alerta_visible turns false.
	/// </summary>
	bool alerta_result;
	/// <summary>
	/// Set when an era-unlock confirmation is open. drawLevelSelection acts on alerta_result once
	/// on the first frame after the alert closes, then clears this flag.
	/// </summary>
	bool alerta_waiting;
	/// <summary>
	/// Set when the quit confirmation is open. drawMainMenu quits on a yes answer and clears this
	/// flag on a no answer.
	/// </summary>
	bool waiting_result = false;
	
	/* Preview full version */
	static bool show_preview_full = false;
	
	/* Tapjoy points */
	int num_coins;
	/// <summary>
	/// Source of the coin balance. Screens that show coins call Polling and then read tapPoints
	/// each frame, and unlocking spends points through it.
	/// </summary>
	TapJoyCode tapjoy;
	
	/// <summary>
	/// True when the stored chain for the current era passes EncDec's check. drawLevelSelection
	/// recomputes it every frame, and loadNextLevel reads it to decide whether a lite build must
	/// stop at the free levels.
	/// </summary>
	public static bool world_unlocked;
	/// <summary>
	/// Alignment for the next showLabel call only. showLabel resets it to MiddleCenter afterwards,
	/// so a caller must set it right before each label that needs another anchor.
	/// </summary>
	public static TextAnchor default_anchor = TextAnchor.MiddleCenter;
	
	/// <summary>
	/// Only sets the text and makes the alert visible. It leaves alerta_buttons alone, so a caller
	/// may switch to the yes/no pair before or after this call.
	/// </summary>
	public void createAlerta(string text) {
		alerta_text = text;
		alerta_visible = true;
	}
	
	/// <summary>
	/// Also clears alerta_buttons, so the next alert shows the single next button unless its caller
	/// asks for the pair again.
	/// </summary>
	public void closeAlerta() {
		alerta_visible = false;
		alerta_buttons = false;
	}
	
	/// <summary>
	/// Draws a 75% black box over the middle 80% of the screen with the message inside, then opens
	/// a full-screen GUI.Window. The window's buttons take clicks ahead of whatever the caller drew
	/// earlier in the frame.
	/// </summary>
	public void showAlerta() {
		if (alerta_visible) {
			GUI.color = new Color(0,0,0,.75f);
			buttonstyle.normal.background = (Texture2D)tex_pausebg;
			GUI.Box(rect_bg, "", buttonstyle);
			GUI.color = new Color(1,1,1,1);
			
			float dp = 0.2f;
			// With dp = 0.2 the text area starts at 20% of width and height, spans 60% of the
			// width, and spans 40% of the height.
			showLabel(Screen.width*dp,Screen.height*dp,Screen.width*(1-2*dp),Screen.height*(1-3*dp),40,alerta_text);
			// The background is cleared so the full-screen window itself draws nothing and only
			// its buttons show.
			buttonstyle.normal.background = null;
			GUI.Window (0, new Rect(0, 0, Screen.width, Screen.height), showAlertaWindow, "", buttonstyle);
		}
	}
	
	public void showAlertaWindow(int windowID) {
		// Single-button mode only dismisses the alert. Two-button mode writes alerta_result before
		// closing so the polling caller sees the answer on a later frame.
		if (alerta_buttons == false) {
			buttonstyle.normal.background = (Texture2D)tex_next;
			if (GUI.Button(rect_next, "", buttonstyle)) {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				closeAlerta();
			}
		} else {
			buttonstyle.normal.background = (Texture2D)tex_play;
			if (GUI.Button(rect_ok, "", buttonstyle)) {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				alerta_result = true;
				closeAlerta();
			}
			buttonstyle.normal.background = (Texture2D)tex_no;
			if (GUI.Button(rect_no, "", buttonstyle)) {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				alerta_result = false;
				closeAlerta();
			}
		}
	}
	
	/// <summary>
	/// Loads every texture and builds every rectangle from the screen size, and applies the saved
	/// mute setting. It connects the mobile integration and, only on the first Start since launch,
	/// requests a cross-promotion banner.
	/// </summary>
	public void Start() {
		Application.targetFrameRate = 30;
		
		tapjoy = new TapJoyCode();
		tapjoy.getPoints();
		
		// When state is above 0 the menu is reopening after gameplay, so music starts at once
		// instead of waiting for the splash to end in OnGUI.
		if (state > 0) GetComponent<AudioSource>().Play();
		
		float dp = 0.1f;
		rect_bg = new Rect(Screen.width*dp,Screen.height*dp,Screen.width*(1-2*dp),Screen.height*(1-2*dp));
		
		click_clip = Resources.Load("Audio/click", typeof(AudioClip)) as AudioClip;
		error_clip = Resources.Load("Audio/error", typeof(AudioClip)) as AudioClip;
		
		// GameAudio defaults to 1, so audio is on until the player mutes it.
		audio_active = PlayerPrefs.GetInt("GameAudio", 1);
		if (audio_active == 0) {
			AudioListener.volume = 0.0f;
			AudioListener.pause = true;
		} else {
			AudioListener.volume = 1.0f;
			AudioListener.pause = false;
		}
		
		tex_mute = Resources.Load("Buttons/mute") as Texture;
		tex_unmute = Resources.Load("Buttons/unmute") as Texture;
		tex_facebook = Resources.Load("Buttons/facebook") as Texture;
		tex_twitter = Resources.Load("Buttons/twitter") as Texture;
		tex_gplus = Resources.Load("Buttons/plus") as Texture;
		tex_next = Resources.Load("Buttons/next") as Texture;
		tex_play = Resources.Load("Buttons/play") as Texture;
		tex_no = Resources.Load("Buttons/no") as Texture;
		
		tex_preview = Resources.Load("Textures/final_demo") as Texture;
		
		tex_candau = Resources.Load("Buttons/candau") as Texture;
		tex_pausebg = Resources.Load("Textures/pause_bg") as Texture;
		tex_playbg = Resources.Load("Buttons/playbg") as Texture;
		tex_logo = Resources.Load("Buttons/logo_tc") as Texture;
		
		tex_renmetra = Resources.Load("Textures/renmetra") as Texture;
		tex_welcome = Resources.Load("Textures/welcome") as Texture;
		
		tex_1_era = Resources.Load("Buttons/1_era") as Texture;
		tex_2_eras = Resources.Load("Buttons/2_eras") as Texture;
		tex_get_free = Resources.Load("Buttons/get_free") as Texture;
		tex_unlock = Resources.Load("Buttons/unlock_era") as Texture;
		tex_coins = Resources.Load("Buttons/gold") as Texture;
		tex_new_levels = Resources.Load("Buttons/new_levels") as Texture;
		
		rect_levels = new Rect(0,0,1,1);
		if (LevelSelection.isLite) {
			tex_lite = Resources.Load("Textures/lite") as Texture;
			tex_full_version = Resources.Load("Textures/buy_full") as Texture;
			// Lite-only badge and buy button. Each height comes from its texture's aspect ratio,
			// so the image is not stretched.
			rect_lite = new Rect(Screen.width*.4f,Screen.height*(.25f),Screen.width*.2f, Screen.width*.2f*tex_lite.height/tex_lite.width);
			float w2 = Screen.width*.3f;
			rect_full_version = new Rect(Screen.width*.99f-w2,Screen.height*(.46f),w2, w2*tex_full_version.height/tex_full_version.width);
		}
		
		// Loads one carousel image per era, named by LevelSelection.LevelButton. The LevelCount
		// array sets how many eras there are.
		tex_worlds = new Texture[LevelSelection.LevelCount.Length];
		for (var i = 0; i < LevelSelection.LevelCount.Length; i++) {
			tex_worlds[i] = Resources.Load("Worlds/" + LevelSelection.LevelButton[i]) as Texture;
		}
		
		// Bottom-left mute button: a square 15% of screen height, inset 1.5% of height from the
		// edges.
		bw = Screen.height * 0.15f;
		bm = Screen.height * 0.015f;
		rect_button_mute = new Rect(bm, Screen.height-bw-bm, bw, bw);
		
		bw = Screen.height * 0.15f;
		bm = Screen.height * 0.015f;
		// The three share buttons run leftward from the bottom-right corner, each one a button
		// width plus margin further in.
		rect_button_facebook = new Rect(Screen.width-bw-bm, Screen.height-bw-bm, bw, bw);
		rect_button_twitter = new Rect(Screen.width-2*(bw+bm), Screen.height-bw-bm, bw, bw);
		rect_button_gplus = new Rect(Screen.width-3*(bw+bm), Screen.height-bw-bm, bw, bw);
		
		// Splash and welcome images are stretched to full screen width and centred vertically at
		// their own aspect ratio.
		float nw1 = Screen.width;
		float nh1 = nw1*tex_renmetra.height/tex_renmetra.width;
		float ny1 = (Screen.height-nh1)/2;
		rect_renmetra = new Rect(0,ny1,nw1,nh1);
		nw1 = Screen.width;
		nh1 = nw1*tex_welcome.height/tex_welcome.width;
		ny1 = (Screen.height-nh1)/2;
		rect_welcome = new Rect(0,ny1,nw1,nh1);
		rect_full = new Rect(0,0,Screen.width,Screen.height);
		
		buttonstyle = new GUIStyle();
		buttonstyle.normal.textColor = Color.white;
		buttonstyle.alignment = TextAnchor.MiddleCenter;
		
		playbuttonstyle = new GUIStyle();
		playbuttonstyle.normal.textColor = Color.white;
		playbuttonstyle.normal.background = (Texture2D)tex_playbg;
		playbuttonstyle.alignment = TextAnchor.MiddleCenter;
		playbuttonstyle.font = Resources.Load("Fonts/GLAWB") as Font;
		
		float nw2 = Screen.width*.3f;
		float nh2 = nw2*tex_playbg.height/tex_playbg.width;
		// Play button is 30% of screen width, centred horizontally, with its top a sixth of its
		// width above the screen's vertical middle.
		rect_button_play = new Rect(Screen.width/2-nw2/2,Screen.height/2-nw2/6,nw2,nh2);
		
		logostyle = new GUIStyle();
		logostyle.normal.background = (Texture2D)tex_logo;
		// Logo spans 80% of the width at a 4:1 aspect ratio, 5% down from the top.
		rect_logo = new Rect(Screen.width*.1f, Screen.height*.05f, Screen.width*.8f, Screen.width*.8f*1/4);
		
		tex_level_complete = Resources.Load("Buttons/levelbg") as Texture;
		tex_level_blocked = Resources.Load("Buttons/levelblockbg") as Texture;
		tex_level_blocked_grey = Resources.Load("Buttons/levelblockbg_grey") as Texture;
		tex_star = Resources.Load("Buttons/star") as Texture;
		tex_backbutton = Resources.Load("Buttons/back") as Texture;
		
		bh = Screen.height*.8f;
		// Preview image is 80% of screen height tall at its own aspect ratio, centred.
		bw = bh*tex_preview.width/tex_preview.height;
		rect_preview = new Rect((Screen.width-bw)/2,(Screen.height-bh)/2,bw,bh);
		// Back, next, ok and no are squares 10% of screen width. Next is centred at 60% height,
		// with ok one button to its right and no one button to its left.
		bw = Screen.width*.1f;
		bm = Screen.height*.05f;
		rect_button_back = new Rect(bm,Screen.height-bm-bw,bw,bw);
		rect_next = new Rect(Screen.width/2-bw/2,Screen.height*.6f,bw,bw);
		rect_ok = new Rect(Screen.width/2-bw/2+bw,Screen.height*.6f,bw,bw);
		rect_no = new Rect(Screen.width/2-bw/2-bw,Screen.height*.6f,bw,bw);
		
		
		levelbuttonstyle = new GUIStyle();
		levelbuttonstyle.normal.textColor = Color.white;
		levelbuttonstyle.normal.background = (Texture2D)tex_level_complete;
		levelbuttonstyle.alignment = TextAnchor.UpperCenter;
		levelbuttonstyle.font = Resources.Load("Fonts/sketch") as Font;
		levelbuttonstyle.padding.top = (int)(bh*.3f);
		levelbuttonstyle.padding.right = (int)(bw*.2f);
		// Uses the bm just set to 5% of height. Example: at 1600x900, bm = 45, so bw_w = (1600 -
		// 225) / 1.8 ≈ 764 px per era card.
		bw_w = (Screen.width - bm*2 - bm*3)/1.8f;
		
		// Starts the clock for whatever screen state holds now, which is the splash on the first
		// launch.
		time_start = Time.realtimeSinceStartup;
		Time.timeScale = 1;
		
		mobileIntegration.inicializar(LevelSelection.getUrlCurrent(),LevelSelection.isLite);
		mobileIntegration.trackPageView(Application.loadedLevelName);
		if (LevelSelection.isLite) mobileIntegration.hideAd();
		
		// The bundle array is static and is created only once, so bundles already downloaded stay
		// in memory across scene loads.
		if (assetBundle == null) assetBundle = new AssetBundle[LevelSelection.LevelCount.Length];
		
		// fistTime is static, so the banner request and its download run only on the first Start
		// of the session.
		if (fistTime) {
			mobileIntegration.GetCrossPromotion();
			if (mobileIntegration.id_banner != "") StartCoroutine(downloadTexture());
			rectTextBanner = new Rect(Screen.width/2,Screen.height*.2f,Screen.width*.45f,Screen.height*.6f);
			fistTime = false;
		}
	}
	
	/// <summary>
	/// Waits for the banner image to download, then sizes it to 40% of screen width at its own
	/// aspect ratio, centred vertically near the left edge. drawMainMenu skips drawing it while
	/// txtBanner is still null.
	/// </summary>
	public IEnumerator downloadTexture()
	{
		WWW www = new WWW("http://www.studio.example/images/banners/banner"+mobileIntegration.id_banner+".png");
		while (!www.isDone) yield return www;
		txtBanner = www.texture;
		float w = Screen.width*.4f;
		float h = txtBanner.height*w/txtBanner.width;
		float lh = (Screen.height-h)/2;
		rectBanner = new Rect(Screen.width*.05f,lh,w,h);
	}
	
	private WWW download;
	/// <summary>
	/// One loaded bundle per era, indexed like LevelCount. A null entry means drawLevelSelection
	/// shows download progress instead of the grid.
	/// </summary>
	static private AssetBundle[] assetBundle;
	private bool isAssetCached;
	/// <summary>
	/// Era that should show its padlock fading out over one second after the player advances to it.
	/// drawWorldSelection sets it back to -1 once the fade ends.
	/// </summary>
	static private int unlocking_level = -1;
	static private bool fistTime = true;
	
	/// <summary>
	/// Handles the Android back key with one-second debouncing on every screen, and snaps the era
	/// carousel to a page when a drag ends.
	/// </summary>
	public void Update() {
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			
			// Any back press cancels an era download in progress. StartDownload then sees download
			// as null and stops.
			if (download!=null) download.Dispose();
			download = null;
			
			// On the top screens the first press opens a quit confirmation and a second press
			// while it is open quits at once. Otherwise back steps 3→2, 4→3 and 7→4, recording the
			// source screen for the slide animation.
			if (state <= 2) {
				if (Time.realtimeSinceStartup - time_start > 1) {
					if (!alerta_visible) {
						createAlerta("Are you sure you want to leave this game?");
						alerta_buttons = true;
						waiting_result = true;
					} else {
						Application.Quit();
					}
				}
			} else if (state == 3) {
				if (Time.realtimeSinceStartup - time_start > 1) {
					state = 2;
					last_state = 3;
					time_start = Time.realtimeSinceStartup;
				}
			} else if (state == 4) {
				if (Time.realtimeSinceStartup - time_start > 1) {
					state = 3;
					last_state = 4;
					time_start = Time.realtimeSinceStartup;
				}
			} else if (state == 7) {
				if (Time.realtimeSinceStartup - time_start > 1) {
					state = 4;
					last_state = 7;
					time_start = Time.realtimeSinceStartup;
				}
			}
		} else if (state == 3) {
			// Drag tracking is done here rather than in OnGUI. The finger's x position on press is
			// the anchor, and the live distance from it feeds scrollCurrent.
			if (Input.GetMouseButtonDown(0)) {
				scrolling = true;
				scrollStart = Input.mousePosition.x;
			}
			if (scrolling) {
				if (Input.GetMouseButton(0)) {
					scrollCurrent = (Input.mousePosition.x-scrollStart);
				} else {
					scrolling = false;
					scrollOffset += scrollCurrent;
					scrollCurrent = 0;
					// Snap rule: a release more than 0.1 page from the last page moves exactly one
					// page in that direction, and a smaller release returns to the same page.
					// Example: lastCw = 0, drag of -0.3 page gives current = -1; a drag of -0.05
					// gives 0. The result is then clamped between 0 and -(eras-1).
					float current = scrollOffset/(bw_w+bm);
					if (current-lastCw < -.1f) current = lastCw-1;
					else if (current-lastCw < 0) current = lastCw;
					if (current-lastCw > .1f) current = lastCw+1;
					else if (current-lastCw > 0) current = lastCw;
					if (current > 0) current = 0;
					if (current < -(LevelSelection.LevelCount.Length-1)) current = -(LevelSelection.LevelCount.Length-1);
					lastCw = current;
					scrollDest = current*(bw_w+bm);
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the current screen, together with the outgoing screen during the first half second
	/// after a change, then the alert, then the optional preview overlay. Every timing value is the
	/// real time since time_start.
	/// </summary>
	public void OnGUI() {
		var current = Time.realtimeSinceStartup - time_start;
		
		float alpha = 1;
		float scale = 1;
		Vector3 offset = Vector3.zero;
		
		if (state == 0) { // Start animation

			
			// After 2 s a black fill and the welcome image are drawn underneath, so the fading
			// splash shows them. alpha = 3 - current goes from 1 at 2 s to 0 at 3 s.
			if (current > 2) {
				alpha = (3 - current);
				GUI.color = new Color(0, 0, 0, 1);
				buttonstyle.normal.background = (Texture2D)tex_renmetra;
				GUI.Button(rect_full, "", buttonstyle);
				GUI.color = new Color(1, 1, 1, 1);
				buttonstyle.normal.background = (Texture2D)tex_welcome;
				GUI.Button(rect_welcome, "", buttonstyle);
			}
			
			// Slow zoom from scale 1 toward 1.1 over 3 s. The offset pulls the origin back by half
			// the extra size so the zoom stays centred; example: at 1.5 s the scale is 1.05 and x
			// shifts by -0.025*width.
			scale = 1+current/3*.1f;
			offset = new Vector3(-(scale-1)*Screen.width/2, -(scale-1)*Screen.height/2, 0);
			GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one*scale);
			GUI.color = new Color(1, 1, 1, alpha);
			buttonstyle.normal.background = (Texture2D)tex_renmetra;
			if (GUI.Button(rect_renmetra, "", buttonstyle) || current > 3) {
				time_start = Time.realtimeSinceStartup;
				state = 1;
				last_state = 0;
				// A tap or the 3 s timeout moves to the welcome fade and starts the music delayed
				// by 65000 samples.
				GetComponent<AudioSource>().Play(65000);
			}
		} else if (state == 1) { // Welcome animation
			drawMainMenu();

			// Menu is drawn first and the black and welcome layers fade over it. alpha = (3 -
			// current)*2 goes from 1 at 2.5 s to 0 at 3 s, and a tap on either layer skips ahead
			// to the menu.
			if (current > 2.5f) alpha = (3 - current)*2;
			GUI.color = new Color(0, 0, 0, alpha);
			buttonstyle.normal.background = (Texture2D)tex_renmetra;
			if (GUI.Button(rect_full, "", buttonstyle)) {
				time_start = Time.realtimeSinceStartup;
				last_state = 1;
				state = 2;
			}
			GUI.color = new Color(1, 1, 1, alpha);
			buttonstyle.normal.background = (Texture2D)tex_welcome;
			if (GUI.Button(rect_welcome, "", buttonstyle) || current > 3) {
				time_start = Time.realtimeSinceStartup;
				last_state = 1;
				state = 2;
				
			}
		} else if (state == 2) { // Main Menu
			alpha = 1;
			// Returning from era selection: during 0–0.5 s the carousel slides right and fades
			// out, then the menu fades in over 0.5–1 s. The menu's alpha is negative and so
			// invisible before 0.5 s.
			if (last_state == 3) { // World Selection
				if (current < .5f) {
					alpha = 1-current*2;
					offset = new Vector3(Mathf.SmoothStep(0, Screen.width, current*2), 0, 0);
					GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);
					drawWorldSelection(alpha);
				}
				if (current < 1) alpha = (current-.5f)*2;
				else alpha = 1;
			}
			GUI.color = new Color(1, 1, 1, alpha);
			GUI.matrix = Matrix4x4.identity;
			drawMainMenu();
		} else if (state == 3) { // World Selection
			if (current < .5f) {
				alpha = 1-current*2;
				// The outgoing screen slides off left when coming from the menu and right when
				// coming from the level grid. When last_state is 3, after a snap or a return from
				// gameplay, no fade happens.
				if (last_state == 2) {
					offset = new Vector3(Mathf.SmoothStep(0, -Screen.width, current*2), 0, 0);
					GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);
					drawMainMenu();
				} else if (last_state == 4) {
					offset = new Vector3(Mathf.SmoothStep(0, Screen.width, current*2), 0, 0);
					GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);
					drawLevelSelection();
				}
			}
			if (current < 1 && last_state != 3) alpha = (current-.5f)*2;
			else alpha = 1;
			GUI.color = new Color(1, 1, 1, alpha);
			GUI.matrix = Matrix4x4.identity;
			drawWorldSelection(alpha);
		} else if (state == 4) { // Level Selection
			// From era selection the carousel slides left and fades before the grid fades in. From
			// any other source, including the coin screen, the grid only fades in over the first
			// half second.
			if (last_state == 3) { // World Selection --> Level Selection
				if (current < .5f) {
					alpha = 1-current*2;
					offset = new Vector3(Mathf.SmoothStep(0, -Screen.width, current*2), 0, 0);
					GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);
					GUI.color = new Color(1, 1, 1, alpha);
					drawWorldSelection(alpha);
				}
				if (current < 1) alpha = (current-.5f)*2;
				else alpha = 1;
			} else {
				if (current < .5f) alpha = current*2;
				else alpha = 1;
			}
			GUI.color = new Color(1, 1, 1, alpha);
			GUI.matrix = Matrix4x4.identity;
			drawLevelSelection();
		} else if (state == 5) { // Unknown world
			buttonstyle.normal.background = (Texture2D)tex_preview;
			// A tap on the preview goes to the store in a lite build and back to the menu
			// otherwise. The message text also depends on the build.
			if (GUI.Button(rect_preview, "", buttonstyle)) {
				state = 2;
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				if (LevelSelection.isLite) LevelSelection.goToAppStore();
				else {
					state = 2;
					last_state = 2;
					time_start = Time.realtimeSinceStartup;
				}
			}
			showLabel(rect_preview.xMin+rect_preview.width*.1f, rect_preview.yMin+rect_preview.height*.1f, rect_preview.width*.8f, rect_preview.height*.25f, 24, (LevelSelection.isLite?"New eras, amazing levels and great challenges available! Download Train Crisis full version now!":"Contratulations! You are the greatest engineer of all time! We will be publishing some new eras and tons of new levels very soon, so stay tuned for new updates!"));
			GUI.color = new Color(1, 1, 1, alpha);
			buttonstyle.normal.background = (Texture2D)tex_backbutton;
			if (GUI.Button(rect_button_back, "", buttonstyle)) {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				state = 2;
				last_state = 2;
				time_start = Time.realtimeSinceStartup;
			}
		} else if (state == 6) { // Unsigned version
			buttonstyle.normal.background = (Texture2D)tex_preview;
			if (GUI.Button(rect_preview, "", buttonstyle)) {
				state = 2;
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				if (LevelSelection.isLite) LevelSelection.goToAppStore();
				else {
					state = 2;
					last_state = 2;
					time_start = Time.realtimeSinceStartup;
				}
			}
			showLabel(rect_preview.xMin+rect_preview.width*.1f, rect_preview.yMin+rect_preview.height*.1f, rect_preview.width*.8f, rect_preview.height*.25f, 24, "Your version of Train Crisis HD seems to be not geniune. Please, connect to internet to validate your copy or buy your copy in the Android Market.");
			GUI.color = new Color(1, 1, 1, alpha);
			buttonstyle.normal.background = (Texture2D)tex_backbutton;
			if (GUI.Button(rect_button_back, "", buttonstyle)) {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				state = 2;
				last_state = 2;
				time_start = Time.realtimeSinceStartup;
			}
		} else if (state == 7) {
			drawCoinsPurchase();
		} else if (state == 8) {
			drawProposeUnlock();
		}
		
		// Drawn after every screen so the dim box and modal window sit on top of it.
		showAlerta();
		
		if (show_preview_full) {
			buttonstyle.normal.background = (Texture2D)tex_preview;
			if (GUI.Button(rect_preview, "", buttonstyle)) {
				show_preview_full =false;
			}
			showLabel(rect_preview.xMin+rect_preview.width*.1f, rect_preview.yMin+rect_preview.height*.1f, rect_preview.width*.8f, rect_preview.height*.2f, 24, "New eras, amazing levels and great challenges coming soon to your iPhone or Android!");
		}
		
	}
	
	/// <summary>
	/// Draws mute, share and play controls and, when a banner id is present, the cross-promotion
	/// overlay. During the welcome fade, state 1, a tap on a share or play control skips to the
	/// menu instead of acting.
	/// </summary>
	public void drawMainMenu() {
		buttonstyle.normal.background = (Texture2D)(audio_active == 0?tex_mute:tex_unmute);
		// The inner if binds the following else, so in state 2 the button acts and in any other
		// state it jumps to the menu.
		if (GUI.Button(rect_button_mute, "", buttonstyle)) if (state == 2) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			if (audio_active == 0) audio_active = 1;
			else audio_active = 0;
			// Saved immediately so the mute choice survives a restart. Start reads it back with a
			// default of 1.
			PlayerPrefs.SetInt("GameAudio", audio_active);
			PlayerPrefs.Save();
			if (audio_active == 0) {
				AudioListener.volume = 0.0f;
				AudioListener.pause = true;
			} else {
				AudioListener.volume = 1.0f;
				AudioListener.pause = false;
			}
		}
		
		buttonstyle.normal.background = (Texture2D)tex_facebook;
		if (GUI.Button(rect_button_facebook, "", buttonstyle)) if (state == 2) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			Application.OpenURL("http://www.facebook.com/uplayonline");
		} else {
			last_state = 1;
			state = 2;
			time_start = Time.realtimeSinceStartup;
		}
		buttonstyle.normal.background = (Texture2D)tex_twitter;
		if (GUI.Button(rect_button_twitter, "", buttonstyle)) if (state == 2) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			Application.OpenURL("http://www.twitter.com/uplayonline");
		} else {
			last_state = 1;
			state = 2;
			time_start = Time.realtimeSinceStartup;
		}
		if (GUI.Button(rect_button_gplus, tex_gplus, buttonstyle)) if (state == 2) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			Application.OpenURL("https://plus.google.com/100000000000000000000/posts");
		} else {
			last_state = 1;
			state = 2;
			time_start = Time.realtimeSinceStartup;
		}
		
		// While a banner id is set, the play button, logo and lite controls are not drawn at all,
		// so the banner must be accepted or declined first.
		if (mobileIntegration.id_banner == "") {
			if (GUI.Button(rect_button_play, "", playbuttonstyle) || GUI.Button(rect_logo, "", logostyle)) {
				// A failed licence check sends the player to state 6 instead of the carousel.
				if (checkGenuineVersion()) {
					if (state == 2) {
						AudioSource.PlayClipAtPoint(click_clip, transform.position);
						state = 3;
						last_state = 2;
					} else {
						last_state = 1;
						state = 2;
					}
					time_start = Time.realtimeSinceStartup;
				} else {
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					state = 6;
					last_state = 2;
				}
			}
			
			if (LevelSelection.isLite) {
				GUI.DrawTexture(rect_lite, tex_lite);
				buttonstyle.normal.background = (Texture2D)tex_full_version;
				if (GUI.Button(rect_full_version, "", buttonstyle)) {
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					LevelSelection.goToAppStore();
				}
			}
		}

		// Polls the quit confirmation that Update opened: on the frame after it closes, yes quits
		// and no just stops waiting.
		if (waiting_result && !alerta_visible) {
			if (alerta_result) Application.Quit();
			else waiting_result = false;
		}
		
		if (!alerta_visible && mobileIntegration.id_banner != "") {
			GUI.color = new Color(0,0,0,.75f);
			buttonstyle.normal.background = (Texture2D)tex_renmetra;
			GUI.Box(rect_full, "", buttonstyle);
			GUI.color = new Color(1, 1, 1, 1);
			if (txtBanner != null) GUI.DrawTexture(rectBanner, txtBanner);
			default_anchor = TextAnchor.UpperLeft;
			showLabel(rectTextBanner.x,rectTextBanner.y,rectTextBanner.width,rectTextBanner.height,28,mobileIntegration.titulo+"\n\n"+mobileIntegration.descripcion);
			// rect_ok and rect_no are shared with the alert, so their x positions are moved for
			// the banner buttons and restored right after drawing. The alert layout stays the
			// same.
			float xp = rect_ok.x;
			rect_ok.x = Screen.width*.85f;
			buttonstyle.normal.background = (Texture2D)tex_play;
			if (GUI.Button(rect_ok, "", buttonstyle)) {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				alerta_result = true;
				Application.OpenURL("http://www.studio.example/banner_server.php?id_producto="+mobileIntegration.PRODUCT_ID+"&accion=click&id_banner="+mobileIntegration.id_banner);
				// Clearing the banner id hides the overlay from the next frame on. Both buttons do
				// this; only the play button opens the promoted link.
				mobileIntegration.id_banner = "";
			}
			rect_ok.x = xp;
			
			xp = rect_no.x;
			rect_no.x = Screen.width*.7f;
			buttonstyle.normal.background = (Texture2D)tex_no;
			if (GUI.Button(rect_no, "", buttonstyle)) {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				alerta_result = false;
				mobileIntegration.id_banner = "";
			}
			rect_no.x = xp;
		}
	}
	
	/// <summary>
	/// Lays out era cards left to right, each bw_w wide with bm spacing and centred vertically. In
	/// state 3 it shifts them by the scroll position so the selected page is centred; in other
	/// states it draws them unshifted.
	/// </summary>
	public void drawWorldSelection(float alpha) {
		bw = bw_w;
		// Card height comes from the first era texture's aspect ratio and applies to every card.
		bh = bw*tex_worlds[0].height/tex_worlds[0].width;
		
		if (state == 3) {
			
			if (!scrolling) {
				// Eases toward the snap target once the finger is up: each frame moves deltaTime*5
				// of the remaining gap. At 30 fps that is about a sixth per frame, and it stops
				// within 1 px.
				if (Mathf.Abs(scrollDest - scrollOffset) > 1)
					scrollOffset += Time.deltaTime*50*(scrollDest - scrollOffset)/10;
			}
			
			// Page 0 places card 0's left edge at width/2 - bw/2, which centres it. Negative
			// offsets bring later cards to the centre.
			var offset = new Vector3(scrollOffset+scrollCurrent+Screen.width/2-bw/2, 0, 0);
			GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);
		}
		
		for (var i = 0; i < LevelSelection.LevelCount.Length; i++) {
			// Eras with zero levels are drawn greyed and at 60% alpha, and a tap on one only shows
			// a coming-soon alert.
			if (LevelSelection.LevelCount[i] == 0) GUI.color = new Color(.7f, .7f, .7f, alpha*.6f);
			else GUI.color = new Color(1, 1, 1, alpha);
			
			var rect_temp = new Rect((i*(bm+bw)), (Screen.height-bh)/2, bw, bh);
			buttonstyle.normal.background = (Texture2D)tex_worlds[i];
			if (GUI.Button(rect_temp, "", buttonstyle)) {
				tapjoy.getPoints();
				// A tap counts only when no drag is in progress and the carousel has settled. This
				// stops the release of a swipe from also opening an era.
				if(scrollCurrent == 0 && Mathf.Abs(scrollDest - scrollOffset) < 1) {
					if (LevelSelection.LevelCount[i] > 0) {
						if (isWorldUnlocked(i)) {
							AudioSource.PlayClipAtPoint(click_clip, transform.position);
							currentWorld = i;
							state = 4;
							last_state = 3;
							time_start = Time.realtimeSinceStartup;
						} else {
							AudioSource.PlayClipAtPoint(error_clip, transform.position);
							createAlerta("You must complete the previous era to access this one.");
						}
					} else {
						AudioSource.PlayClipAtPoint(error_clip, transform.position);
						createAlerta("New levels and challenges coming soon in this new era.");
					}
				}
			}
			
			// Eras with a positive LevelsNew count get a badge 30% of the card width in the card's
			// top-left corner.
			if (LevelSelection.LevelsNew[i] > 0) {
				rect_levels.x = rect_temp.x;
				rect_levels.y = rect_temp.y;
				rect_levels.width = rect_temp.width*.3f;
				rect_levels.height = rect_levels.width;
				GUI.DrawTexture(rect_levels, tex_new_levels);
			}
			
			if (!isWorldUnlocked(i)) {
				rect_temp = new Rect(i*(bm+bw)+(bw-bh)/2, (Screen.height-bh)/2, .5f*tex_candau.width*bh/tex_candau.height, .5f*bh);
				GUI.DrawTexture(rect_temp, tex_candau);
			} else if (unlocking_level == i) {
				var current2 = Time.realtimeSinceStartup - time_start;
				if (current2 < 1) {
					GUI.color = new Color(1, 1, 1, (1-current2/1)*alpha);
					rect_temp = new Rect(i*(bm+bw)+(bw-bh)/2, (Screen.height-bh)/2, .5f*tex_candau.width*bh/tex_candau.height, .5f*bh);
					GUI.DrawTexture(rect_temp, tex_candau);
				} else {
					unlocking_level = -1;
				}
			}
		}
		
		// Resets the scroll matrix so the back button stays at its fixed screen position.
		if (state == 3) GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
		GUI.color = new Color(1, 1, 1, alpha);
		buttonstyle.normal.background = (Texture2D)tex_backbutton;
		if (GUI.Button(rect_button_back, "", buttonstyle)) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			state = 2;
			last_state = 3;
			time_start = Time.realtimeSinceStartup;
		}
		
	}
	
	public bool isWorldUnlocked(int num) {
		return true;
	}
	
	/// <summary>
	/// Shows download progress until this era's bundle is loaded. After that it draws a six-column
	/// level grid that applies completion order, star gates and the lite-build lock, and handles
	/// the unlock purchase and the fade into a chosen level.
	/// </summary>
	public void drawLevelSelection() {
		if (assetBundle[currentWorld] == null) {
			OnGUIDownload();
			
			buttonstyle.normal.background = (Texture2D)tex_backbutton;
			if (GUI.Button(rect_button_back, "", buttonstyle)) {
				if (download!=null) download.Dispose();
				download = null;
				
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				state = 3;
				last_state = 4;
				time_start = Time.realtimeSinceStartup;
			}
		} else {
		
		// Recomputed every frame from the stored chain for this era and the device id, so a
		// purchase saved below takes effect on the next frame.
		world_unlocked = EncDec.isWorldChainCorrect(PlayerPrefs.GetString("World"+currentWorld, ""), currentWorld, "WORLD_CHAIN_SECRET", SystemInfo.deviceUniqueIdentifier);
		
		tapjoy.Polling();
		num_coins = tapjoy.tapPoints;
		
		var cw = currentWorld;
		
		levelbuttonstyle.padding.top = (int)(bh*.3f);
		levelbuttonstyle.padding.right = (int)(bw*.2f);
		// Tiles are 15% of the width with 0.5% gaps. bm2 centres six columns and is reused as the
		// top margin; example: width 800 gives bw = 120, bm = 4, bm2 = (800 - 720 - 20) / 2 = 30.
		bw = Screen.width*.15f;
		bh = bw*tex_level_complete.height/tex_level_complete.width;
		bm = Screen.width*.005f;
		bm2 = (Screen.width-6*bw-5*bm)/2;
		int n = 0;
		// selectable says whether the previous level was completed, so the first level is always
		// open. total_stars sums the stars of earlier levels only, because each level is tested
		// before its own stars are added.
		bool selectable = true;
		var total_stars = 0;
		
		for (var i = 0; i < LevelSelection.LevelCount[cw]; i++) {
			rect_level = new Rect((i%6*(bm+bw)) + bm2, (i/6*(bh+bm)) + bm2, bw, bh);
			// A tile is playable when the build is full, when this era is unlocked, or when it is
			// one of the first LevelsUnlocked levels in a lite build. Otherwise it is drawn as a
			// purchase tile.
			if ( (LevelSelection.isLite && i < LevelSelection.LevelsUnlocked[cw]) || !LevelSelection.isLite || world_unlocked ) {
				// Stored completion value: 0 means not completed and any other n means completed
				// with n-1 stars. Example: 4 means three stars.
				n = PlayerPrefs.GetInt("LevelComplete_"+cw+"_"+(i+1),0);
				// An uncompleted level after an uncompleted one is blocked. The grey texture and
				// the needed-stars tag also appear when earlier stars fall short of this level's
				// requirement.
				if (n == 0 && selectable == false) {
					levelbuttonstyle.normal.background = (Texture2D)tex_level_blocked;
					if (total_stars < LevelSelection.LevelStarsNeeded[cw][i]) levelbuttonstyle.normal.background = (Texture2D)tex_level_blocked_grey;
			
					if (GUI.Button(rect_level, "", levelbuttonstyle)) if (!alerta_visible) AudioSource.PlayClipAtPoint(error_clip, transform.position);
					if (LevelSelection.LevelStarsNeeded[cw][i] > 0 && state == 4) {
						rect_star = new Rect(rect_level.xMin+bw*.1f, rect_level.yMax-bw*.15f, bw*.15f, bw*.15f);
						levelbuttonstyle.normal.background = (Texture2D)tex_star;
						GUI.Button(rect_star, "", levelbuttonstyle);
						default_anchor = TextAnchor.MiddleLeft;
						showLabel(rect_level.xMin+bw*.25f, rect_level.yMax-bw*.15f, rect_level.width, bw*.15f, 14, LevelSelection.LevelStarsNeeded[cw][i]+" needed");
					}
				} else {
					levelbuttonstyle.normal.background = (Texture2D)tex_level_complete;
					var tx = ""+(i+1);
					// The previous level is done, but this one is still gated until the earlier
					// levels together have LevelStarsNeeded stars; a tap explains how many are
					// needed.
					if (n== 0 && total_stars < LevelSelection.LevelStarsNeeded[cw][i]) {
						levelbuttonstyle.normal.background = (Texture2D)tex_level_blocked_grey;
						
						if (GUI.Button(rect_level, "", levelbuttonstyle)) {
							AudioSource.PlayClipAtPoint(error_clip, transform.position);
							createAlerta("You need to get "+LevelSelection.LevelStarsNeeded[cw][i]+" stars to access this level.");
						}
						rect_star = new Rect(rect_level.xMin+bw*.1f, rect_level.yMax-bw*.15f, bw*.15f, bw*.15f);
						levelbuttonstyle.normal.background = (Texture2D)tex_star;
						GUI.Button(rect_star, "", levelbuttonstyle);
						default_anchor = TextAnchor.MiddleLeft;
						showLabel(rect_level.xMin+bw*.25f, rect_level.yMax-bw*.15f, rect_level.width, bw*.15f, 14, LevelSelection.LevelStarsNeeded[cw][i]+" needed");
					} else {
						// The tap only records the level and the start time. The scene loads at
						// the end of this method after the fade.
						if (GUI.Button(rect_level, "", levelbuttonstyle)) if (!alerta_visible) {
							AudioSource.PlayClipAtPoint(click_clip, transform.position);
							currentLevel = i+1;
							last_state = 4;
							next_level = i+1;
							next_level_time = Time.realtimeSinceStartup;
						}
						if (state != 3) showLabel(rect_level.xMin+rect_level.width*.02f, rect_level.yMin, rect_level.width*.8f, rect_level.height, 55, tx);
					}
					
					// Draws n-1 stars in a column at the tile's right edge, so a completed level
					// with no stars shows none.
					for (var j = 0; j < n-1; j++) {
						rect_star = new Rect(rect_level.xMax-bw*.4f, rect_level.yMin+bw*.18f*j+bw*.05f, bw*.15f, bw*.15f);
						levelbuttonstyle.normal.background = (Texture2D)tex_star;
						GUI.Button(rect_star, "", levelbuttonstyle);
					}
				}
			} else {
				var color_ = GUI.color;
				GUI.color = new Color(1,1,1,color_.a*.5f);
				levelbuttonstyle.normal.background = (Texture2D)tex_level_blocked;
				if (total_stars < LevelSelection.LevelStarsNeeded[cw][i]) levelbuttonstyle.normal.background = (Texture2D)tex_level_blocked_grey;
			
				if (GUI.Button(rect_level, "", levelbuttonstyle)) if (!alerta_visible) {
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
						// Unlocking requires strictly more coins than the price. With fewer or
						// equal coins the player goes to the coin screen instead. Off mobile a tap
						// opens the store.
						if (num_coins > LevelSelection.era_unlock_price) {
							alerta_buttons = true;
							alerta_waiting = true;
							createAlerta("You have "+num_coins+" coins. Unlocking this era will cost you "+LevelSelection.era_unlock_price+" coins. Are you sure you want to proceed?");
						} else {
							last_state = 4;
							state = 7;
							time_start = Time.realtimeSinceStartup;
						}
					} else LevelSelection.goToAppStore();
				}
				if (LevelSelection.LevelStarsNeeded[cw][i] > 0) {
					rect_star = new Rect(rect_level.xMin+bw*.1f, rect_level.yMax-bw*.15f, bw*.15f, bw*.15f);
					levelbuttonstyle.normal.background = (Texture2D)tex_star;
					GUI.Button(rect_star, "", levelbuttonstyle);
					default_anchor = TextAnchor.MiddleLeft;
					showLabel(rect_level.xMin+bw*.25f, rect_level.yMax-bw*.15f, rect_level.width, bw*.15f, 14, LevelSelection.LevelStarsNeeded[cw][i]+" needed");
				}
				GUI.color = color_;
			}
			
			// Feeds the next tile's checks: a completed level opens the next one and adds its n-1
			// stars to the running total.
			if (n == 0) selectable = false;
			else {
				selectable = true;
				total_stars += (n-1);
			}
		}
		
		if (state == 4) {
			default_anchor = TextAnchor.MiddleRight;
			showLabel(0, Screen.height*.78f, Screen.width*.45f, Screen.height*.2f, 30, "You have "+total_stars);
			rect_star = new Rect(Screen.width*.455f, Screen.height*.841f, bw*.3f, bw*.3f);
			levelbuttonstyle.normal.background = (Texture2D)tex_star;
			GUI.Button(rect_star, "", levelbuttonstyle);
		}
		
		if (!world_unlocked && LevelSelection.isLite) {
			// Acts on the unlock confirmation on the first frame after it closes. Yes stores a
			// fresh chain for this era and deducts the price both remotely and from the local
			// count.
			if (alerta_waiting && !alerta_visible) {
				alerta_waiting = false;
				if (alerta_result) {
					PlayerPrefs.SetString("World"+cw, EncDec.getWorldChain(cw, "WORLD_CHAIN_SECRET", SystemInfo.deviceUniqueIdentifier));
					tapjoy.spendPoints(LevelSelection.era_unlock_price);
					num_coins -= LevelSelection.era_unlock_price;
				}
			}
			levelbuttonstyle.normal.background = (Texture2D)tex_unlock;
			if (GUI.Button(new Rect(Screen.width*.6f,Screen.height*.8f,Screen.width*.34f, Screen.width*.34f*tex_unlock.height/tex_unlock.width), "", levelbuttonstyle)) {
				if (num_coins > LevelSelection.era_unlock_price) {
					alerta_buttons = true;
					alerta_waiting = true;
					createAlerta("You have "+num_coins+" coins. Unlocking this era will cost you "+LevelSelection.era_unlock_price+" coins. Are you sure you want to proceed?");
				} else {
					AudioSource.PlayClipAtPoint(click_clip, transform.position);
					last_state = 4;
					state = 7;
					time_start = Time.realtimeSinceStartup;
				}
			}
		}
		
		buttonstyle.normal.background = (Texture2D)tex_backbutton;
		if (GUI.Button(rect_button_back, "", buttonstyle)) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			state = 3;
			last_state = 4;
			time_start = Time.realtimeSinceStartup;
		}
		
		// Darkens to black over one second using the splash texture as a fill. Level 1 of an era
		// loads the era's intro scene and later levels load through loadLevel.
		if (next_level > 0) {
			float current3 = Time.realtimeSinceStartup-next_level_time;
			if (current3 < 1) GUI.color = new Color(0,0,0,(current3));
			else {
				GUI.color = new Color(0,0,0,1);
				if (currentLevel==1) Application.LoadLevel(LevelSelection.LevelPath[currentWorld]+"intro");
				else loadLevel();
			}
			buttonstyle.normal.background = (Texture2D)tex_renmetra;
			GUI.Button(rect_renmetra, "", buttonstyle);
		}
		
		}
	}
	
	/// <summary>
	/// Draws white word-wrapped text with a dark shadow. The font size scales with fs and screen
	/// width: t = fs/120 * width/800, so fs = 24 at 1600 px wide gives t = 0.4. The rect is divided
	/// by t and the GUI matrix scaled by t, so text lands at the given screen position at a scaled
	/// size.
	/// </summary>
	public static void showLabel(float x, float y, float w, float h, float fs, string text) {
		GUIStyle style = null;
		style = new GUIStyle();
		style.font = Resources.Load("Fonts/GLAWB") as Font;
		style.normal.textColor = Color.white;
		style.alignment = default_anchor;
		style.wordWrap = true;
		float t = fs/120.0f * ((Screen.width + 0.0f) / 800.0f);
		Rect rect = new Rect(x/t, y/t, w/t, h/t);
		Matrix4x4 matrixBackup = GUI.matrix;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * t);
		// The shadow sits 0.2% of screen width down and right in screen pixels, 3.2 px at 1600
		// wide. It is drawn first so the white text covers it.
		float aq = 0.002f/t;
		style.normal.textColor = new Color(.1f,.1f,.1f,.7f);
		rect.x = rect.x+Screen.width*aq;
		rect.y = rect.y+Screen.width*aq;
		GUI.Label(rect,text,style);
		style.normal.textColor = Color.white;
		rect.x = rect.x-Screen.width*aq;
		rect.y = rect.y-Screen.width*aq;
		GUI.Label(rect,text,style);
		// Restores the caller's matrix and resets the anchor, so alignment changes never carry
		// over to the next label.
		GUI.matrix = matrixBackup;
		default_anchor = TextAnchor.MiddleCenter;
	}
	
	/// <summary>
	/// Builds the scene name from the era path and the two-digit level number mapped through
	/// LevelNumbers; example: mapped number 7 gives path + "07". currentLevel is 1-based here.
	/// </summary>
	public static void loadLevel() {
		
		var s = "";
		var n = LevelSelection.LevelNumbers[currentWorld][currentLevel-1];
		if (n < 10) s += "0";
		s += n;
		Application.LoadLevel(LevelSelection.LevelPath[currentWorld]+s);
	}
	
	/// <summary>
	/// Sums n-1 over every completed level in the current era, using the same stored values as the
	/// level grid.
	/// </summary>
	public static int countEarnedStars() {
		var n = 0;
		int n2;
		for (var i = 0; i < LevelSelection.LevelCount[currentWorld]; i++) {
			n2 = PlayerPrefs.GetInt("LevelComplete_"+currentWorld+"_"+(i+1),0);
			if (n2 > 0) n += (n2-1);
		}
		return n;
	}
	
	/// <summary>
	/// Picks what follows a level. Past the era's last level, or past the free levels in a locked
	/// lite era, it sets the static menu state and loads scene 0. Otherwise it advances
	/// currentLevel and loads the next level, or returns to scene 0 if the star gate is not yet
	/// met.
	/// </summary>
	public static void loadNextLevel() {
		if (currentLevel >= LevelSelection.LevelCount[currentWorld] || (LevelSelection.isLite && !world_unlocked && currentLevel >= LevelSelection.LevelsUnlocked[currentWorld])) {
			// A lite build that ran out of free levels reopens on the unlock offer, state 8.
			if (LevelSelection.isLite && !world_unlocked && currentLevel >= LevelSelection.LevelsUnlocked[currentWorld]) {
				state = 8;
				last_state = 8;
			} else {
				state = 3;
				last_state = 3;
				// When a next era exists: if it has no levels the menu shows the end-of-content
				// screen. Otherwise the carousel starts on the finished era, eases to the next one
				// and plays its padlock fade. On the last era the menu just opens on the carousel.
				if (currentWorld < LevelSelection.LevelCount.Length-1) {
					if (LevelSelection.LevelCount[currentWorld+1] == 0) {
						state = 5;
						last_state = 5;
					} else {
						scrollOffset = -currentWorld*(bw_w+bm);
						scrollCurrent = -currentWorld*(bw_w+bm);
						currentWorld++;
						scrollDest = -currentWorld*(bw_w+bm);
						unlocking_level = currentWorld;
						time_start = Time.realtimeSinceStartup;
					}
				}
			}
			Application.LoadLevel(0);
		} else {
			currentLevel++;
			var n = countEarnedStars();
			if (LevelSelection.LevelStarsNeeded[currentWorld][currentLevel-1] > n) Application.LoadLevel(0);
			else loadLevel();
		}
		
	}
	
	/// <summary>
	/// Returns true without a check for lite and Amazon builds and for platforms other than Android
	/// and iPhone.
	/// </summary>
	public static bool checkGenuineVersion() {
		
		if (LevelSelection.isLite || LevelSelection.isAmazon) return true;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer) return checkGenuineVersionAndroid();
		
		if (Application.platform == RuntimePlatform.Android) return checkGenuineVersionAndroid();
		
		return true;
	}
	
	/// <summary>
	/// Checks the licence at most every 20 days. The first run only records the time and passes.
	/// Later runs pass until the gap goes over the limit, then query iPhoneUtils and save a new
	/// time only on success.
	/// </summary>
	public static bool checkGenuineVersionAndroid() {
		long currentTime = System.DateTime.Now.ToFileTime();
		var s = PlayerPrefs.GetString("LastLicenseCheck", "");
		var s2 = false;
		var b = false;
		if (s == "") {
			PlayerPrefs.SetString("LastLicenseCheck", ""+currentTime);
			PlayerPrefs.Save();
			s2 = false;
		} else {
			long lastSaved = long.Parse(s);
			long fileT = (currentTime-lastSaved);
			// ToFileTime counts 100-nanosecond ticks, so the limit is 20 days × 86400 s × 10^7
			// ticks = 1.728 × 10^13.
			long limit = (20L*24L*60L*60L*10L*1000L*1000L);
			if (fileT > limit) s2 = true;
		}
		
		if (s2) {
			if (!iPhoneUtils.isApplicationGenuineAvailable) b = false;
			else if (!iPhoneUtils.isApplicationGenuine) b = false;
			else b = true;
			if (b) {
				PlayerPrefs.SetString("LastLicenseCheck", ""+currentTime);
				PlayerPrefs.Save();
				return true;
			} else return false;
		} else return true;
	}
	
	/// <summary>
	/// Shows the coin balance, refreshed every frame, with a button that opens the offer wall to
	/// earn coins. Back returns to the level grid.
	/// </summary>
	public void drawCoinsPurchase() {
		tapjoy.Polling();
		num_coins = tapjoy.tapPoints;
		
		default_anchor = TextAnchor.UpperCenter;
		showLabel(Screen.width*.22f, Screen.height*.2f, Screen.width*.5f, Screen.height*.2f, 30, "You have "+num_coins);
		rect_star = new Rect(Screen.width*.57f, Screen.height*.2f, bw*.4f, bw*.4f);
		levelbuttonstyle.normal.background = (Texture2D)tex_coins;
		GUI.Button(rect_star, "", levelbuttonstyle);
		default_anchor = TextAnchor.UpperCenter;
		showLabel(Screen.width*0.2f, Screen.height*.4f, Screen.width*.6f, Screen.height*.3f, 20, "You need "+LevelSelection.era_unlock_price+" coins to unlock all levels in this era and remove ads. Tap the button to get free coins:");
		
		tex_get_free = Resources.Load("Buttons/get_free") as Texture;
		levelbuttonstyle.normal.background = (Texture2D)tex_get_free;
		if (GUI.Button(new Rect(Screen.width*.25f,Screen.height*.56f,Screen.width*.5f, Screen.width*.5f*tex_get_free.height/tex_get_free.width), "", levelbuttonstyle)) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			tapjoy.showOffers();
		}
		
		buttonstyle.normal.background = (Texture2D)tex_backbutton;
		if (GUI.Button(rect_button_back, "", buttonstyle)) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			state = 4;
			last_state = 7;
			time_start = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// Offers to unlock the era after the free levels run out. Unlock follows the same coin rule as
	/// the grid. Back and play both move the carousel on to the next era with its padlock fade.
	/// </summary>
	public void drawProposeUnlock() {
		if (Application.platform == RuntimePlatform.Android) {
			tapjoy.Polling();
			num_coins = tapjoy.tapPoints;
		}
		
		default_anchor = TextAnchor.UpperCenter;
		showLabel(Screen.width*.22f, Screen.height*.2f, Screen.width*.5f, Screen.height*.2f, 30, "You have "+num_coins);
		rect_star = new Rect(Screen.width*.57f, Screen.height*.2f, bw*.4f, bw*.4f);
		levelbuttonstyle.normal.background = (Texture2D)tex_coins;
		GUI.Button(rect_star, "", levelbuttonstyle);
		default_anchor = TextAnchor.UpperCenter;
		showLabel(Screen.width*.2f, Screen.height*.4f, Screen.width*.6f, Screen.height*.3f, 20, "You can unlock all levels and remove ads for free earning "+LevelSelection.era_unlock_price+" coins. To do it just tap unlock era and follow instructions.");
		
		levelbuttonstyle.normal.background = (Texture2D)tex_unlock;
		if (GUI.Button(new Rect(Screen.width*.25f,Screen.height*.56f,Screen.width*.5f, Screen.width*.5f*tex_unlock.height/tex_unlock.width), "", levelbuttonstyle)) {
			if (num_coins > LevelSelection.era_unlock_price) {
				alerta_buttons = true;
				alerta_waiting = true;
				createAlerta("You have "+num_coins+" coins. Unlocking this era will cost you "+LevelSelection.era_unlock_price+" coins. Are you sure you want to proceed?");
			} else {
				AudioSource.PlayClipAtPoint(click_clip, transform.position);
				last_state = 4;
				state = 7;
				time_start = Time.realtimeSinceStartup;
			}
		}
		
		buttonstyle.normal.background = (Texture2D)tex_backbutton;
		if (GUI.Button(rect_button_back, "", buttonstyle)) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			time_start = Time.realtimeSinceStartup;
			state = 3;
			last_state = 3;
			scrollOffset = -currentWorld*(bw_w+bm);
			scrollCurrent = -currentWorld*(bw_w+bm);
			currentWorld++;
			scrollDest = -currentWorld*(bw_w+bm);
			unlocking_level = currentWorld;
		}
		
		var bw2 = Screen.width*.1f;
		var bm2 = Screen.height*.05f;
		var rbb2 = new Rect(Screen.width-bm2-bw2,Screen.height-bm2-bw2,bw2,bw2);
		buttonstyle.normal.background = (Texture2D)tex_play;
		if (GUI.Button(rbb2, "", buttonstyle)) {
			AudioSource.PlayClipAtPoint(click_clip, transform.position);
			time_start = Time.realtimeSinceStartup;
			state = 3;
			last_state = 3;
			scrollOffset = -currentWorld*(bw_w+bm);
			scrollCurrent = -currentWorld*(bw_w+bm);
			currentWorld++;
			scrollDest = -currentWorld*(bw_w+bm);
			unlocking_level = currentWorld;
		}
	}
	
	/// <summary>
	/// Downloads or loads from cache the current era's bundle, then stores it in the static array
	/// and saves the bytes when they were not cached. On error the download object is kept so
	/// OnGUIDownload can show the error.
	/// </summary>
	public IEnumerator StartDownload()
	{
		var file = LevelSelection.getEraFilename(currentWorld);
		
		isAssetCached = mobileIntegration.persistentDownloadExists(file, LevelSelection.buildNumber);
		
		var url = mobileIntegration.getAssetDownloadURL(file, isAssetCached, LevelSelection.buildNumber);
		
		download = new WWW(url);
		
		// Wait until the bundle has been downloaded!
		yield return download;
		// The back button or back key may have disposed and cleared the download while it was
		// waiting, and in that case the coroutine stops here.
		if (download == null) yield break;
		
		if (download.error == null)	{
			assetBundle[currentWorld] = download.assetBundle;
			if (!isAssetCached) mobileIntegration.savePersistentAsset(file, download.bytes, LevelSelection.buildNumber);
			download.Dispose();
			download = null;
		}
	}
	
	/// <summary>
	/// Will draw information about the downloaded amount
	/// </summary>
	public void OnGUIDownload () {
		// Called every frame while the bundle is missing. A null download starts the coroutine,
		// which sets download on its first step, so only one download runs. A successful download
		// clears it only after the bundle is stored, so this is not called again.
		if (download==null) {
			StartCoroutine(StartDownload());
		} else {
			int prct = (int) (download.progress*100);
			if (download.error == null) {
				if (!isAssetCached) {
					if (prct < 100) showLabel(Screen.width*.2f,Screen.height*.4f,Screen.width*.6f,Screen.height*.2f,42,"Downloading "+prct+"%");
					else showLabel(Screen.width*.2f,Screen.height*.4f,Screen.width*.6f,Screen.height*.2f,42,"Done! Wait a moment please...");
				} else {
					showLabel(Screen.width*.2f,Screen.height*.4f,Screen.width*.6f,Screen.height*.2f,42,"Loading. Wait a moment please...");
				}
			} else {
				showLabel(Screen.width*.2f,Screen.height*.4f,Screen.width*.6f,Screen.height*.2f,42,"Some error ocurred while downloading.");
			}
		}
	}
	
}
