// The scenes' data, as a Unity scene file would hold it: objects, components and field values, and
// nothing of the game's logic. Tests build their scenes with these builders too.
using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Program.Main starts the game with MainMenu, and its load command passes its word to
		/// SceneManager.LoadScene, so a builder is reached only through the exact string that
		/// Register pairs with it.
		/// </summary>
		public const string MainMenu = "MainMenuScene", Map = "MapScene", Level = "Level1";

		/// <summary>
		/// Program.Main calls this before Host.Start, so the main menu's builder is registered when
		/// the first scene is loaded; the cursor loop adds one 32x32 texture for each CURSOR_TYPE
		/// value, named by that value.
		/// </summary>
		public static void Register()
		{
			// The builder method itself is handed over and not run here; each builder makes the
			// whole scene from nothing, starting with its own camera.
			Host.RegisterScene(MainMenu, MainMenuScene);
			Host.RegisterScene(Map, MapScene);
			Host.RegisterScene(Level, LevelScene);
			// the game's cursors, in Resources: a blank texture a CURSOR_TYPE
			foreach (CURSOR_TYPE cursor in Enum.GetValues<CURSOR_TYPE>())
				Host.AddResource(cursor.ToString(), new Texture2D(32, 32) { name = cursor.ToString() });
		}

		// ---------- building blocks ----------

		public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, params Type[] components)
		{
			// The given component types are added as the object is made; z is always 0, which
			// Camera then overrides.
			GameObject g = new GameObject(name, components);
			// With worldPositionStays false the object keeps its local values, so the x and y set
			// next are measured from the parent, not from the world origin.
			if (parent != null) g.transform.SetParent(parent, false);
			g.transform.localPosition = new Vector3(x, y, 0);
			return g;
		}

		/// A sprite on a texture of its own; a 1x1 texture marks a hidden resource.
		public static Sprite MakeSprite(string name, int width = 64, int height = 64)
		{
			// The rect covers the whole texture, the pivot is its centre and 100 pixels make one
			// unit, so the default 64x64 sprite is 0.64 units square.
			Sprite s = Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
			// The sprite's own name is set because Program.Show prints sprite names, and CDialog
			// builds a speaker's text key from a sprite's name.
			s.name = name;
			return s;
		}

		static GameObject Picture(string name, Transform parent, float x, float y, Sprite sprite)
		{
			GameObject g = Obj(name, parent, x, y);
			// A SpriteRenderer, not a UI Image, so Program.Show prints this sprite in parentheses.
			g.AddComponent<SpriteRenderer>().sprite = sprite;
			return g;
		}

		static void Camera()
		{
			GameObject camera = Obj("Main Camera", null, 0, 0, typeof(Camera));
			// The MainCamera tag is what Camera.main looks for; z -10 puts the camera in front of
			// every object Obj places at z 0.
			camera.tag = "MainCamera";
			camera.transform.localPosition = new Vector3(0, 0, -10);
		}

		/// <summary>
		/// The sample count is seconds times 44100, truncated: Clip("main_menu", 120) gives 5292000
		/// samples in each of its 2 channels, not streamed.
		/// </summary>
		public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);

		static GameObject UI(string name, Transform parent, float x, float y, params Type[] components)
		{
			GameObject g = Obj(name, parent, x, y, components);
			// Components such as Image or Canvas bring a RectTransform with them, so one is added
			// only when the object still has a plain Transform; the UI components need it.
			if (!(g.transform is RectTransform)) g.AddComponent<RectTransform>();
			return g;
		}

		static Text Label(string name, Transform parent, float x, float y, string text)
		{
			// No font is set here; MapScene sets one on its title.
			Text t = UI(name, parent, x, y).AddComponent<Text>();
			t.text = text;
			return t;
		}

		static Button Button(string name, Transform parent, float x, float y, string label, params UnityAction[] onClick)
		{
			// The Image comes with the object before the Button; the caption is a child named Text
			// at the button's centre.
			GameObject g = UI(name, parent, x, y, typeof(Image));
			Button b = g.AddComponent<Button>();
			Label("Text", g.transform, 0, 0, label);
			// Listeners are added, and later invoked, in the order given, so DeletePanel's
			// Yes_button runs delete.Close before control.deleteActivePlayer.
			foreach (UnityAction call in onClick) b.onClick.AddListener(call);
			return b;
		}

		static Toggle Toggle(string name, Transform parent, float x, float y, string label, ToggleGroup group = null)
		{
			// A null group leaves the toggle on its own; toggles sharing a group let at most one
			// of them be on.
			Toggle t = UI(name, parent, x, y, typeof(Image)).AddComponent<Toggle>();
			t.group = group;
			Label("Label", t.transform, 0.5f, 0, label);
			return t;
		}

		static Slider Slider(string name, Transform parent, float x, float y)
		{
			// The slider has no fill or handle children; its default range is 0 to 1, and
			// Program's slide command sets its value directly.
			Slider s = UI(name, parent, x, y).AddComponent<Slider>();
			return s;
		}

		/// A panel: its Parent is the panel that its Close gives the buttons back to.
		static Panel Panel(string name, Transform parent, Panel parentPanel, bool active = false)
		{
			// A null parentPanel makes the panel its own Parent; the field is set by its name
			// through Host.Set.
			GameObject g = UI(name, parent, 0, 0, typeof(Image));
			Panel p = g.AddComponent<Panel>();
			Host.Set(p, "Parent", parentPanel ?? p);
			// Panels start inactive unless active is passed, so only MainMenu and Players show
			// when the menu loads.
			g.SetActive(active);
			return p;
		}

		// ---------- scenes ----------

		/// The objects kept across scenes: the sound manager, the texts, the scene manager, the screen.
		static void KeptObjects()
		{
			GameObject sound = Obj("SoundManager", null, 0, 0, typeof(AudioSource));
			CSoundManager manager = sound.AddComponent<CSoundManager>();
			// The music clips are set by field name; levelsSounds below is public and is assigned
			// directly.
			Host.Set(manager, "main_menu", Clip("main_menu", 120));
			Host.Set(manager, "map", Clip("map", 120));
			Host.Set(manager, "cartoon_soft", Clip("cartoon_soft", 60));
			Host.Set(manager, "cartoon_hard", Clip("cartoon_hard", 60));
			Host.Set(manager, "buttonClickClip", Clip("click", 0.2f));
			// Six clips in pairs, each level track followed by its ambient clip.
			manager.levelsSounds = new List<AudioClip>
			{
				Clip("level_common", 90), Clip("level_common_ambient", 30), Clip("level_time", 90),
				Clip("level_time_ambient", 30), Clip("level_collect", 90), Clip("level_collect_ambient", 30),
			};
			Obj("TextReplaceController").AddComponent<TextReplaceController>();
			Obj("SceneManager").AddComponent<CSceneManager>();
			Obj("ScreenResolution").AddComponent<CScreenResolutionController>();
		}

		public static void MainMenuScene()
		{
			Camera();
			KeptObjects();
			Transform canvas = UI("Canvas", null, 0, 0, typeof(Canvas)).transform;
			// MenuRoot has no parent panel, so it is its own Parent, and it stays inactive.
			Panel root = Panel("MenuRoot", canvas, null);

			// the main menu
			Panel main = Panel("MainMenu", canvas, root, true);
			CMainMenuScene menu = main.gameObject.AddComponent<CMainMenuScene>();
			// The welcome text starts empty; NewPlayerControl gets the same Text as
			// playerNameOnButton.
			menu.playerName = Label("Welcome_text", main.transform, 0, 3.5f, string.Empty);

			// the players
			Panel players = Panel("Players", canvas, main, true);
			NewPlayerControl control = players.gameObject.AddComponent<NewPlayerControl>();
			// A size of 4 by 3.5 with offset 0.75 spans y from -1 to 2.5, covering the six name
			// rows placed at 2, 1.5, 1, 0.5, 0 and -0.5.
			BoxCollider2D rows = players.gameObject.AddComponent<BoxCollider2D>(); // over the names
			rows.size = new Vector2(4, 3.5f);
			rows.offset = new Vector2(0, 0.75f);
			control.main = menu;
			control.playerNameOnButton = menu.playerName;
			for (int i = 0; i < 6; i++) control.textFields.Add(Label("Name" + i, players.transform, 0, 2 - i * 0.5f, string.Empty));
			ToggleGroup difficulty = UI("Difficulty", players.transform, 3, 1).AddComponent<ToggleGroup>();
			control.modeButtons.Add(Toggle("Normal", difficulty.transform, 0, 0, "%Normal%", difficulty));
			control.modeButtons.Add(Toggle("Hard", difficulty.transform, 0, -0.5f, "%Hard%", difficulty));
			// Each listener ignores the new value and passes its toggle's index, so it runs both
			// when its toggle turns on and when it turns off.
			control.modeButtons[0].onValueChanged.AddListener(on => control.reSetDifficulty(0));
			control.modeButtons[1].onValueChanged.AddListener(on => control.reSetDifficulty(1));

			Panel create = Panel("CreatePanel", canvas, players);
			Label("Title", create.transform, 0, 1, "%EnterName%");
			control.inputField = UI("InputField", create.transform, 0, 0, typeof(Image)).AddComponent<InputField>();
			// Every change to the text, typed or set, calls OnTextChange; Program's type command
			// goes through Host.TypeText.
			control.inputField.onValueChanged.AddListener(text => control.OnTextChange());
			control.createPanelOkButton = Button("OK_button", create.transform, -1, -1, "%OK%", control.createNewPlayer);
			// Cancel does not close the panel through Panel.Close but through
			// activateCreatePanel(false).
			control.createPanelCanselButton = Button("Cancel_button", create.transform, 1, -1, "%Cancel%", () => control.activateCreatePanel(false));
			control.createPanel = create;

			Panel delete = Panel("DeletePanel", canvas, players);
			Label("Question", delete.transform, 0, 1, "%DeleteQuestion%");
			Button("Yes_button", delete.transform, -1, -1, "%Yes%", delete.Close, control.deleteActivePlayer);
			Button("No_button", delete.transform, 1, -1, "%No%", delete.Close);
			control.deletePanel = delete;

			Panel message = Panel("MessagePanel", canvas, players);
			control.messageField = Label("Message", message.transform, 0, 1, string.Empty);
			// The message's OK closes the message first, then may open the create panel again.
			Button("OK_button", message.transform, 0, -1, "%OK%", message.Close, control.activateCreatePanelIfNeeded);
			control.mesagePanel = message;

			Button("Create_button", players.transform, -3, -1.5f, "%Create%", () => control.activateCreatePanel(true));
			// Delete only opens the question; the player is deleted by Yes_button.
			Button("Delete_button", players.transform, -1, -1.5f, "%Delete%", delete.Open);
			Button("Select_button", players.transform, 1, -1.5f, "%Select%", () => control.selectActivePlayer(true));
			Button("Cancel_button", players.transform, 3, -1.5f, "%Cancel%", control.closePanel);

			// playing: the game mode and the locked collection
			Panel mode = Panel("GameModePanel", canvas, main);
			Label("Title", mode.transform, 0, 1, "%GameMode%");
			// Both mode buttons close the mode panel before moving to the map; Select_button is
			// built but hidden.
			Button("Standart_button", mode.transform, -1, 0, "%Standard%", mode.Close, menu.moveToMapSceneStandart);
			Button("Collection_button", mode.transform, 1, 0, "%Collection%", mode.Close, menu.moveToMapSceneCollection);
			Button("Select_button", mode.transform, 0, -1, "%OK%", mode.Close).gameObject.SetActive(false);
			// The menu receives its mode and collection panels by field name.
			Host.Set(menu, "game_mode_panel", mode);
			Panel closed = Panel("CollectionClosedPanel", canvas, main);
			Label("Text", closed.transform, 0, 1, "%CollectionClosed%");
			Button("OK_button", closed.transform, 0, -1, "%OK%", closed.Close);
			Host.Set(menu, "collection_close_panel", closed);

			// the settings
			Panel settings = Panel("Settings", canvas, main);
			SettingsPanelControl options = settings.gameObject.AddComponent<SettingsPanelControl>();
			AudioSource sample = settings.gameObject.AddComponent<AudioSource>();
			sample.clip = Clip("sample", 1);
			// playOnAwake false keeps the one-second sample silent until it is played.
			sample.playOnAwake = false;
			options.soundSlider = Slider("Sound", settings.transform, 0, 2);
			options.musicSlider = Slider("Music", settings.transform, 0, 1.5f);
			options.cursorButton = Toggle("Cursor", settings.transform, 0, 1, "%SystemCursor%");
			options.full_screen_button = Toggle("FullScreen", settings.transform, 0, 0.5f, "%FullScreen%");
			options.hints_button = Toggle("Hints", settings.transform, 0, 0, "%Hints%");
			// Both sliders and the cursor and hints toggles call applySettings on every change;
			// the full-screen toggle calls changeVideoMode instead.
			options.soundSlider.onValueChanged.AddListener(value => options.applySettings());
			options.musicSlider.onValueChanged.AddListener(value => options.applySettings());
			options.cursorButton.onValueChanged.AddListener(on => options.applySettings());
			options.hints_button.onValueChanged.AddListener(on => options.applySettings());
			options.full_screen_button.onValueChanged.AddListener(on => options.changeVideoMode());
			Button("Sample_button", settings.transform, -1, -1, "%Sample%", options.playExampleSound);
			// Settings are saved before the panel closes.
			Button("OK_button", settings.transform, 1, -1, "%OK%", options.saveSettings, settings.Close);
			// The warning sits on the canvas, not inside Settings, with Settings as its Parent,
			// and starts hidden.
			options.warningPanel = Panel("WarningPanel", canvas, settings);
			Label("Text", options.warningPanel.transform, 0, 0, "%WindowedWarning%");

			// the extras: the soundtrack
			Panel extras = Panel("Extras", canvas, main);
			CMusicPanelController music = extras.gameObject.AddComponent<CMusicPanelController>();
			music.playSprite = MakeSprite("play");
			music.stopSprite = MakeSprite("stop");
			music.AudioClips = new[] { Clip("track_0", 100), Clip("track_1", 100), Clip("track_2", 100), Clip("track_3", 100) };
			music.SaveText = Label("SaveText", extras.transform, 0, -2, string.Empty).gameObject;
			// image and save are declared inside the loop body, so each iteration's lambdas
			// capture that row's own objects; the rows lie at y 1.5, 1 and 0.5.
			for (int i = 1; i <= 3; i++)
			{
				Image image = UI("Image_" + i, extras.transform, -1, 2 - i * 0.5f, typeof(Image)).GetComponent<Image>();
				image.sprite = music.playSprite;
				image.gameObject.AddComponent<Button>().onClick.AddListener(() => music.playBottonClick(image));
				Button save = Button("Track_" + i, extras.transform, 1, 2 - i * 0.5f, "%Save%");
				save.onClick.AddListener(() => music.copyFile(save));
			}
			Button("Folder_button", extras.transform, -1, -1, "%OpenFolder%", music.goToFolder);
			Button("Back_button", extras.transform, 1, -1, "%Back%", extras.Close);

			// the main menu's buttons
			Button("Play_button", main.transform, 0, 2, "%Play%", menu.moveToMapSceneStandart);
			Button("ColectionEdition_button", main.transform, 0, 1.5f, "%Collection%", menu.moveToMapSceneCollection);
			Button("Extras_button", main.transform, 0, 1, "%Extras%", extras.Open);
			// AwardsPanel runs while this button is being made, so the awards panel exists before
			// it, and its Open becomes the listener.
			Button("Achivments_button", main.transform, 0, 0.5f, "%Achievements%", AwardsPanel(canvas, main).Open);
			Button("Players_button", main.transform, 0, 0, "%Players%", players.Open);
			Button("Settings_button", main.transform, 0, -0.5f, "%Settings%", settings.Open);
			Button("Quit_button", main.transform, 0, -1, "%Quit%", menu.quitGame);
			Label("Copyright", canvas, 0, -4, "%copyright_text%");
		}

		/// <summary>
		/// Unlike MainMenuScene, this builder makes no sound manager, text controller, scene
		/// manager or screen object of its own.
		/// </summary>
		public static void MapScene()
		{
			Camera();
			Transform canvas = UI("Canvas", null, 0, 0, typeof(Canvas)).transform;
			Label("Title", canvas, 0, 3, "%Map%").font = new Font("Sunday-Regular");
			MapBooks(canvas);
			MapDecorations();
		}
	}
}
