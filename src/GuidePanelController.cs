/*
 * Shows a level guide page: a screenshot sprite loaded from Resources by level number, plus task
 * and strategy texts, beside a paged list of level labels for picking a level. Levels are
 * addressed by one flat index over 48 standard levels followed by 12 collection levels, and the
 * child Text fields show one group of that range at a time. setCurentIndex picks a level. Through
 * SetGroupIndex and RenameAllTexts it relabels the list when the group changes, and
 * SetLoadedSprite then swaps the image and texts. moveGroup pages the list from the up and down
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using game;

public class GuidePanelController : MonoBehaviour {

	public Transform Strings;
	public AudioClip BookClip;

	private AudioSource audioSource;
	private int StandartLevelCount = 48;
	private int ColectionLevelCount = 12;

	private Text[] Texts;
	private Text CurentLevel;
	private Text GuideTasks;
	private Text GuideStrings;
	private Image ScreenImage;
	private RectTransform PointerTransform;
	private int TextsLength;
	private int AllCount;
	/// <summary>
	/// Starts at a value no real index equals, so the first setCurentIndex call is never skipped as
	/// a repeat; its modulo only picks which label gets recoloured black.
	/// </summary>
	private int currentIndex=10000;
	/// <summary>
	/// -1 matches no group, so the first SetGroupIndex call always relabels the list.
	/// </summary>
	private int groupIndex = -1;

	private Button ButtonUp;
	private Button ButtonDown;
	private Scrollbar ScrollbarVertical;

	private string Level="Level";

	// Use this for initialization
	void Start () {
		audioSource = gameObject.AddComponent<AudioSource> ();
		AllCount = StandartLevelCount + ColectionLevelCount;

		CurentLevel = transform.Find ("CurentLevel").GetComponent<Text> ();
		ScreenImage = transform.Find ("ScreenImage").GetComponent<Image>();
		GuideTasks = Strings.Find ("task_body").GetComponent<Text>();
		GuideStrings = Strings.Find ("strategy_body").GetComponent<Text>();

		Transform Pages = transform.Find ("Levels");
		Texts = Pages.GetComponentsInChildren<Text> ();
		PointerTransform = Pages.Find ("Pointer").GetComponent<RectTransform> ();

		ButtonUp = Pages.Find ("ButtonUP").GetComponent<Button> ();
		ButtonDown = Pages.Find ("ButtonDown").GetComponent<Button> ();

		Vector2 oldPointPosition = PointerTransform.anchoredPosition;
		TextsLength = Texts.Length;

		ScrollbarVertical = gameObject.GetComponentInChildren<ScrollRect> ().verticalScrollbar;        

		Level = TextReplaceController.getTextWithParameter<string> (Level, string.Empty);

		/// определение открытого для руководства уровня
		if(CLevelController.Instance)
		{
			// Inside a running level the list is hidden and the guide opens on the level being
			// played.
			Pages.gameObject.SetActive(false);
			int currentLevel=GameController.Current_level_number;

			// Numbers above 1000 are collection levels placed after the standard ones: level 1003
			// gives 1003-1000-1+48 = 50, while level 7 gives index 6.
			if(currentLevel>1000)
			{
				currentLevel=currentLevel-1000-1+StandartLevelCount;
			}
			else
			{
				currentLevel=currentLevel-1;
			}
			setCurentIndex(currentLevel);
		}
		else
		{
			setCurentIndex(0);
		}

		// Puts the pointer back at its scene position, overriding where setCurentIndex placed it.
		PointerTransform.anchoredPosition = oldPointPosition;
	}

	private void setCurentIndex(int newIndex)
	{
		if(newIndex<0)return;
		if(newIndex>=AllCount)return;
		if(currentIndex==newIndex)return;

		// With 12 text fields, index 50 falls in group 4, slot 2.
		SetGroupIndex(newIndex / TextsLength);

		PointerTransform.anchoredPosition = Texts[newIndex%TextsLength].rectTransform.anchoredPosition;
		CurentLevel.text = Texts [newIndex % TextsLength].text;

		Texts [currentIndex % TextsLength].color = Color.black;
		Texts [newIndex % TextsLength].color = Color.cyan;

		SetLoadedSprite (newIndex);

		currentIndex = newIndex;

		CSoundManager.StartSound (this, audioSource, BookClip, 0);

		ScrollbarVertical.value = 1.0f;
	}

	void SetLoadedSprite(int index)
	{
		int levelGroup = index / StandartLevelCount;
		// Reverses the mapping in Start: index 50 gives group 1, so 1000 + 50%48 + 1 = 1003, and
		// index 6 gives 7. The number is both the sprite resource name and the text parameter.
		int levelNumber=(levelGroup>0?1000:0)+index%StandartLevelCount+1;
		string levelKey = levelNumber.ToString();

		/// заменяем изображения
		Sprite cashedSprite = ScreenImage.sprite;
		// The old sprite was held first so it can be released with Resources.UnloadAsset after the
		// new one is assigned.
		ScreenImage.sprite = Resources.Load<Sprite>(levelKey);

		/// выгружаем изображения
		if(cashedSprite)Resources.UnloadAsset(cashedSprite);

		/// Подстановка текста

		GuideTasks.text = TextReplaceController.getTextThroughParametr("ToGuideTask", levelKey);
		GuideStrings.text = TextReplaceController.getTextThroughParametr("ToGuideString", levelKey);
	}

	private void SetGroupIndex(int newGroupIndex)
	{
		if (newGroupIndex == groupIndex)return;

		// The selected level may not be in the new group, so the pointer is moved far off-screen;
		// setCurentIndex places it again when a visible level is chosen.
		PointerTransform.anchoredPosition = new Vector2 (float.MaxValue, 0);
		groupIndex = newGroupIndex;

		RenameAllTexts ();
	}

	private void RenameAllTexts()
	{
		int playeble_group_id = groupIndex * TextsLength;
		for (int i = 0; i < TextsLength; i++)
		{
			// Each label is the localized Level text, a B for indices past the standard levels,
			// then the 1-based number within its kind: index 49 reads as B2.
			Texts[i].text = Level + (playeble_group_id / StandartLevelCount > 0? "B":string.Empty) + (playeble_group_id % StandartLevelCount + 1);
			playeble_group_id++;
		}
	}

	// с текущего отображения
	public void SetActivIndexByCurentGroup(int i)
	{
		// Turns a slot in the visible list into the flat level index.
		setCurentIndex(i+groupIndex*TextsLength);
	}

	public void moveGroup(int to)
	{
		int newIndex = groupIndex + to;

		if(newIndex<0)return;
		// The group count uses integer division of AllCount by the number of text fields.
		if(newIndex>=AllCount/TextsLength)return;

		// Each button is disabled when no group lies beyond it in its direction.
		ButtonUp.interactable = newIndex - 1 >= 0;
		ButtonDown.interactable = newIndex + 1 < AllCount / TextsLength;

		SetGroupIndex (newIndex);    
	}
}
