/*
 * Shows a tooltip bubble listing a resource cost, income, hero portrait, picture and before/after
 * building counts, and reveals it after a short delay. ShowBubble fills the rows and parks the
 * bubble at z 100. Update waits until endTime, then showBubble moves it to z -25 and clamps it
 * inside its parent. hideBubble pushes it to z -100, so visibility is tracked by depth, not by
 * deactivating the object. Start must run before ShowBubble, because it caches the row Texts,
 * Images and colours and subscribes UpdateBubble to resource-count changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public struct BubbleInfo
	{
		public string title;
		public Vector2 position;
		public ResourceList needRes;
		public ResourceList incomRes;
		public E_PEOPLE_TYPE hero;
		public Sprite bigSprite;
		public Sprite buildingIncom;
		public int nowCount;
		public int afterCount;
		/// <summary>
		/// Seconds between ShowBubble and the bubble moving to its visible depth.
		/// </summary>
		public float deltaTime;
		/// <summary>
		/// Defaults give a 0.5 s delay, no building sprite and zero counts, which hides the Now and
		/// After rows. The hero defaults to E_TIME, which ShowBubble treats as no hero.
		/// </summary>
		public BubbleInfo(string _title, Vector2 _position, ResourceList _needRes = null, ResourceList _incomRes = null, E_PEOPLE_TYPE _hero = E_PEOPLE_TYPE.E_TIME, Sprite _bigSprite = null)
		{
			title = _title;
			position = _position;
			needRes = _needRes;
			incomRes = _incomRes;
			hero = _hero;
			bigSprite = _bigSprite;
			buildingIncom = null;
			nowCount = 0;
			afterCount = 0;
			deltaTime = 0.5f;
		}
	}
	public class CBubble : MonoBehaviour
	{
		public GameObject bubble;
		RectTransform bubbleRectTransform;
		public Text Title;
		public GameObject NeedRow;
		public GameObject IncomeRow;
		public GameObject NowRow;
		public GameObject AfterRow;
		public Image HeroImage;
		public Image Picture;

		public Sprite[] PeopleTypeToSprite;
		public AudioClip BubleStartSound;
		public AudioClip BubleClickSound;
		public AudioClip BubleBadClickSound;
		public AudioClip BubleNeedResourcesSound;
		AudioSource audioSource;

		List<Text> incomeTexts = new List<Text>();
		List<Text> needTexts = new List<Text>();
		List<Image> incomeImage = new List<Image>();
		List<Image> needImage = new List<Image>();
		BubbleInfo bubbleInfo;
		Text nowText;
		Image nowImage;
		Text afterText;
		Image afterImage;
		Color defaultColor;
		Color brightColor;

		float endTime;
		bool isTimeSet;

		void Start()
		{
			bubble.SetActive(true);
			bubbleRectTransform = bubble.GetComponent<RectTransform>();
			incomeTexts.AddRange(IncomeRow.GetComponentsInChildren<Text>());
			// The first Text under each row is dropped so that texts[i] and images[i] pair by
			// index in fillBubbleLine; the Image lists keep every entry.
			incomeTexts.RemoveAt(0);
			needTexts.AddRange(NeedRow.GetComponentsInChildren<Text>());
			needTexts.RemoveAt(0);

			incomeImage.AddRange(IncomeRow.GetComponentsInChildren<Image>());
			needImage.AddRange(NeedRow.GetComponentsInChildren<Image>());
			// Index 1 takes the second Text under the row as the count label, so each of these
			// rows needs at least two Texts.
			nowText = NowRow.GetComponentsInChildren<Text>()[1];
			afterText = AfterRow.GetComponentsInChildren<Text>()[1];
			nowImage = NowRow.GetComponentInChildren<Image>();
			afterImage = AfterRow.GetComponentInChildren<Image>();

			// Colours come from the prefab: the need row's text colour becomes the not-enough
			// colour, and the income row's becomes the normal one.
			brightColor = needTexts[0].color;
			defaultColor = incomeTexts[0].color;
			// Keeps the need row's amounts and colours current while resources change.
			CLevelController.Instance.OnResourceCountChange.AddListener(UpdateBubble);
			audioSource = gameObject.AddComponent<AudioSource>();
		}

		public void ShowBubble(BubbleInfo _bubbleInfo)
		{
			// A null title leaves everything untouched, including any reveal still pending.
			if (_bubbleInfo.title == null)
				return;
			CSoundManager.StartSound(this, audioSource, BubleStartSound);
			bubbleInfo = _bubbleInfo;

			Title.text = TextReplaceController.getTextByKey(bubbleInfo.title);
			TextReplaceController.setTextParametr(Title);

			NeedRow.SetActive(fillBubbleLine(bubbleInfo.needRes, needImage, needTexts, true));
			// Income bonuses are applied before display, and the boosted list replaces
			// bubbleInfo.incomRes.
			bubbleInfo.incomRes = CLevelController.Instance.UseAllIncomeResourcesBonus(bubbleInfo.incomRes);
			IncomeRow.SetActive(fillBubbleLine(bubbleInfo.incomRes, incomeImage, incomeTexts));

			// Indexed by enum value, so PeopleTypeToSprite needs an entry for every value, E_TIME
			// included, even though that one is hidden.
			HeroImage.sprite = PeopleTypeToSprite[(int)bubbleInfo.hero];
			HeroImage.gameObject.SetActive(bubbleInfo.hero != E_PEOPLE_TYPE.E_TIME);

			Picture.sprite = bubbleInfo.bigSprite;
			Picture.gameObject.SetActive(bubbleInfo.bigSprite != null);

			// The bonus-adjusted counts are written only to the parameter copy; bubbleInfo keeps
			// the raw counts. A zero count skips the bonus and hides its row.
			if (_bubbleInfo.buildingIncom)
			{
				nowImage.sprite = _bubbleInfo.buildingIncom;
				afterImage.sprite = _bubbleInfo.buildingIncom;
				if (_bubbleInfo.nowCount > 0)
				{
					_bubbleInfo.nowCount = CLevelController.Instance.UseAllIncomeResourcesBonus(_bubbleInfo.buildingIncom, _bubbleInfo.nowCount);
				}
				if (_bubbleInfo.afterCount > 0)
				{
					_bubbleInfo.afterCount = CLevelController.Instance.UseAllIncomeResourcesBonus(_bubbleInfo.buildingIncom, _bubbleInfo.afterCount);
				}
				nowText.text = _bubbleInfo.nowCount.ToString();
				afterText.text = _bubbleInfo.afterCount.ToString();

				TextReplaceController.setTextParametr(nowText);
				TextReplaceController.setTextParametr(afterText);

				NowRow.SetActive(_bubbleInfo.nowCount > 0);
				AfterRow.SetActive(_bubbleInfo.afterCount > 0);
			}
			else
			{
				NowRow.SetActive(false);
				AfterRow.SetActive(false);
			}

			// Restarts the reveal timer, so a second call inside the delay postpones the reveal.
			// The pivot y of -0.17 puts the rect just above the point, and z 100 keeps
			// isBubbleVisible false until showBubble.
			endTime = Time.time + _bubbleInfo.deltaTime;
			isTimeSet = true;
			bubbleRectTransform.pivot = new Vector2(0.5f, -0.17f);
			bubbleRectTransform.transform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, 100);

		}

		void UpdateBubble()
		{
			// Nothing here deactivates bubble after Start, so this refresh also runs while it is
			// hidden at z -100.
			if (!bubble.activeSelf)
				return;

			NeedRow.SetActive(fillBubbleLine(bubbleInfo.needRes, needImage, needTexts, true));
		}

		void Update()
		{
			// One-shot reveal: isTimeSet is cleared after showBubble runs, or by hideBubble.
			if (!isTimeSet)
				return;
			if (Time.time < endTime)
				return;
			showBubble();
			isTimeSet = false;
		}

		void showBubble()
		{
			bubbleRectTransform.transform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, -25);
			Vector2 bubblePos = bubbleRectTransform.anchoredPosition;
			// Bounds are half the parent's sizeDelta, so offsets are measured from the parent's
			// centre.
			Vector2 parentSize = bubble.transform.parent.GetComponent<RectTransform>().sizeDelta / 2;
			// If the top would come within 15 units of the parent's top edge, the pivot flips to
			// 1.17 and the bubble hangs below the point. For example, a parent height of 600 gives
			// a bound of 300; at y 200 with height 90, 200 + 90 + 15 = 305 ≥ 300, so it flips.
			if (bubblePos.y + bubbleRectTransform.sizeDelta.y + 15 >= parentSize.y)
			{
				bubbleRectTransform.pivot = new Vector2(0.5f, 1 + 0.17f);
			}
			// Horizontal clamp: a parent width of 800 and bubble width of 200 give maxDelta 300,
			// so x 350 becomes 300 and x -350 becomes -300.
			float maxDelta = parentSize.x - bubbleRectTransform.sizeDelta.x / 2;
			if (bubblePos.x > maxDelta)
			{
				bubblePos.x = maxDelta;
			}
			else if (bubblePos.x < -maxDelta)
			{
				bubblePos.x = -maxDelta;
			}
			bubbleRectTransform.anchoredPosition = bubblePos;
		}

		public void hideBubble()
		{
			// Keeps x and y and cancels any pending reveal.
			bubbleRectTransform.transform.position = new Vector3(bubbleRectTransform.transform.position.x, bubbleRectTransform.transform.position.y, -100);
			isTimeSet = false;
		}

		public bool isBubbleVisible()
		{
			// True only at exactly the z that showBubble assigns.
			return bubble.activeSelf && bubble.transform.position.z == -25;
		}

		/// <summary>
		/// Fills slots in the order res enumerates, skipping non-positive amounts and resources
		/// that isNeedShow rejects. Entries beyond the smaller of the two slot counts are dropped,
		/// and unused slots are hidden. For example, with 3 slots and {a:2, b:0, c:5}, slots 0 and
		/// 1 are filled, slot 2 is hidden and the result is true. A false result (null list or
		/// nothing shown) lets the caller hide the whole row.
		/// </summary>
		bool fillBubbleLine(ResourceList res, List<Image> images, List<Text> texts, bool isChangeColor = false)
		{
			if (res == null)
				return false;
			int lineCount = Math.Min(images.Count, texts.Count);
			int count = 0;
			foreach (var r in res)
			{
				if (count >= lineCount)
					break;
				if (r.Value <= 0)
				{
					continue;
				}
				if(!ResourceList.isNeedShow(r.Key))
				{
					continue;
				}
				texts[count].text = r.Value.ToString();
				TextReplaceController.setTextParametr(texts[count]);
				images[count].sprite = r.Key;
				if(isChangeColor)
				{
					bool isEnoughResource = CLevelController.Instance.EnoughResource(r.Key, r.Value);
					// On the need row, an amount the player can't cover is drawn in brightColor.
					texts[count].color = isEnoughResource? defaultColor:brightColor;
				}
				count++;
			}
			for (int i = 0; i < lineCount; i++)
			{
				bool isUsing = i < count;

				images[i].gameObject.SetActive(isUsing);
				texts[i].gameObject.SetActive(isUsing);
			}
			return count != 0;
		}

		internal void NeedResourcesSound()
		{
			CSoundManager.StartSound(this, audioSource, BubleNeedResourcesSound);
		}

		public void ClickSound()
		{
			CSoundManager.StartSound(this, audioSource, BubleClickSound);
		}

		public void BadClickSound()
		{
			CSoundManager.StartSound(this, audioSource, BubleBadClickSound);
		}
	}
}
