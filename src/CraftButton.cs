/*
 * Holds UI references for a craft button, with its resource icons and texts and a cooldown flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftButton : MonoBehaviour
{
    public Image CraftImage;
    public Text CraftName;
    public Button Self;
    public bool isCooldown;

    public Image[] ResImages;
    public Text[] ResTexts;

}
