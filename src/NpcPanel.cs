/*
 * Shows one NPC page at a time from NpcImages, filling the photo and three texts from keys built
 * on the sprite's name and playing a page sound on each change. Start opens page zero; next and
 * previous move the stored index by one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class NpcPanel : MonoBehaviour {

	public List<Sprite> NpcImages = new List<Sprite>();

	static string nameKey="_name";
	static string textKey="_text";
	static string descriptionKey="_desc";

	public Image Photo;
	public Text Name;
	public Text MainText;
	public Text DescriptionText;
	
	public Button LeftButton;
	public Button RightButton;
	
	public AudioClip BookClip;
	AudioSource audioSource;
	
	private int curentIndex;
	
	// Use this for initialization
	void Start () 
	{
		audioSource = gameObject.AddComponent<AudioSource> ();
		openPageByIndex (0);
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
		// An out-of-range index changes nothing and plays no sound, so an empty list never shows a
		// page.
		if(index >= NpcImages.Count || index < 0)return;	
		
		
		game.CSoundManager.StartSound (this, audioSource, BookClip, 0);

		curentIndex = index;
		Photo.sprite = NpcImages [index];

		// A sprite named X gives the keys X_name, X_text and X_desc.
		string s = NpcImages [index].name;
		Name.text = game.TextReplaceController.getTextByKey (s+nameKey);
		MainText.text = game.TextReplaceController.getTextByKey (s+textKey);
		DescriptionText.text = game.TextReplaceController.getTextByKey (s+descriptionKey);


		LeftButton.interactable = curentIndex > 0;
		RightButton.interactable = curentIndex < (NpcImages.Count-1);
	}


}
