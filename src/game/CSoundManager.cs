/*
 * Keeps one persistent audio object that plays scene music on one looped channel, a second looped
 * ambient layer, a click sound for every UI button, and plays clips on other objects' sources.
 * Awake keeps the first manager across scene loads and destroys the game object of any later copy.
 * Start and each level load rewire the button listeners and set a flag, and the next Update reads
 * volumes from the profile and picks the music for the active scene. Fades run as coroutines on
 * the manager, and the StopAllCoroutines calls in several methods cancel any fade still running.
 * The static volume fields are shared by every caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace game
{
	public class CSoundManager : MonoBehaviour
	{
		[SerializeField] private AudioClip main_menu;
		[SerializeField] private AudioClip map;
		[SerializeField] private AudioClip cartoon_soft;
		[SerializeField] private AudioClip cartoon_hard;

		/// <summary>
		/// Read in pairs by startSceneMusic: entry 2k is the music and entry 2k+1 is the ambient
		/// for music type k+1, so types 1 to 3 need six entries.
		/// </summary>
		[SerializeField] public List<AudioClip> levelsSounds;
		private AudioSource innerAudio;

		[SerializeField] private AudioClip buttonClickClip;
		[SerializeField] private AudioSource buttonSoundSource;

		private AudioSource ambient;		
		/// <summary>
		/// Every static method returns early or uses a null check when no manager has woken yet.
		/// </summary>
		private static CSoundManager Instance;
		public static float soundVolume = 1f;
		public static float musicVolume = 1f;

		/// <summary>
		/// Set by a level load and cleared by the next Update, so the settings are read one frame
		/// later.
		/// </summary>
		private bool isDelayedStart=false;

		private void Awake()
		{
			if (!Instance) 
			{
				DontDestroyOnLoad(gameObject);
				Instance = this;			
				// The prefab must already carry an AudioSource, because the next line uses it;
				// that source becomes the music channel.
				innerAudio = GetComponent<AudioSource>();
				innerAudio.playOnAwake = false;
				innerAudio.loop = true;
				
				buttonSoundSource = gameObject.AddComponent<AudioSource>();
				buttonSoundSource.playOnAwake = false;
				buttonSoundSource.volume = 1f;

				ambient = this.gameObject.AddComponent<AudioSource>();
				ambient.playOnAwake = false;
				ambient.loop = true;		
			} 
			else 
			{
				// A copy arriving with a later scene removes its whole game object, so only the
				// first manager stays.
				if (Instance != this) {
					Destroy(this.gameObject);
				}
			}
		}
		
		private void setSoundOnAllButtons()
		{
			Canvas[] canvs = FindObjectsOfType<Canvas> ();
			
			foreach (Canvas cv in canvs) 
			{
				// Passing true includes inactive children, so buttons on hidden panels also get
				// the click sound.
				foreach (UnityEngine.UI.Button b in cv.gameObject.GetComponentsInChildren<UnityEngine.UI.Button>(true)) 
				{
					// Removing the listener before adding it means a button that survived a scene
					// load still plays one click, not two.
					b.onClick.RemoveListener (buttonClick);
					b.onClick.AddListener (buttonClick);
				}
			}
		}

		public static void setSoundVolume(float v) 
		{
			soundVolume = v;
		}

		public static void setMusicVolume(float v)
		{
			musicVolume = v;

			// Stopping the coroutines keeps a running fade from overwriting the new volume on the
			// next frame.
			if (Instance)
			{
				Instance.innerAudio.volume = v;
				Instance.ambient.volume = v;

				// Если была плавающая амбиенция то отменим 
				Instance.StopAllCoroutines ();
			}
		}

		public static void SetAllSoundPause(bool b)
		{
			// The manager's own sources are skipped, so music and the click source are not paused
			// or given the effects volume.
			GameObject managerObject = Instance ? Instance.gameObject : null;

			AudioSource[] sources = FindObjectsOfType<AudioSource>();
			foreach (AudioSource source in sources)
			{
				if (source.gameObject != managerObject)
				{
					if(b) source.Pause();
					else  source.UnPause();
				}
			}
		}

		public static void SetAllSoundVolume()
		{
			GameObject managerObject = Instance ? Instance.gameObject : null;

			AudioSource[] sources = FindObjectsOfType<AudioSource>();
			foreach (AudioSource source in sources)
			{
				if (source.gameObject != managerObject)
				{
					source.volume = soundVolume;
				}
			}
		}

		private void Start()
		{
			// Runs the first scene through the same path as a loaded level, so its buttons are
			// wired and its music starts.
			OnLevelWasLoaded (0);
		}

		private void OnLevelWasLoaded(int level)
		{		
			setSoundOnAllButtons ();

			isDelayedStart = true;

			// Отменили плавный переход музыки
			StopAllCoroutines ();
		}

		// Ждем один раз апдэйта перед загрузкой настроек
		// В awake ещё не все ресурсы созданны
		// Будет разница со старта вызова OnLevelWasLoaded , особенно на андроиде
		private void Update()
		{
			if (!isDelayedStart)
				return;

			isDelayedStart = false;

			// Загрузим настройки
			if (CProfileManager.isExist ()) 
			{
				// The profile stores percentages, so 75 becomes 0.75.
				soundVolume = CProfileManager.getCommonProperty("sound_volume") / 100f; 
				musicVolume = CProfileManager.getCommonProperty("music_volume") / 100f; 
			}
			
			startSceneMusic();
		}

		public static void stopSceneMusic()
		{
			if (!Instance)
				return;

			if (Instance.innerAudio == null)
				return;
			
			Instance.innerAudio.Stop();

			if (Instance.ambient == null)
				return;
			
			Instance.ambient.Stop();
		}
		
		public static void startSceneMusic()
		{
			if (!Instance)
				return;
			
			// Without a main menu clip assigned, no scene music starts at all.
			if (!Instance.main_menu)
				return;
			
			if (Instance.innerAudio == null)
				return;
			
			AudioClip nextClip = null;
			AudioClip nextAmbientClip = null;
			
			string sceneName = SceneManager.GetActiveScene().name;
			
			if (sceneName == "MainMenuScene")
			{
				nextClip = Instance.main_menu;
			}
			else if (sceneName == "MapScene")
			{
				nextClip = Instance.map;
			}
			else if (sceneName == "LoadingScene")
			{
				// The loading scene keeps the current clips, so setOrContinueAudioClip leaves
				// music that is already playing untouched.
				nextClip = Instance.innerAudio.clip;
				nextAmbientClip = Instance.ambient.clip;
			}
			else if (sceneName.Contains("artoon"))
			{
				nextClip = Instance.main_menu;
			}
		else if (CLevelConfig.Instance)
			{
				LEVEL_MUSIC_TYPE type = CLevelConfig.Instance.music;
				if (type == LEVEL_MUSIC_TYPE.NONE) {
					// Random.Range with ints excludes the upper bound, so NONE becomes type 1, 2
					// or 3.
					type = (LEVEL_MUSIC_TYPE)Random.Range(1,4);
				}
				// For example, type 2 gives index 2, so the music is levelsSounds[2] and the
				// ambient is levelsSounds[3].
				int index = ((int)type-1) * 2;
				nextClip = Instance.levelsSounds[index];
				nextAmbientClip = Instance.levelsSounds[index+1];
			}
			
			// A scene that matches no branch passes null here, which stops that channel.
			setOrContinueAudioClip(Instance.innerAudio, nextClip, musicVolume);
			setOrContinueAudioClip(Instance.ambient, nextAmbientClip, musicVolume);
		}
		
		private static void setOrContinueAudioClip(AudioSource audioSorce, AudioClip newClip, float volume)
		{
			// A channel restarts only when its clip changes or it is silent, so the same track
			// keeps playing across scenes without a break.
			if ((audioSorce.clip != newClip) || (!audioSorce.isPlaying) )
			{
				audioSorce.Stop();		
				if (newClip != null)
				{
					audioSorce.clip = newClip;
					audioSorce.Play();
					// Each restart fades in from 0 to the target volume over a duration of 4; the
					// coroutine runs on the manager, so StopAllCoroutines there cancels it.
					Instance.StartCoroutine(CommonIncludes.universalTimeLerp(0f, volume, 4f, 
				                                                        delegate (float v) { audioSorce.volume = v; }));
				}
			}
		}
		
		/// <summary>
		/// The soft and hard versions play in sync on the music and ambient channels, and only the
		/// selected one is raised; if both are already loaded, only a crossfade is started.
		/// </summary>
		public static void startCartoonSoftPlay(bool isSoft)
		{
			if (!Instance)
				return;
			
			if (Instance.innerAudio.clip == Instance.cartoon_soft &&
			    Instance.ambient.clip == Instance.cartoon_hard)
			{
				setCartoonSoftPlay(isSoft);
				return;
			}
			
			Instance.innerAudio.Stop();
			Instance.ambient.Stop();
			
			Instance.innerAudio.clip = Instance.cartoon_soft;
			Instance.ambient.clip = Instance.cartoon_hard;
			
			Instance.innerAudio.Play();
			Instance.ambient.Play();
			
			Instance.StartCoroutine(cartoonStart(isSoft));			
		}
		
		private static IEnumerator cartoonStart(bool isSoft)
		{
			Instance.ambient.volume = 0f;
			Instance.innerAudio.volume = 0f;
			
			float t = 0f;
			// t grows by 0.005 each frame, so the fade-in takes about 200 frames while the other
			// channel stays silent.
			while (t<1f)
			{
				float v = Mathf.Lerp(0f, musicVolume, t);
				
				if (isSoft) Instance.innerAudio.volume = v;
				else Instance.ambient.volume = v;
				
				yield return null;
				t+=0.005f;
			}
			
			if (isSoft) Instance.innerAudio.volume = musicVolume;
			else Instance.ambient.volume = musicVolume;
			
		}
		
		public static void setCartoonSoftPlay(bool isSoft)
		{
			if (!Instance)
				return;
			
			
			// Cancels a running fade-in or the opposite crossfade, so two coroutines never fight
			// over the volumes.
			Instance.StopAllCoroutines();
			
			if (isSoft) Instance.StartCoroutine(cartoonToSoft());
			else Instance.StartCoroutine(cartoonToHard());
		}
		
		private static IEnumerator cartoonToSoft()
		{
			// Resumes from the current mix: with musicVolume 1 and the soft channel at 0.4, t
			// starts at 0.4 and finishes in about 120 frames.
			float t = Instance.innerAudio.volume / musicVolume;
			while (t<1f)
			{
				float v = Mathf.Lerp(0f, musicVolume, t);
				Instance.innerAudio.volume = v;
				// During the crossfade the two channels always add up to musicVolume.
				Instance.ambient.volume = musicVolume - v;
				
				yield return null;
				t+=0.005f;
			}
			Instance.innerAudio.volume = musicVolume;
			Instance.ambient.volume = 0f;

		}
		
		private static IEnumerator cartoonToHard()
		{
			float t = Instance.innerAudio.volume / musicVolume;
			while (t>0f)
			{
				float v = Mathf.Lerp(0f, musicVolume, t);
				Instance.innerAudio.volume = v;
				Instance.ambient.volume = musicVolume - v;
				
				yield return null;
				t-=0.005f;
			}
			Instance.innerAudio.volume = 0f;
			Instance.ambient.volume = musicVolume;			
		}

		private static void buttonClick ()
		{
			if (!Instance)
				return;

			// PlayOneShot lets quick repeated clicks overlap instead of cutting each other off.
			Instance.buttonSoundSource.PlayOneShot(Instance.buttonClickClip, soundVolume);
		}

		// # Метод запуска звука
		// Звук прерывается если даже повторится дважды.
		// time < 2*clip.length - звук будет проигран весь 1 раз.
		// иначе звук проигрывается целое число раз и останавливается
		// audioSorce - источник звука
		// clip       - что надо
		// time       - тут время
		public static void StartSound(MonoBehaviour sender, AudioSource audioSorce, AudioClip clip, float time=0f)
		{
			if (!clip)
				return;

			// This stops every coroutine on sender, including a pending stopSoundAfter from an
			// earlier call.
			if (sender)
				sender.StopAllCoroutines ();
			audioSorce.Stop ();
			
			audioSorce.clip   = clip;
			audioSorce.volume = soundVolume;
	
			// For example, a 2-unit clip with time 5 gives cnt 2, so it loops and stops after 4;
			// with time 3 cnt is 1 and it plays once.
			int cnt = (int)(time/clip.length);
			if (cnt <= 1)
			{
				audioSorce.loop  = false;
				audioSorce.Play ();				
			}
			else
			{
				audioSorce.loop  = true;
				audioSorce.Play ();
				// Without a sender, nothing here stops the looping source.
				if (sender)
					sender.StartCoroutine (stopSoundAfter (cnt*clip.length, audioSorce));
			}
		}

		// Разовая остановка
		private static IEnumerator stopSoundAfter (float second, AudioSource audioSorce)
		{
			yield return new WaitForSeconds (second);
			audioSorce.Stop ();
		}
		
	}
}
