/*
 * Drives the main menu scene: creating, selecting and deleting players, damaged profiles,
 * difficulty per player, settings, Escape handling and the way into the map. A profile is an XML
 * file under DataPath, and its name is listed in PlayerPrefs as PlayerName0 and up. Many tests
 * check both, then call Restart to prove what was saved. With no player yet the scene opens on the
 * create panel, which is why a test that starts the menu can type a name straight away.
 */
using System.IO;
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class MainMenuTests
	{
		/// <summary>
		/// Prefix of the create panel's children.
		/// </summary>
		const string Create = "Canvas/CreatePanel/";

		/// <summary>
		/// Creates one more profile through the players panel; afterwards the new profile is
		/// current, as its default music volume and difficulty show.
		/// </summary>
		static void AnotherPlayer(string name)
		{
			Do("press Canvas/MainMenu/Players_button");
			Do("press Canvas/Players/Create_button");
			Do("type " + Create + "InputField " + name);
			Do("press " + Create + "OK_button");
		}

		/// <summary>
		/// Uses activeInHierarchy, so a panel under an inactive parent counts as hidden.
		/// </summary>
		static bool Active(string path) => Program.Find(path).activeInHierarchy;

		[Fact]
		public void CreateAPlayer()
		{
			Start(Scenes.MainMenu);
			Button ok = Get<Button>(Create + "OK_button");
			// OK stays disabled until the field holds a usable name; the space and the punctuation
			// are dropped as they are typed, so Ann 1! becomes Ann1.
			Assert.False(ok.interactable);
			Do("type " + Create + "InputField Ann 1!");
			Assert.Equal("Ann1", Get<InputField>(Create + "InputField").text);
			Assert.True(ok.interactable);
			Do("press " + Create + "OK_button");

			Assert.True(File.Exists(Path.Combine(DataPath, "Ann1.xml")));
			Assert.Equal("Ann1", PlayerPrefs.GetString("PlayerName0"));
			Assert.Equal("Ann1", CProfileManager.getCurrentProfileName());
			Assert.Equal("Welcome, Ann1!", Get<Text>("Canvas/MainMenu/Welcome_text").text);

			// A name that differs only in case from an existing one disables OK.
			Do("press Canvas/MainMenu/Players_button");
			Do("press Canvas/Players/Create_button");
			Do("type " + Create + "InputField aNN1");
			Assert.False(ok.interactable);
		}

		[Fact]
		public void AtMostSixPlayers()
		{
			FirstPlayer("P0");
			// Six profiles fill slots 0 to 5 and disable Create.
			for (int i = 1; i < 6; i++) AnotherPlayer("P" + i);
			Assert.Equal("P5", PlayerPrefs.GetString("PlayerName5"));
			Assert.False(Get<Button>("Canvas/Players/Create_button").interactable);
		}

		[Fact]
		public void SelectAPlayer()
		{
			FirstPlayer("Ann");
			// Music volume is kept per profile: 40 for Ann reads back as 0.4, and the new profile
			// Bob has the default of 1.
			CProfileManager.setCommonProperty("music_volume", 40);
			AnotherPlayer("Bob");
			Assert.Equal(1f, CSoundManager.musicVolume);

			Do("click Canvas/Players/Name0");
			Do("press Canvas/Players/Select_button");
			Assert.Equal("Ann", CProfileManager.getCurrentProfileName());
			Assert.Equal(0.4f, CSoundManager.musicVolume);
			Assert.Equal("Welcome, Ann!", Get<Text>("Canvas/MainMenu/Welcome_text").text);
			Assert.False(Active("Canvas/Players"));

			Restart();
			Assert.Equal("Ann", CProfileManager.getCurrentProfileName());
		}

		[Fact]
		public void DeleteTheLastPlayer()
		{
			FirstPlayer("Ann");
			Do("press Canvas/MainMenu/Players_button");
			// Deleting the only player forces the create panel open: Cancel is disabled and Escape
			// leaves the panel open.
			Do("press Canvas/Players/Delete_button");
			Do("press Canvas/DeletePanel/Yes_button");

			Assert.False(File.Exists(Path.Combine(DataPath, "Ann.xml")));
			Assert.False(PlayerPrefs.HasKey("PlayerName0"));
			Assert.True(Active("Canvas/CreatePanel"));
			Assert.False(Get<Button>(Create + "Cancel_button").interactable);
			Do("key Escape");
			Assert.True(Active("Canvas/CreatePanel"));
		}

		[Fact]
		public void ADamagedProfileIsRemovedWithAMessage()
		{
			FirstPlayer("Ann");
			// One appended space changes the file enough to fail the check at start, so the
			// profile and its name entry are removed.
			File.AppendAllText(Path.Combine(DataPath, "Ann.xml"), " ");
			Restart();

			Assert.True(Active("Canvas/MessagePanel"));
			Assert.Equal("A saved game was damaged\nand has been removed.", Get<Text>("Canvas/MessagePanel/Message").text);
			Assert.False(File.Exists(Path.Combine(DataPath, "Ann.xml")));
			Assert.False(PlayerPrefs.HasKey("PlayerName0"));
			Do("press Canvas/MessagePanel/OK_button"); // it was the only player
			Assert.True(Active("Canvas/CreatePanel"));
		}

		[Fact]
		public void DifficultyIsSavedAndLoaded()
		{
			FirstPlayer("Ann");
			Do("press Canvas/MainMenu/Players_button");
			// The difficulty toggles act as a group: Hard clears Normal, and toggling Hard again
			// keeps it on.
			Do("toggle Canvas/Players/Difficulty/Hard");
			Assert.False(Get<Toggle>("Canvas/Players/Difficulty/Normal").isOn);
			Do("toggle Canvas/Players/Difficulty/Hard"); // the chosen one stays chosen
			Assert.True(Get<Toggle>("Canvas/Players/Difficulty/Hard").isOn);
			Assert.Equal(DIFFICULTY_NAMES.HARD, CProfileManager.CurrentProfileDifficulty);
			AnotherPlayer("Bob");
			Assert.Equal(DIFFICULTY_NAMES.NORMAL, CProfileManager.CurrentProfileDifficulty);
			Assert.True(Get<Toggle>("Canvas/Players/Difficulty/Normal").isOn);

			Do("click Canvas/Players/Name0");
			Do("press Canvas/Players/Select_button");
			Restart();
			Assert.Equal(DIFFICULTY_NAMES.HARD, CProfileManager.CurrentProfileDifficulty);
			Assert.True(Get<Toggle>("Canvas/Players/Difficulty/Hard").isOn);
		}

		[Fact]
		public void PlayOpensTheGameModeFirstThenTheMap()
		{
			FirstPlayer("Ann");
			// The first Play press records first_play_press and shows the game mode panel.
			// Standart opens the map at level 1, and the collection edition opens it at level
			// 1001.
			Do("press Canvas/MainMenu/Play_button");
			Assert.True(Active("Canvas/GameModePanel"));
			Assert.Equal(1, CProfileManager.getCommonProperty("first_play_press"));
			Do("press Canvas/GameModePanel/Standart_button");
			Assert.Equal(Scenes.Map, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(1, GameController.Current_level_number);

			Restart();
			Do("press Canvas/MainMenu/ColectionEdition_button"); // gameplay cheats are on: no lock
			Assert.Equal(Scenes.Map, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(1001, GameController.Current_level_number);
		}

		[Fact]
		public void EscapeClosesThePanelAndGivesItsParentTheButtons()
		{
			FirstPlayer("Ann");
			Do("press Canvas/MainMenu/Settings_button");
			Assert.True(Active("Canvas/Settings"));
			// An open panel disables its parent's buttons; Escape closes the panel and enables
			// them again.
			Assert.False(Get<Button>("Canvas/MainMenu/Play_button").interactable);
			Do("key Escape");
			Assert.False(Active("Canvas/Settings"));
			Assert.True(Get<Button>("Canvas/MainMenu/Play_button").interactable);
		}

		[Fact]
		public void Settings()
		{
			FirstPlayer("Ann");
			Do("press Canvas/MainMenu/Settings_button");
			Assert.Equal(1f, Get<Slider>("Canvas/Settings/Music").value);
			// Slider values run from 0 to 1 and are saved as a percentage, so music at 0.5 is
			// stored as 50.
			Do("slide Canvas/Settings/Music 0.5");
			Do("slide Canvas/Settings/Sound 0.25");
			// Toggling Cursor and Hints stores isSystemCursor as 1 and isShowHint as 0.
			Do("toggle Canvas/Settings/Cursor");
			Do("toggle Canvas/Settings/Hints");
			Assert.Equal(0.5f, Get<AudioSource>("SoundManager").volume);
			Assert.Equal(0.25f, CSoundManager.soundVolume);

			// The sample plays at the sound volume, 0.25.
			Do("press Canvas/Settings/Sample_button");
			AudioSource sample = Get<AudioSource>("Canvas/Settings");
			Assert.True(sample.isPlaying);
			Assert.Equal(0.25f, sample.volume);

			Do("toggle Canvas/Settings/FullScreen");
			Assert.True(Screen.fullScreen);

			Do("press Canvas/Settings/OK_button");
			Restart();
			Assert.Equal(50, CProfileManager.getCommonProperty("music_volume"));
			Assert.Equal(1, CProfileManager.getCommonProperty("isSystemCursor"));
			Assert.Equal(0, CProfileManager.getCommonProperty("isShowHint"));
			Do("press Canvas/MainMenu/Settings_button");
			Assert.True(Get<Toggle>("Canvas/Settings/FullScreen").isOn); // the player keeps the window mode

			Do("load " + Scenes.Level);
			Host.Step(2);
			for (int i = 0; i < 3; i++) Do("press LevelCanvas/DialogPanel/Next_button");
			// With the system cursor chosen, hovering a level object leaves Cursor.current null.
			Do("hover tree");
			Assert.Null(Cursor.current); // the system's
		}

		[Fact]
		public void Quit()
		{
			FirstPlayer("Ann");
			Do("press Canvas/MainMenu/Quit_button");
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void AChangedMissingOrDeletedProfileIsFound()
		{
			Start(Scenes.MainMenu);
			// checkProfile returns 0 for an unchanged profile, and loading a name with no file
			// gives FILE_NOT_FOUND.
			CProfileManager.createProfile("Ann");
			Assert.Equal(0, CProfileManager.checkProfile("Ann"));
			Assert.Equal(READ_PROFILE_RESULT.FILE_NOT_FOUND, CProfileManager.loadProfile("Nobody"));
			// An appended XML comment keeps the file well formed but makes checkProfile return
			// HASH_DOES_NOT_MATCH.
			File.AppendAllText(Path.Combine(DataPath, "Ann.xml"), "<!-- -->");
			Assert.Equal((int)READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH, CProfileManager.checkProfile("Ann"));
			// After the only profile is deleted, no profile exists and the common property reads
			// 0.
			CProfileManager.deleteProfile("Ann");
			Assert.False(CProfileManager.isExist());
			Assert.Equal(0, CProfileManager.getCommonProperty("first_play_press"));
		}

		[Fact]
		public void APanelOpensOnlyOverTheCurrentOneAndClosesOnlyWhenCurrent()
		{
			Start(Scenes.MainMenu); // the create panel is over the players, over the main menu
			// Settings is not the top panel, so Open leaves it hidden; Players is not the top
			// panel either, so Close leaves it open.
			Get<Panel>("Canvas/Settings").Open();
			Assert.False(Active("Canvas/Settings"));
			Get<Panel>("Canvas/Players").Close();
			Assert.True(Active("Canvas/Players"));
			Assert.True(Panel.isIgnorEsc);
		}
	}
}
