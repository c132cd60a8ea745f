/*
 * Persistent single instance that loads localized phrases into a static "%key%" to text dictionary
 * at startup. It then replaces every Text under every Canvas whose content equals a key. The
 * config and phrase XML are read from a folder on disk when present, and from Resources otherwise.
 * The static helpers look phrases up by key and substitute "#p" placeholders. On start the native
 * window title is set to a localized name through user32 calls.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine.UI;

namespace game {
public class TextReplaceController : MonoBehaviour {
    private string configName = "Config";
    private string subDirName = "assets/strings/";
    public static bool isPellaRaMode = false;
    private string xml = ".xml";
    public static bool isInstance = false;
    private static TextReplaceController instance = null;
    private static Dictionary<string, string> textDictionary = new Dictionary<string, string>();

    void Awake() {
        // A second copy, for example one loaded with a later scene, destroys itself, so the
        // dictionary is filled only once.
        if (instance != null && instance != this) {
            Destroy(this.gameObject);
            return;
        } else {
            instance = this;
            isInstance = true;
        }
        DontDestroyOnLoad(gameObject);
        string instructions = loadInstruction();
        fillDictionary(instructions);
        // Called directly so that text in the scene that is already open is replaced too.
        OnLevelWasLoaded(0);
    }

    void Start() {
        RenameMainWindow();
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern bool SetWindowTextW(IntPtr hwnd, String lpString);
    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string className, String windowName);

    private string loadInstruction() {
        if (File.Exists(subDirName + configName + xml)) {
            string text;
            using (StreamReader sr = new StreamReader(subDirName + configName + xml)) {
                text = sr.ReadToEnd();
            }
            isPellaRaMode = getIsPellaRaCopyrightEnabled(text);
            string newdictionaryName = getDictionaryName(text);
            if (File.Exists(subDirName + newdictionaryName + xml)) {
                using (StreamReader sr = new StreamReader(subDirName + newdictionaryName + xml)) {
                    return sr.ReadToEnd();
                }
            }
        }
        TextAsset cfgText = Resources.Load<TextAsset>(configName);

        string dictionaryName = getDictionaryName(cfgText.text);
        TextAsset textAsset = Resources.Load<TextAsset>(dictionaryName);
        return textAsset.text;

    }

    /// <summary>
    /// Returns the text between the first double quote after the "Dictionary Name" label and the
    /// next ".xml". For example, Name="English.xml" gives "English". Returns an empty string when
    /// the label or ".xml" is missing.
    /// </summary>
    private string getDictionaryName(string configText) {
        int index = configText.IndexOf("Dictionary Name");
        if (index < 0) return string.Empty;
        index = configText.IndexOf('"', index) + 1;

        if (index < 0) return string.Empty;
        int length = configText.IndexOf(xml, index) - index;

        if (length < 0) return string.Empty;
        return configText.Substring(index, length);
    }

    /// <summary>
    /// Reads the quoted value after the label. Only "true", in any case, enables the flag. A
    /// missing label keeps the current value.
    /// </summary>
    private bool getIsPellaRaCopyrightEnabled(string configText) {
        int index = configText.IndexOf("PellaRaCopyright");
        if (index < 0) return isPellaRaMode;
        index = configText.IndexOf('"', index) + 1;
        if (index < 0) return isPellaRaMode;
        int length = configText.IndexOf('"', index) - index;
        if (length < 0) return isPellaRaMode;
        return configText.Substring(index, length).ToLower() == "true";
    }

    private void fillDictionary(string xmlText) {
        XmlDocument my_xml_doc_object = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the XML are not fetched.
        my_xml_doc_object.XmlResolver = null;
        Debug.Log(xmlText);
        my_xml_doc_object.LoadXml(xmlText);
        // The expected layout is a root element holding group elements, which hold phrase
        // elements.
        foreach (XmlNode child in my_xml_doc_object.DocumentElement) {
            if (child.Name != "group") continue;
            foreach (XmlNode child1 in child.ChildNodes) {
                if (child1.Name != "phrase") continue;
                // Attributes are taken by position, not by name: the first is the key and the
                // second is the text. For example, "start" and "Play~now" give "%start%", which
                // maps to "Play" and "now" on two lines.
                if (child1.Attributes.Count < 2) continue;
                string key = '%' + child1.Attributes[0].Value + '%';
                string value = child1.Attributes[1].Value.Replace('~', '\n');
                // When a key repeats, the first text is kept and the repeat is only logged.
                if (textDictionary.ContainsKey(key)) {
                    Debug.Log("Double Key:" + key);
                    continue;
                }
                textDictionary.Add(key, value);
            }
        }
    }

    void OnLevelWasLoaded(int level) {      
        if (!isPellaRaMode) {
            textDictionary.Remove("%copyright_text%");
            textDictionary.Add("%copyright_text%", " ");
        }
        foreach(var obj in FindObjectsOfType<Canvas>()){
            setPanelParametr(obj.gameObject);
        }
    }

    public static void setPanelParametr(GameObject panel) {
        // Includes inactive Text. The text is overwritten in place, and text that is not a key is
        // left unchanged.
        foreach (var t in panel.GetComponentsInChildren<Text>(true)) {
            // Text in the named font is shown in lower case.
            if (t.font && t.font.name.Contains("Sunday-Regular")) t.text = getText(t.text).ToLower();
            else t.text = getText(t.text);
        }
    }

    public static void setTextParametr(Text t) {
        if (t.font && t.font.name.Contains("Sunday-Regular")) t.text = t.text.ToLower();
    }

    public static string getText(string key) {
        string value;

        textDictionary.TryGetValue(key, out value);
        // A missing or empty translation falls back to the key itself, so untranslated text stays
        // visible.
        if ((value == null) || (value == string.Empty)) {
            return key;
        }
        return value;
    }

    public static string getTextByKey(string key) {
        string text = getText("%" + key + "%");
        // A result that still starts with '%' means the lookup failed, and the bare key is
        // returned instead.
        if (text[0] == '%') {
            return key;
        }
        return text;
    }

    public static string getTextWithParameter<T>(string key, T parameter) {
        string text = getTextByKey(key);
        if ("%" + key + "%" == text) return key;
        // Every "#p" is replaced with the parameter. For example, "Score: #p" with 10 gives
        // "Score: 10".
        return text.Replace("#p", parameter.ToString());
    }

    /// <summary>
    /// The key is used as given, with its own % signs. Each parameter replaces the leftmost
    /// remaining "#p" in order, so "#p of #p" with {"3","5"} gives "3 of 5". Extra parameters are
    /// ignored.
    /// </summary>
    public static string getTextWithParameters(string key, string[] parameters) {
        string text = getText(key);
        if (key == text) return key;
        var sb = new System.Text.StringBuilder(text);
        for (int i = 0; i < parameters.Length; i++) {
            int pos = sb.ToString().IndexOf("#p");
            if (pos >= 0) sb.Replace("#p", parameters[i], pos, 2);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Works in two stages. The formatted text is itself used as a key, so "level_#p" with 3
    /// becomes "level_3", which is then looked up.
    /// </summary>
    public static string getTextThroughParametr<T>(string key, T parametr) {
        string preparedPhrase = getTextWithParameter(key, parametr);
        return getTextByKey(preparedPhrase);
    }

    public static string[] getStringsContains(string keyPart) {
        List<string> strings = new List<string>(100);
        // Matches are substrings of the %-wrapped keys. Values come back in dictionary enumeration
        // order.
        foreach (var pair in textDictionary) {
            if (pair.Key.Contains(keyPart)) strings.Add(pair.Value);
        }
        return strings.ToArray();
    }

    private void RenameMainWindow() {
        string titleName = string.Empty;
        if (GameController.isCollectorMode) {
            titleName = getTextByKey("TitleName_CE");
        } else {
            titleName = getTextByKey("TitleName");
        }

        // The native window is found by its current title, which is the product name. Its title is
        // then replaced with the localized one, with a separate key in collector mode.
        string title = Application.productName;
        IntPtr window = FindWindow(null, title);
        SetWindowTextW(window, titleName);
    }

}
}
