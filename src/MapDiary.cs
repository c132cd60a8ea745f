/*
 * Shows one diary page per level, filled from either a DiaryPage or a CInvestigation entry at that
 * index, and steps through pages with left and right buttons. Start unlocks pages up to the last
 * level in an unbroken run of levels with a medal saved in the profile, then opens the newest of
 * them. openNextPage and openPrivPage move by one within 1..maxIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MapDiary : MonoBehaviour {

	public List<game.DiaryPage> DiaryPages = new List<game.DiaryPage>();
	public List<game.CInvestigation> Investigations = new List<game.CInvestigation>();
	public Text Level;
	public Text Name;
	public Image Photo;
	public Image IncomImage;
	public Text MainText;
	public Text IncomText;
	public Text FinalText;

	public Button LeftButton;
	public Button RightButton;

	public AudioClip BookClip;
	AudioSource audioSource;

	private int maxIndex;
	private int curentIndex;

	// Use this for initialization
	void Start () 
	{
		audioSource = gameObject.AddComponent<AudioSource> ();

		int diaryLength = Mathf.Max (Investigations.Count, DiaryPages.Count);
		maxIndex = diaryLength - 1;
		// Page numbers past 48 map to 1000-based levels, so page 49 checks level 1001. The first
		// level without a medal ends the run: medals on levels 1 to 5 only give maxIndex 5.
		for (int i = 1; i <= diaryLength; i++) 
		{
			int level = i > 48 ? i + 1000 - 48 : i;
			int hasMedal = game.CProfileManager.getProperty ("level" + level + "_medal");
			if(hasMedal <= 0)
			{
				maxIndex = i - 1;
				break;
			}
		}

		if(game.GameController.isMapCheats)maxIndex = diaryLength - 1;

		openPageByIndex (maxIndex);
	}

	public void openNextPage()
	{
		openPageByIndex (curentIndex + 1);
	}
	
	public void openPrivPage()
	{
		openPageByIndex (curentIndex - 1);
	}
	
	
	private void openPageByIndex(int index)
	{
		// Page numbers match level numbers, so index 0 is never shown.
		if(index > maxIndex || index <= 0)return;	
		

		game.CSoundManager.StartSound (this, audioSource, BookClip, 0);

		// A page shows only if either list has a non-null entry at that index, and DiaryPages wins
		// when both do. The sound and the button states update even when nothing is shown.
		if ((index < DiaryPages.Count && DiaryPages [index]) || (index < Investigations.Count && Investigations[index]))
		{
			curentIndex = index;

			// Past 48 the label restarts with a B suffix: index 50 reads 2B.
			string levelName = index > 48 ? (index - 48) + "B" : index.ToString ();
			Level.text = game.TextReplaceController.getTextWithParameter<string>("Level", levelName);
			if(index < DiaryPages.Count && DiaryPages [index])
			{
				openPage (DiaryPages [index]);
			}
			else
			{
				openInvestigations (Investigations [index]);
			}
		}

		LeftButton.interactable = curentIndex > 1;
		RightButton.interactable = curentIndex < maxIndex;

	}

	private void openInvestigations(game.CInvestigation investigation)
	{
		Name.text = game.TextReplaceController.getTextByKey(investigation.Name);
		MainText.text = game.TextReplaceController.getTextByKey(investigation.MainText);
		IncomText.text = game.TextReplaceController.getTextByKey(investigation.BrightIncomText);
		FinalText.text = game.TextReplaceController.getTextByKey(investigation.FinalText);
		Photo.sprite = investigation.Photo;
		IncomImage.sprite = investigation.IncomImage;
	}

	private void openPage(game.DiaryPage diaryPage)
	{
		Name.text = game.TextReplaceController.getTextByKey(diaryPage.Name);
		MainText.text = game.TextReplaceController.getTextByKey(diaryPage.MainText);
		// Diary pages carry no incoming or final text, so these fields are cleared of any earlier
		// investigation's text.
		FinalText.text = string.Empty;
		IncomText.text = string.Empty;
		Photo.sprite = diaryPage.Photo;
		IncomImage.sprite = diaryPage.ExtraImage;
	}




}
