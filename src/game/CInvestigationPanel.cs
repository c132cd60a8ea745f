/*
 * Drives a modal investigation panel built from a CInvestigation prefab. It shows the resources
 * the investigation needs against what the level inventory holds, and pays them in for a single
 * reward. Start instantiates the prefab, fills one image per required non-base unit and one
 * image-and-text slot per needed base resource, then subscribes to the level's resource-change
 * event. Each change rewrites the quest counter and, the first time every non-base unit is
 * covered, opens the panel. OnEnable pauses time and recolours the slots; the closing paths set
 * timeScale back to 1, and InvestigateClick finishes the panel for good.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CInvestigationPanel : MonoBehaviour
    {
        Color DarkColor = Color.white;
        Color RedColor = Color.white;
        public CInvestigation PrefrabInvestigation;

        public Text Name;
		public Image Photo;

        public Text MainText;
        public Text ResNameAndCount;
        public Text IncomText;
        public Image IncomImage;
        public Image QuestionMark;
        public Text FinalText;

        public Image[] BaseResImages;
        public Text[] BaseResTexts;
        public Image[] NotBaseResImages;

        public Text questResHolder;
        public Button InvestigateButton;

        public GameObject Rame;

        public AudioClip OpenClip;
        public AudioClip InvistigationComplite;

        AudioSource audioSource;

        bool isInvestigated;
		int autoOpen; 
        Animator questAnimator;
        bool isComplite;

        void Start()
        {
            if (isInvestigated)
            {
                return;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            GetComponent<Image>().enabled = true;
            // Hides the panel itself once its children and background are switched on; the setup
            // below still runs to the end.
            gameObject.SetActive(false);

            questAnimator = questResHolder.transform.parent.parent.GetComponent<Animator>();
            if (PrefrabInvestigation == null)
            {
                questAnimator.gameObject.SetActive(false);
                return;
            }

            PrefrabInvestigation = Instantiate<CInvestigation>(PrefrabInvestigation);
			PrefrabInvestigation.transform.SetParent (transform);
            PrefrabInvestigation.LocalizeAllText();

            Name.text = PrefrabInvestigation.Name;
            MainText.text = PrefrabInvestigation.MainText;
            FinalText.text = PrefrabInvestigation.FinalText;
            FinalText.gameObject.SetActive(false);

            ResNameAndCount.text = PrefrabInvestigation.DarkIncomText;

            int curNotResIndex = 0;
            // Adds one image per required unit, in NeedRes order. OnEnable colours them walking
            // the same order, so both loops must skip the same base keys.
            foreach (var item in PrefrabInvestigation.NeedRes)
            {
                if (ResourceList.isBase(item.Key))
                {
                    continue;
                }
                for (int j = 0; j < item.Value; j++)
                {
                    NotBaseResImages[curNotResIndex].sprite = item.Key;
                    curNotResIndex++;
                }
            }

            for (; curNotResIndex < NotBaseResImages.Length; curNotResIndex++)
            {
                NotBaseResImages[curNotResIndex].gameObject.SetActive(false);
            }


            int curBaseRewIndex = 0;
            for (int i = 0; i < ResourceList.BaseResources.Length; i++)
            {
                var curSprite = ResourceList.BaseResources[i];
                if (PrefrabInvestigation.NeedRes.ContainsKey(curSprite) == false)
                {
                    continue;
                }
                if (PrefrabInvestigation.NeedRes[curSprite] > 0)
                {
                    BaseResImages[curBaseRewIndex].sprite = curSprite;
                    curBaseRewIndex++;
                }
            }
            for (; curBaseRewIndex < BaseResImages.Length; curBaseRewIndex++)
            {
                BaseResImages[curBaseRewIndex].gameObject.SetActive(false);
                BaseResTexts[curBaseRewIndex].gameObject.SetActive(false);
            }

			bool isSameSpriteButtons = true;
			Sprite firstSprite = NotBaseResImages[0].sprite;
			// Compares only the visible images, stopping at the first hidden one; if they all
			// share a sprite, the quest counter's parent image shows it.
			for (int i = 1; i < NotBaseResImages.Length && NotBaseResImages[i].gameObject.activeSelf ; i++) {
				isSameSpriteButtons &= firstSprite == NotBaseResImages[i].sprite;
			}
			if (isSameSpriteButtons) {
				Image questResImage = questResHolder.gameObject.GetComponentInParent<Image> ();
				questResImage.sprite = firstSprite;
			}

            RedColor = questResHolder.color;
			DarkColor = IncomImage.color;

            IncomText.text = PrefrabInvestigation.DarkIncomText;
            IncomImage.sprite = PrefrabInvestigation.IncomImage;
			Photo.sprite = PrefrabInvestigation.Photo;

			Rame.SetActive (PrefrabInvestigation.isPhoto);
			IncomImage.gameObject.SetActive (!Rame.activeSelf);

            CLevelController.Instance.OnResourceCountChange.AddListener(rewriteNotBaseResText);
            rewriteNotBaseResText();

            // OnEnable is called by hand now that the colours are set, and the time scale it
            // zeroes is put back so this setup does not pause the game.
            float time = Time.timeScale;
            OnEnable();
            Time.timeScale = time;

            audioSource = gameObject.AddComponent<AudioSource>();
        }

        public void OnClose()
        {
            Time.timeScale = 1;
        }
     

        void OnEnable()
        {
            if (isComplite || PrefrabInvestigation == null)
            {
                gameObject.SetActive(false);
                questResHolder.transform.parent.parent.gameObject.SetActive(false);
                return;
            }
            // DarkColor stays white until Start copies IncomImage's colour; in that state the
            // slots are not filled yet, so nothing is recoloured.
            if (DarkColor == Color.white)
            {
                return;
            }

            Time.timeScale = 0f;
            if (gameObject.activeSelf)
            {
                openPanel();
            }

            Debug.Log("OnEnable");

            string curResResult = NotBaseResText();

            ResNameAndCount.text = PrefrabInvestigation.NeedNotBaseResName + ' ' + curResResult;
            string[] counts = curResResult.Split('/');
            // The counter text has the form owned/needed; for example, "2/3" turns the line red.
            ResNameAndCount.color = int.Parse(counts[0]) < int.Parse(counts[1]) ? Color.red : Color.black;

            int curIndex = 0;
            foreach (var item in PrefrabInvestigation.NeedRes)
            {
                if (ResourceList.isBase(item.Key))
                {
                    continue;
                }
                int curProtoCount = CLevelController.Instance.getInventoryObjectCount(item.Key);
                for (int j = 0; j < item.Value; j++)
                {
                    // Units up to the owned count are lit: needing 3 and owning 1 gives one white
                    // and two dark images.
                    NotBaseResImages[curIndex].color = j < curProtoCount ? Color.white : DarkColor;
                    curIndex++;
                }
            }

            int curBaseRewIndex = 0;
            int baseResCount = 0;
            for (; curBaseRewIndex < ResourceList.BaseResources.Length; curBaseRewIndex++)
            {
                var curSprite = ResourceList.BaseResources[curBaseRewIndex];
                if (PrefrabInvestigation.NeedRes.ContainsKey(curSprite) == false)
                {
                    continue;
                }
                if (PrefrabInvestigation.NeedRes[curSprite] > 0)
                {
                    int curInventoryCount = CLevelController.Instance.getInventoryObjectCount(curSprite);
                    int needResCount = PrefrabInvestigation.NeedRes[curSprite];
                    // The owned count is capped at the need, so owning 7 of 5 shows "5/5" in
                    // black.
                    curInventoryCount = Mathf.Min(curInventoryCount, needResCount);
                    BaseResTexts[baseResCount].text = (curInventoryCount).ToString() +  '/' + needResCount;
                    BaseResTexts[baseResCount].color = curInventoryCount < needResCount ? Color.red : Color.black;

                    baseResCount++;
                }
            }
            // The button is enabled only when the level reports all NeedRes amounts as available.
            InvestigateButton.interactable = CLevelController.Instance.EnoughResources(PrefrabInvestigation.NeedRes);
        }

        void openPanel()
        {
            CSoundManager.StartSound(this, audioSource, OpenClip, 0);

            // Sets up scale = a·t² + b·t + 1 for t running from −1/3 to 0. With begScale 0.055 and
            // endScale −0.015, a is −0.63 and b is −0.165: the scale starts at 0.985, peaks near
            // 1.011 at t≈−0.13, and ends at 1.
            t = -1f / 3f;
            float minScale = 0.00999999f;
            float endScale = -0.014999986f;
            float begScale = minScale * 4f - endScale;

            a = (endScale - begScale) / (t * t);
            b = begScale / t;
        } 

        float t;
        float a;
        float b;

        void Update()
        {
            // A t of zero or above means no opening animation is running.
            if (t >=0)
            {
                return;
            }
            float curScale = (a * t + b) * t + 1;
            transform.localScale = Vector3.one * curScale;
            // Advances by fixedDeltaTime once per frame, which timeScale does not affect, so the
            // animation plays while OnEnable has time paused. On passing zero, the scale is
            // snapped to exactly 1.
            t += Time.fixedDeltaTime;
            if (t <0)
            {
                return;
            }
            transform.localScale = Vector3.one ;
        }  

        public void InvestigateClick()
        {
            if (isInvestigated)
            {
                return;
            }
            // Returns without any change when the level controller reports the resources are not
            // enough.
            if (!CLevelController.Instance.EnoughAndConsiderPrice(PrefrabInvestigation.NeedRes))
            {
                return;
            }
            CSoundManager.StartSound(this, audioSource, InvistigationComplite, 0);
            isInvestigated = true;

            ResourceList resultResources = new ResourceList();
            // Grants exactly one unit of the investigation's income resource.
            resultResources.Add(PrefrabInvestigation.Incom, 1);
            CLevelController.Instance.AddResource(resultResources);

            InvestigateButton.gameObject.SetActive(false);
            IncomImage.color = Color.white;
            IncomText.text = PrefrabInvestigation.BrightIncomText;
            FinalText.gameObject.SetActive(true);

            QuestionMark.gameObject.SetActive(false);
            IncomImage.gameObject.SetActive(true);
            Rame.SetActive(false);

            questResHolder.transform.parent.parent.gameObject.SetActive(false);
            // isComplite makes any later OnEnable hide the panel and the quest counter at once.
            isComplite = true;
        }

        private string NotBaseResText()
        {
            int curProtoCount = 0;
            int needResCount = 0;

            foreach (var item in PrefrabInvestigation.NeedRes)
            {
                if (ResourceList.isBase(item.Key)) {
                    continue;
                }
                int curInventoryCount = CLevelController.Instance.getInventoryObjectCount(item.Key);
                // Each non-base resource adds the lesser of owned and needed, so a surplus of one
                // kind cannot cover another.
                curProtoCount += curInventoryCount < item.Value ? curInventoryCount : item.Value;
                needResCount += item.Value;
            }
            if (curProtoCount == needResCount)
            {
                questAnimator.Play("brightAndNormal");

                // autoOpen limits the automatic opening to the first time all units are covered.
                // OnEnable calls this method again, and autoOpen is already 1 by then, so the
                // calls stop there.
                if (autoOpen <=0)
                {
					autoOpen++;
					gameObject.SetActive (true);
					OnEnable ();
                }
            }
            else
            {
                questAnimator.Play("empty");
            }
            return curProtoCount.ToString() + '/' + needResCount.ToString();
        }

        void rewriteNotBaseResText()
        {
            questResHolder.text = NotBaseResText();
        }

        /// <summary>
        /// Clicking the panel hides it and resumes time.
        /// </summary>
        void OnMouseUp()
        {
            gameObject.SetActive(false);
            Time.timeScale = 1;
        }
    }
}
