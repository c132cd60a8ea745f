/*
 * Holds the data for one investigation entry: its name, photo, texts, needed resources and income
 * images, set on the component and read by other code.
 */
using UnityEngine;

namespace game
{
    public class CInvestigation : MonoBehaviour
    {
        public string Name;
        public Sprite Photo;
        public string MainText;
        public ResourceList NeedRes;
        public string NeedNotBaseResName;
        public Sprite Incom;
        public string DarkIncomText;
        public string BrightIncomText;
        public Sprite IncomImage;
        public string FinalText;
        public bool isPhoto;

        /// <summary>
        /// Overwrites every string field in place with its localized text, so those fields hold
        /// lookup keys only until this runs; sprites, NeedRes and isPhoto stay unchanged.
        /// </summary>
        public void LocalizeAllText()
        {
            Name = TextReplaceController.getTextByKey(Name);
            MainText = TextReplaceController.getTextByKey(MainText);
            NeedNotBaseResName = TextReplaceController.getTextByKey(NeedNotBaseResName);
            FinalText = TextReplaceController.getTextByKey(FinalText);
            DarkIncomText = TextReplaceController.getTextByKey(DarkIncomText);
            BrightIncomText = TextReplaceController.getTextByKey(BrightIncomText);
        }
    }
}
