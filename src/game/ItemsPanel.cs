/*
 * Base class for a UI panel of image items that shows a shared tip over the hovered item and
 * passes hover, click, exit and enable events to overridable hooks by item index. A subclass
 * registers named groups with AddGroup before calling PanelAwake. PanelAwake fills each group with
 * the Images under its matching child, finds the Tip child and its texts, and hides the tip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game {
public abstract class ItemsPanel : MonoBehaviour {
    protected List<Image> Items;
    protected GameObject Tip;
    List<KeyValuePair<string, List<Image>>> GroupsAndNames = new List<KeyValuePair<string, List<Image>>>();
    protected List<Text> TipTexts = new List<Text>();
    int lastIndex;
    public float itemSize;
    protected ItemsPanel() {}

    protected void AddGroup(string name, List<Image> group) {
        GroupsAndNames.Add(new KeyValuePair<string, List<Image>>(name, group));
    }

    protected void PanelAwake() {
        foreach (var g in GroupsAndNames) {
            GameObject image = CommonIncludes.getChildGameObject(gameObject, g.Key);
            if (image != null) g.Value.AddRange(image.GetComponentsInChildren<Image>());
        }
        GameObject Tip = CommonIncludes.getChildGameObject(gameObject, "Tip");
        this.Tip = Tip.gameObject;
        TipTexts.AddRange(Tip.GetComponentsInChildren<Text>());
        OnMouseExit();
        // Only the first registered group becomes the indexed item list; the registrations are
        // then discarded.
        if (GroupsAndNames.Count > 0) Items = GroupsAndNames[0].Value;
        GroupsAndNames.Clear();
    }
    protected bool isFirstEnable = true;
    /// <summary>
    /// OnEnable runs before Start on first activation, so this flag stops PanelOnEnable from
    /// running twice.
    /// </summary>
    void OnEnable() {
        if (isFirstEnable) return;
        PanelOnEnable();
    }
    void Start() {
        isFirstEnable = false;
        PanelOnEnable();
    }

    public void OnMouseExitImage() {
        OnMouseExit();
        PanelOnMouseExit();
    }

    public void OnMouseDownImage(Image curent) {
        int index = getIndexByImage(curent);
        if (index < 0) return;
        PanelOnMouseDown(index);
    }

    public void OnMouseOverImage(Image curent) {
        int index = getIndexByImage(curent);
        if (index < 0) return;
        // Moving straight from one item to another runs the exit handling before showing the tip
        // for the new item.
        if (lastIndex != index) OnMouseExit();
        ShowTip(curent.transform.position);
        PanelOnMouseOver(index);
        lastIndex = index;
    }

    /// <summary>
    /// Linear search; returns -1 when the image is not in Items, which makes callers ignore the
    /// event.
    /// </summary>
    int getIndexByImage(Image image) {
        for (int i = 0; i < Items.Count; i++)
            if (Items[i] == image) return i;
        return -1;
    }

    internal virtual void ShowTip(Vector3 position) {
        if (Tip == null) return;
        Tip.transform.position = position;
        Tip.gameObject.SetActive(true);
    }

    internal virtual void OnMouseExit() {
        Tip.gameObject.SetActive(false);
        PanelOnMouseExit();
    }
    internal virtual void PanelOnEnable() { }
    internal virtual void PanelOnMouseOver(int index) { }
    internal virtual void PanelOnMouseDown(int index) { }
    internal virtual void PanelOnMouseExit() { }
}
}
