/*
 * Settings panel that loads slider and toggle values from the shared profile, writes them back and
 * applies them to sound, cursor, hints and screen mode. Volumes are stored in the profile as
 * integer percents, while the sliders use the range 0 to 1. Writing values into the profile and
 * saving the profile are separate steps, done by applySettings and saveSettings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
public class SettingsPanelControl : MonoBehaviour {
    public Slider soundSlider;
    public Slider musicSlider;
    public Toggle cursorButton;
    public Toggle full_screen_button;
    public Toggle hints_button;
    public Panel warningPanel;
    bool isLoaded;
    bool isChangeVideoMode;

    private void OnEnable() {
        // The guard is cleared while the toggle is set from code. If changeVideoMode runs during
        // that change, it returns without touching the screen mode.
        isChangeVideoMode = false;
        full_screen_button.isOn = CScreenResolutionController.Instance.IsFullScreen;
        isChangeVideoMode = true;
        loadSettings();
    }

    public void loadSettings() {
        // While the controls are being filled, applySettings returns early, so the half-loaded
        // values are never written back.
        isLoaded = false;
        soundSlider.value = CProfileManager.getCommonProperty("sound_volume") / 100.0f;
        musicSlider.value = CProfileManager.getCommonProperty("music_volume") / 100.0f;
        cursorButton.isOn = CProfileManager.getCommonProperty("isSystemCursor") == 0 ? false : true;
        hints_button.isOn = CProfileManager.getCommonProperty("isShowHint") == 0 ? false : true;
        isLoaded = true;
    }

    public void applySettings() {
        if (!isLoaded) return;
        // The slider value is truncated to a percent: 0.75 gives 75, and 0.999 gives 99.
        CProfileManager.setCommonProperty("sound_volume", (int)(soundSlider.value * 100));
        CProfileManager.setCommonProperty("music_volume", (int)(musicSlider.value * 100));
        CProfileManager.setCommonProperty("isSystemCursor", (cursorButton.isOn ? 1 : 0));
        CProfileManager.setCommonProperty("isShowHint", (hints_button.isOn ? 1 : 0));
        CSoundManager.setMusicVolume(musicSlider.value);
        CSoundManager.setSoundVolume(soundSlider.value);
        GameController.setSystemCursor(cursorButton.isOn);
        if (!hints_button.isOn) allHintOff();
    }

    public void playExampleSound() {
        var _soundSource = this.gameObject.GetComponent<AudioSource>();
        // The sample is not restarted while it is still playing.
        if (!_soundSource.isPlaying) {
            _soundSource.volume = soundSlider.value;
            _soundSource.Play();
        }
    }

    public void saveSettings() {
        CProfileManager.saveProfile();
    }

    public void changeVideoMode() {
        if (!isChangeVideoMode) return;
        // The guard is cleared while the toggle is corrected below, so the correction does not
        // re-enter this method.
        isChangeVideoMode = false;
        var controller = CScreenResolutionController.Instance;
        // When the controller reports that windowed mode failed, full screen is forced and the
        // toggle is ticked to match.
        if (controller.IsFailWindowed) {
            controller.IsFullScreen = true;
            full_screen_button.isOn = true;
        } else {
            controller.IsFullScreen = full_screen_button.isOn;
        }

        isChangeVideoMode = true;
    }

    void allHintOff() {
        CTutorialHint[] AllHint = FindObjectsOfType<CTutorialHint>();
        foreach (var h in AllHint) {
            h.HintOff();
        }
    }
}
}
