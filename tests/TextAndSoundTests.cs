/*
 * Checks the game's localised texts and sounds. Each test begins with Start or FirstPlayer, which
 * reset the game's statics and load a scene, so no test sees another's state. The tests then drive
 * the game with "type", "press" and "load" commands and with Host.Step frames, and read back the
 * Text, Image and AudioSource components found by their object paths.
 */
using System.IO;
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class TextAndSoundTests
	{
		[Fact]
		public void TextsAreLocalisedAtEachSceneLoad()
		{
			FirstPlayer();
			Assert.Equal("Play", Get<Text>("Canvas/MainMenu/Play_button/Text").text);
			Assert.Equal(" ", Get<Text>("Canvas/Copyright").text);
			Do("load " + Scenes.Map);
			Assert.Equal("the map", Get<Text>("Canvas/Title").text); // the Sunday-Regular font is lower case
			Do("load " + Scenes.MainMenu);
			// After the main menu loads a second time and a frame is stepped, exactly one
			// TextReplaceController must exist, so repeated loads leave no extra controllers
			// behind.
			Host.Step();
			Assert.Single(Object.FindObjectsOfType<TextReplaceController>());
			Assert.Equal("Change player", Get<Text>("Canvas/MainMenu/Players_button/Text").text);
		}

		[Fact]
		public void TextsAnswerByKeyWithParameters()
		{
			Start(Scenes.MainMenu);
			Assert.Equal("Level 7", TextReplaceController.getTextWithParameter("Level", 7));
			// With a key wrapped in percent signs, only the first parameter is used: "7" fills it
			// and "8" is left over.
			Assert.Equal("Level 7", TextReplaceController.getTextWithParameters("%Level%", new[] { "7", "8" }));
			Assert.Equal("Build the house.", TextReplaceController.getTextThroughParametr("ToGuideTask", 1));
			Assert.Equal("Task9", TextReplaceController.getTextThroughParametr("ToGuideTask", 9)); // no text for Task9: the key
			Assert.Equal("NoSuchKey", TextReplaceController.getTextByKey("NoSuchKey"));
			Assert.Equal(new[] { "Welcome, #p!" }, TextReplaceController.getStringsContains("Welcome"));
		}

		[Fact]
		public void TheCopyrightShowsWhenPellaRaCopyrightIsOn()
		{
			string folder = Path.Combine(Path.GetTempPath(), "program-tests-copyright-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "assets", "strings"));
			File.Copy("assets/strings/English.xml", Path.Combine(folder, "assets", "strings", "English.xml"));
			File.WriteAllText(Path.Combine(folder, "assets", "strings", "Config.xml"), File.ReadAllText("assets/strings/Config.xml").Replace("\"false\"", "\"true\""));
			string back = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(folder);
			try
			{
				Start(Scenes.MainMenu);
				Assert.Equal("(c) the makers of Program", Get<Text>("Canvas/Copyright").text);
			}
			finally { Directory.SetCurrentDirectory(back); }
		}

		[Fact]
		public void EachSceneHasItsMusicAndEveryButtonClicks()
		{
			FirstPlayer();
			// The first AudioSource on SoundManager is taken as the music and the second as the
			// button clicks, so these tests rely on the order of its components.
			AudioSource music = Program.Find("SoundManager").GetComponents<AudioSource>()[0];
			AudioSource buttons = Program.Find("SoundManager").GetComponents<AudioSource>()[1];
			Assert.Equal("main_menu", music.clip.name);
			Do("press Canvas/MainMenu/Settings_button");
			Assert.Equal("click", buttons.lastOneShot.name);

			Do("load " + Scenes.Map);
			Host.Step();
			Assert.Equal("map", music.clip.name);
			Assert.True(music.isPlaying);
			// Right after the map loads, its music plays at a volume under 0.1 and rises to 1 over
			// the 250 steps below.
			Assert.True(music.volume < 0.1f);
			Host.Step(250);
			Assert.Equal(1f, music.volume); // faded in over 4 s

			CSoundManager.setMusicVolume(0.3f);
			Assert.Equal(0.3f, music.volume);
			AudioSource other = Program.Find("Main Camera").AddComponent<AudioSource>();
			other.clip = Scenes.Clip("noise", 10);
			other.Play();
			// Pausing all sounds stops the other source but not the music, and unpausing lets the
			// other source play on.
			CSoundManager.SetAllSoundPause(true);
			Assert.False(other.isPlaying);
			Assert.True(music.isPlaying);
			CSoundManager.SetAllSoundPause(false);
			Assert.True(other.isPlaying);
			CSoundManager.setSoundVolume(0.6f);
			// SetAllSoundVolume gives the other source the 0.6 sound volume, while the music keeps
			// its own 0.3.
			CSoundManager.SetAllSoundVolume();
			Assert.Equal(0.6f, other.volume);
			Assert.Equal(0.3f, music.volume);
		}

		[Fact]
		public void ALevelPlaysThePairOfItsMusic()
		{
			FirstPlayer();
			Do("load " + Scenes.Level);
			Host.Step();
			AudioSource[] sources = Program.Find("SoundManager").GetComponents<AudioSource>();
			var levelsSounds = Get<CSoundManager>("SoundManager").levelsSounds;
			// The level's music is an even entry of levelsSounds on the first source, and the
			// entry after it is its pair on the third source.
			int index = levelsSounds.IndexOf(sources[0].clip);
			Assert.True(index >= 0 && index % 2 == 0);
			Assert.Same(levelsSounds[index + 1], sources[2].clip);
		}

		[Fact]
		public void StartSoundPlaysOnceOrAWholeNumberOfLoops()
		{
			Start(Scenes.MainMenu);
			MonoBehaviour sender = Object.FindObjectOfType<CMainMenuScene>();
			AudioSource source = sender.gameObject.AddComponent<AudioSource>();
			AudioClip clip = Scenes.Clip("beep", 1);

			// With a 1 s clip, 1.9 s allows one whole play, so loop stays off and the source has
			// stopped after 66 steps. 3.5 s allows three plays, so loop is on, the source still
			// plays after 175 steps and has stopped after 185.
			CSoundManager.StartSound(sender, source, clip, 1.9f);
			Assert.False(source.loop);
			Host.Step(66);
			Assert.False(source.isPlaying);

			CSoundManager.StartSound(sender, source, clip, 3.5f);
			Assert.True(source.loop);
			Host.Step(175);
			Assert.True(source.isPlaying);
			Host.Step(10);
			Assert.False(source.isPlaying); // three times, then it stops
		}

		[Fact]
		public void TheCartoonTracksCrossFade()
		{
			Start(Scenes.MainMenu);
			Host.Step();
			AudioSource[] sources = Program.Find("SoundManager").GetComponents<AudioSource>();
			// Turning the soft cartoon track on loads both tracks at once, fading the soft one in
			// and the hard one out. Turning it off fades them the other way.
			CSoundManager.startCartoonSoftPlay(true);
			Assert.Equal("cartoon_soft", sources[0].clip.name);
			Assert.Equal("cartoon_hard", sources[2].clip.name);
			Host.Step(250);
			Assert.Equal(1f, sources[0].volume);
			Assert.Equal(0f, sources[2].volume);
			CSoundManager.startCartoonSoftPlay(false);
			Host.Step(210);
			Assert.Equal(0f, sources[0].volume);
			Assert.Equal(1f, sources[2].volume);
		}

		[Fact]
		public void TheSoundtrackPanelPlaysAndStopsTracks()
		{
			FirstPlayer();
			Host.Step();
			AudioSource music = Program.Find("SoundManager").GetComponent<AudioSource>();
			Do("press Canvas/MainMenu/Extras_button");
			// Opening Extras stops the menu music until a track is chosen. Pressing the same track
			// image again stops that track and turns its sprite back from stop to play.
			Assert.False(music.isPlaying);
			Do("press Canvas/Extras/Image_2");
			Assert.Equal("track_2", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.Equal("stop", Get<Image>("Canvas/Extras/Image_2").sprite.name);
			Do("press Canvas/Extras/Image_2");
			Assert.False(music.isPlaying);
			Assert.Equal("play", Get<Image>("Canvas/Extras/Image_2").sprite.name);

			Do("press Canvas/Extras/Track_1");
			Assert.True(Program.Find("Canvas/Extras/SaveText").activeSelf);
			Do("press Canvas/Extras/Back_button");
			Assert.Equal("main_menu", music.clip.name);
			Assert.True(music.isPlaying);
		}
	}
}
