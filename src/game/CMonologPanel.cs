/*
 * Shows numbered monolog lines on a panel for a few seconds each, then hides the panel. Keys are
 * the level's dialog key plus "Monolog_" and an index. A key that the localization lookup returns
 * unchanged counts as missing. Update runs only while the object is active, so timeLeft counts
 * down only while a line is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CMonologPanel : MonoBehaviour
    {
        int index;
        float timeLeft;
        string key = string.Empty;
        Text text;
        float activeTime = 5f;

        void initialise()
        {
            key = CLevelConfig.Instance.dialog_key + "Monolog_";
            text = gameObject.GetComponentInChildren<Text>();
        }

        public void ShowNextMonolog()
        {
            index++;
            ShowMonologByIndex(index);
        }

        public void ShowNextMonologCycle()
        {
            // Setup is lazy, so key stays empty until the first show call.
            if (!text)
            {
                initialise();
            }

            // A line still on screen makes this call do nothing, so the index is not advanced past
            // an unseen line.
            if (gameObject.activeSelf)
            {
                return;
            }
            index++;
            var curkey = key + index;
            var textValue = curkey ;
            if (TextReplaceController.isInstance)
            {
                textValue = TextReplaceController.getTextByKey(curkey);
            }

            // A missing key ends the sequence: the index restarts and Monolog_0 is shown if it
            // exists.
            if (textValue == curkey)
            {
                index = 0;
                ShowMonologByIndex(0);
                return;
            }
            text.text = textValue;
            timeLeft = activeTime;
            gameObject.SetActive(true);
        }

        public void ShowMonologByIndex(int i)
        {
            if (!text)
            {
                initialise();
            }

            var curkey = key + i;
            var textValue = curkey;
            if (TextReplaceController.isInstance)
            {
                textValue = TextReplaceController.getTextByKey(curkey);
            }

            // With no text for this key, the panel's text, timer and visibility stay as they were.
            if (textValue == curkey)
            {
                return;
            }
            text.text = textValue;

            timeLeft = activeTime;
            gameObject.SetActive(true);
        }

        void Update()
        {
            timeLeft -= Time.deltaTime;

            if (timeLeft > 0)
                return;
            gameObject.SetActive(false);
        }
    }
}
