/*
 * Main menu controller that shows three menu buttons only in collector mode and puts the profile
 * name into the welcome text. Escape closes the current panel. Both play buttons set a starting
 * level and then call moveToMapScene, which loads the map only while the game-mode panel's parent
 * is the current panel and the first-play check has already been passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
public class CMainMenuScene : MonoBehaviour 
{
	public Text playerName;

	private bool first_play_press = false;

	[SerializeField]
	private Panel collection_close_panel;
	[SerializeField]
	private Panel game_mode_panel;

	// Use this for initialization
	void Start () 
	{
		bool isCollectorMode = GameController.isCollectorMode;

		GameObject.Find("ColectionEdition_button").SetActive(isCollectorMode);
		GameObject.Find("Extras_button").SetActive(isCollectorMode);
		GameObject.Find("Achivments_button").SetActive(isCollectorMode);

		reloadPlayerName();
	}


	void reloadPlayerName()
	{
		string player_name = CProfileManager.getCurrentProfileName();
		playerName.text = TextReplaceController.getTextWithParameter<string>("MainMenu_WelcomeTxt", player_name);
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Panel.CloseCurentPanel();
		}
	}

	public void quitGame()
	{
		Application.Quit();
	}

	public void moveToMapSceneCollection()
	{
		int medalForLastLevel = CProfileManager.getProperty("level48_medal");
		// The collection stays locked until the profile has a positive level-48 medal, unless the
		// gameplay cheats flag is set.
		if (medalForLastLevel <= 0 && !GameController.isGamePlayCheats)
		{ 
			collection_close_panel.Open();
			return;
		}
		// A level number of 1001 makes CLevelsConfig use the collector tables at index 1.
		GameController.Current_level_number = 1001;
		moveToMapScene();
	}

	public void moveToMapSceneStandart()
	{
		GameController.Current_level_number = 1;
		moveToMapScene();
	}

	public void moveToMapScene()
	{
		if (!game_mode_panel.GetParent().isCurent) return;

		if (!isMapPresetGood()) return;

		CSceneManager.Instance.moveToScene("MapScene");
	}

	private bool isMapPresetGood()
	{
		if (CProfileManager.getCommonProperty("first_play_press") != 0)
		{
		    return true;
		}
		first_play_press = true;
		CProfileManager.setCommonProperty("first_play_press", 1);
		CProfileManager.saveProfile();

		foreach (Button _but in game_mode_panel.GetComponentsInChildren<Button>())
		{
		    // Each button is toggled, not set, so the result depends on its earlier state.
		    _but.interactable = !_but.interactable;
		}
		CommonIncludes.getChildGameObject(game_mode_panel.gameObject, "Select_button").SetActive(true);

		game_mode_panel.Open();
		// Returning false stops this first press from loading the map; the next press finds the
		// saved flag and goes through.
		return false;
	}

	public void moveToAllCartoonScene()
	{
		CSceneManager.Instance.moveToScene("AllCartoon");
	}
}
}
