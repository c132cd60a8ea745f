/*
 * Finds the Name, Text and Result labels under its object, including inactive ones, then hides it;
 * setText fills them in that order from an array.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
public class Tip : MonoBehaviour {
    Text[] texts;
    void Awake() {
        texts = new Text[3];
        var t = gameObject.GetComponentsInChildren<Text>(true);
        foreach (Text i in t) {
            if (i.name == "Name") texts[0] = i;
            if (i.name == "Text") texts[1] = i;
            if (i.name == "Result") texts[2] = i;
        }
        gameObject.SetActive(false);
    }

    internal void setText(string[] tipText) {
        for (int i = 0; i < texts.Length; i++) {
            texts[i].text = tipText[i];
        }
    }
}
}
