/*
 * Runs a soundtrack panel. While it is enabled, the scene music is stopped and one shared
 * AudioSource plays the track picked by a button. Disabling it stops that track and restarts the
 * scene music. lastImage tracks the one button showing the stop sprite, so it can be reset when
 * playback stops or another track starts. The panel also copies track files on request into a
 * folder under the user's personal folder and can open that folder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Diagnostics;
using System;

namespace game
{
    public class CMusicPanelController : MonoBehaviour
    {
        public Sprite playSprite;
        public Sprite stopSprite;
        public AudioClip[] AudioClips;
        string document_path;
        public string resource_path = @"assets\music";

        public GameObject SaveText;

        AudioSource audioSource;

        void Awake()
        {
            document_path = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            SaveText.GetComponent<Text>().text = TextReplaceController.getTextWithParameter("saveTo", Application.productName + "_OST");
            document_path = Path.Combine(document_path, (Application.productName + "_OST"));
            Directory.CreateDirectory(document_path);
            audioSource = FindObjectOfType<AudioSource>();
        }

        void OnEnable()
        {
            lastImage = null;
            CSoundManager.stopSceneMusic();
            audioSource.volume = CSoundManager.musicVolume;
            SaveText.SetActive(false);
        }

        void OnDisable()
        {
            stopMusic();
            CSoundManager.startSceneMusic();
        }

        Image lastImage;
        public void playBottonClick(Image img)
        {
            bool playNext = img.sprite == playSprite;
            // The track index is the single digit at position 6 of the image's name, so only
            // AudioClips 0 to 9 can be chosen this way.
            var index = int.Parse(img.name[6].ToString());
            if (playNext)
            {
                playMusic(index);
            }
            else
            {
                stopMusic();
            }

            if (playNext)
            {
                img.sprite = stopSprite;
            }
            else
            {
                img.sprite = playSprite;
            }
            lastImage = img;
        }

        void stopMusic()
        {
            audioSource.Stop();

            if (lastImage != null)
            {
                lastImage.sprite = playSprite;
            }
            lastImage = null;
        }

        void playMusic(int index)
        {
            // Resetting the previous button first leaves only the clicked button in the stop
            // state.
            stopMusic();
            audioSource.clip = AudioClips[index];
            audioSource.Play();
        }

        public void goToFolder()
        {
            if (!Directory.Exists(document_path))
            {
                Directory.CreateDirectory(document_path);
            }
            Process.Start(document_path);
        }

        public void copyFile(Button button)
        {
            SaveText.SetActive(true);

            if (!Directory.Exists(document_path))
            {
                Directory.CreateDirectory(document_path);
            }
            // The file is named after the button and copied only when absent in the target, so
            // existing copies are never overwritten. A missing source is skipped silently.
            // resource_path is relative, so it resolves against the working directory.
            string file_name = "\\" + button.name + ".mp3";

            if (!File.Exists(document_path + file_name))
            {
                if (File.Exists(resource_path + file_name))
                    File.Copy(resource_path + file_name, document_path + file_name);
            }
        }
    }
}
