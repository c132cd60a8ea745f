/*
 * Manages up to six saved players in the main menu. It lists their names, creates, deletes and
 * selects players, and loads the chosen profile together with the shared cursor, volume and
 * difficulty settings. Names are kept under keys PlayerName0, PlayerName1 and so on, with
 * last_player_name naming the player to load on start. loadPlayersName reads the keys in order and
 * fillPlayersName rewrites them without gaps. safetyLoadProfile loads a profile and removes it if
 * its file is missing or fails its hash check. activeIndex marks the highlighted row and is shared
 * by the click, create, delete and select paths.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
public class NewPlayerControl : MonoBehaviour {


	/// <summary>
	/// Prefix of the per-player keys; the row number is appended.
	/// </summary>
	private string key= "PlayerName";

    /// <summary>
    /// Once this many players exist, the create button is disabled.
    /// </summary>
    private int maxPlayerCount=6;

	public List<Text> textFields; // поля имен возможных игроков
	public CMainMenuScene main;

	public Panel deletePanel;
	public Panel createPanel;
	public Button createPanelCanselButton;
	public Button createPanelOkButton;
	public Panel mesagePanel;
	public InputField inputField; // ввод имени нового игрока

	public Text messageField;

	private List<string> playersNames;

	/// выделение текущего игрока
	private int activeIndex=0;

	// Use this for initialization
	void Start () 
	{
		GetComponent<Panel>().Open();

		loadPlayersName();
		// Only ASCII letters and digits get through, because returning '\0' makes the InputField
		// drop the typed character.
		inputField.onValidateInput += delegate(string input, int charIndex, char addedChar) 
		{
			char l=char.ToLower(addedChar);
			
			if(char.IsDigit(addedChar) || (l >= 'a' && l <= 'z'))
				return addedChar;
			
			return '\0';
		};
		
		transform.localPosition = Vector3.zero;

		// безопасная загрузка последних настроек игрока
		string player_name = CProfileManager.GetString("last_player_name",defaultValue());

		// When no player was remembered, the defaultValue sentinel comes back and
		// safetyLoadProfile opens the create panel.
		bool printWelcomeMessege =safetyLoadProfile(player_name);

		Panel mainMenu = gameObject.GetComponent<Panel>();

		// если у нас есть хотябы один сохраненный профиль 
		if (playersNames.Count > 0)
		{
			selectActivePlayer(false);
		}

		// After a successful load, the menu panel closes if it is the current one.
		if (printWelcomeMessege && mainMenu.isCurent)
		{
			mainMenu.Close();
		}
		
		reloadPlayerName();
	}

	
	/// <summary>
	/// Unity runs OnEnable before Start, so on the first enable the list is still null and only the
	/// input is cleared.
	/// </summary>
	void OnEnable () {


		inputField.text = string.Empty;

		string name = CProfileManager.GetString("last_player_name",string.Empty);
		
		if (playersNames != null)
		{
			findActiveIndex(name);

		    transform.Find("Create_button").GetComponent<Button>().interactable = (playersNames.Count < maxPlayerCount);
		}
	}


	void OnDisable () 
    {        
    }

    public Text playerNameOnButton;
    public void reloadPlayerName()
    {
        string name = CProfileManager.getCurrentProfileName();
        playerNameOnButton.text = TextReplaceController.getTextWithParameter<string>("MainMenu_WelcomeTxt", name); 
    }

    bool safetyLoadProfile(string profileName)
    {
        bool isSuccessfulLoad = tryLoadProfile(profileName);
		// Cursor, volume and difficulty settings are applied even when the player's profile failed
		// to load.
		GameController.setSystemCursor(CProfileManager.getCommonProperty("isSystemCursor")==1);

        if (defaultValue()== profileName)
        {
            // если мы пытаемся заменить главный профиль, который не открылся 
            mesagePanel.Close();
            activateCreatePanel(true);
        }

        // A name not in the list selects row Count, which is reset to row 0 just below.
        findActiveIndex(profileName);

        if (activeIndex >= playersNames.Count)
        {
            setActiveIndex(0);
        }

        // загружаем громкости
		game.CSoundManager.setMusicVolume(CProfileManager.getCommonProperty("music_volume") / 100.0f);
		game.CSoundManager.setSoundVolume(CProfileManager.getCommonProperty("sound_volume") / 100.0f);
        // The enum value is used as a toggle position, so modeButtons must follow the order of
        // DIFFICULTY_NAMES.
        setActivModeButtons((int)CProfileManager.CurrentProfileDifficulty);
        return isSuccessfulLoad;
    }

    // пробуем загрузить игрока, если у нас не получается, то перестрахуемся и загрузим главный профиль
    private bool tryLoadProfile(string name)
    {
        READ_PROFILE_RESULT result = CProfileManager.loadProfile(name);
        
        switch (result)
        {
            // Only these two results count as failure. Any other result is saved back and
            // remembered as the last player.
            case READ_PROFILE_RESULT.FILE_NOT_FOUND:
            case READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH:
                {
                    CProfileManager.deleteProfile(name);
                    CProfileManager.DeleteKey("last_player_name");
                    activateMessagePanel("ErrorSaveGameMessage");
                    return false;
                }
        }

        CProfileManager.saveProfile();
        CProfileManager.SetString("last_player_name", name);
		return true;
    }

    private void setActivModeButtons(int index)
    {
        // While this flag is set, reSetDifficulty returns early, so toggles changed here write no
        // difficulty back to the profile.
        flagNotReSetDifficulty = true;
        modeButtons[index].isOn = true;

        for (int i = 0; i < modeButtons.Count; i++)
        {
            if (index == i) continue;
            modeButtons[i].isOn = false;
        }
        flagNotReSetDifficulty = false;
    }

    bool flagNotReSetDifficulty=false;
    public void reSetDifficulty(int difficulty)
    {
        if (flagNotReSetDifficulty) return;
        CProfileManager.CurrentProfileDifficulty=(DIFFICULTY_NAMES)difficulty;
        CProfileManager.saveProfile();
    }

    public List<Toggle> modeButtons; // позиции выбранного уровня сложности

    // подгружаем список игроков
    void loadPlayersName()
    {
        playersNames = new List<string>();

        // загружаем всех игроков
        int i = 0;
        // Reading stops at the first missing key, which is why fillPlayersName keeps keys
        // contiguous. Players that fail checkProfile are deleted, and an error is shown.
        while (CProfileManager.HasKey(key + i))
        {
            string player = CProfileManager.GetString(key + i, string.Empty);

            // безопасновть
            if (CProfileManager.checkProfile(player) == (int)READ_PROFILE_RESULT.SUCCESS)
            {
                playersNames.Add(player);
            }
            else
            {
                activateMessagePanel("ErrorSaveGameMessage");
                CProfileManager.deleteProfile(player);

            }
            i++;
        }

        // Keeps the highlight on the last remaining row if players were dropped.
        if (activeIndex >= playersNames.Count && activeIndex>0)
        {
            setActiveIndex(playersNames.Count - 1);
        }

        if (activeIndex < 0) 
        {
            activeIndex = 0;
        }

        // Rewrites the keys so players skipped above leave no gap.
        fillPlayersName();

        transform.Find("Create_button").GetComponent<Button>().interactable = (playersNames.Count < maxPlayerCount);
    }

    /// <summary>
    /// Испрапления для всех возможных мест фиксируем индекс
    /// </summary>
    /// <param name="searchName"></param>
    void findActiveIndex(string searchName)
    {
        for (int i = 0; i < playersNames.Count; i++)
        {
            if (playersNames[i] == searchName)
            {
                setActiveIndex(i);
                return;
            }
        }

        // When the name is not found, the row just after the last player is selected, which is an
        // empty field while free fields remain.
        setActiveIndex(playersNames.Count);
    }

    private void setActiveIndex(int index)
    {
        // An index at or past the field count is ignored, and the previous highlight stays.
        if (index >= textFields.Count)
            return;

        textFields[activeIndex].color = Color.black;

        textFields[activeIndex].fontStyle = FontStyle.Normal;

        activeIndex = index;

        textFields[activeIndex].color = Color.yellow;

        textFields[activeIndex].fontStyle = FontStyle.Bold;
    }
    
    
    // для сохранения нового количества игроков
    void fillPlayersName()
    {
        // перезаполняем значения текстовых полей и их ключи 
        for (int i = 0; i < playersNames.Count; i++)
        {
            // Keys are rewritten from 0 up, so after a removal later players shift down a slot:
            // deleting row 1 of three moves the old PlayerName2 to PlayerName1.
            CProfileManager.DeleteKey(key + i);
            
            textFields[i].text = playersNames[i];
            
            CProfileManager.SetString(key + i, playersNames[i]);
        }
        
        // затираем остальные ключи
        for (int i = playersNames.Count; i < textFields.Count; i++)
        {
            // Keys past the list are deleted up to the number of text fields.
            CProfileManager.DeleteKey(key + i);
            
            textFields[i].text = string.Empty;
        }
        
        CProfileManager.saveProfile();
    }
	
    // отслеживание главного окна
    void OnMouseDown()
    {
        if (deletePanel.isCurent) return;
        if (createPanel.isCurent) return;
        if (mesagePanel.isCurent) return;
		
		Vector3 mouseWorldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		// Row height comes from the first and last fields, spread evenly. Fields from y=5 to y=0
		// with 6 rows give dy=1, and a click at y=3.2 gives (5.5-3.2)/1 = 2.3, which is row 2. At
		// least two fields are needed.
		float dy = (textFields[0].transform.position.y - textFields[textFields.Count - 1].transform.position.y) / (textFields.Count - 1);
		int itemIndex = (int)(((textFields[0].transform.position.y + (dy / 2.0f)) - mouseWorldPoint.y) / dy);
		// Clicks below the last player pick the last player.
		if(itemIndex>=playersNames.Count) itemIndex=playersNames.Count-1;
		
		if(itemIndex<0) itemIndex = 0;
		
		setActiveIndex( itemIndex );
    }

	// панель создания имени
	public void activateCreatePanelIfNeeded()
	{
		activateCreatePanel(playersNames.Count <= 0);
	}

    public void activateCreatePanel(bool isActivate)
    {
        if (isActivate)
        {
            createPanel.Open();
            inputField.text = string.Empty;
            inputField.ActivateInputField();

			// With no players the create panel can be neither cancelled nor closed with Esc, so a
			// first player has to be made.
			createPanelCanselButton.interactable = (playersNames.Count != 0);
			Panel.isIgnorEsc=(playersNames.Count == 0);
			OnTextChange();
        }
        else
        {
			Panel.isIgnorEsc = false;
			createPanel.Close();
        }
    }

    public void OnTextChange()
    {
        
        // OK needs non-empty text matching no existing name, ignoring case.
        createPanelOkButton.interactable = (inputField.text.Length > 0);
        for (int i = 0; i < playersNames.Count; i++)
        {
            if (playersNames[i].ToLower() == inputField.text.ToLower())
            {
                createPanelOkButton.interactable = false;
            }
        }
    }

    string defaultValue()
    {
        return "%#$!";
    }

    // создание нового имени
    public void createNewPlayer()
    {        
		// True when no last player is stored, meaning this is the first player; the menu then
		// closes after creation.
		bool bFirstStart = (defaultValue() == CProfileManager.GetString("last_player_name", defaultValue()));

        string newName = inputField.text;

        if (newName == string.Empty)return;

        // если имя уже есть то возвращемся обратно
        foreach (string name in playersNames)
        {
            // This comparison is exact; case-insensitive duplicates are blocked earlier, when
            // OnTextChange disables OK.
            if (name == newName)
            {
                return;
            }
        }

        // At the cap nothing is created, but the panel still closes below.
        if (playersNames.Count < maxPlayerCount)
        {
            // The highlight moves to the new row before the name is added, and fillPlayersName
            // then stores its key.
            setActiveIndex(playersNames.Count);

            playersNames.Add(newName);
            
            fillPlayersName();

            CProfileManager.createProfile(newName);
            CProfileManager.SetString("last_player_name", newName);

            selectActivePlayer(false);
        }
        activateCreatePanel(false);

		if(bFirstStart)
		{
            gameObject.GetComponent<Panel>().Close();
		}
		transform.Find("Create_button").GetComponent<Button>().interactable = (playersNames.Count < maxPlayerCount);

        inputField.text=string.Empty;
    }

    
    // удаление активного игрока
    public void deleteActivePlayer()
    {
        if (activeIndex >= playersNames.Count)return;

        string lastActiveName = playersNames[activeIndex];
        playersNames.RemoveAt(activeIndex);

        // When the last row was removed the highlight moves up one; otherwise it stays and now
        // points at the following player.
        if (activeIndex >= playersNames.Count && activeIndex > 0)
        {
            setActiveIndex(activeIndex-1);
        }

        fillPlayersName();

        CProfileManager.deleteProfile(lastActiveName);

        if (playersNames.Count > 0)
        {
            selectActivePlayer(false);
        }
        else // если мы удалили последнего игрока
        {
			// With no players left, the sentinel is stored as the last name and the create panel
			// is forced open.
			CProfileManager.SetString("last_player_name", defaultValue());
            activateCreatePanel(true);
        }
		transform.Find("Create_button").GetComponent<Button>().interactable = (playersNames.Count < maxPlayerCount);
    }

    // загрузка активного игрока
    public void selectActivePlayer(bool need_close_panel = true)
    {
        if (activeIndex >= playersNames.Count)return;
        

        string activeName = playersNames[activeIndex];

        // A profile that fails to load is also removed from the list.
        if (!safetyLoadProfile(activeName))
        {
            deleteActivePlayer();
        }

        if (need_close_panel)
        {
            GetComponent<Panel>().Close();
        }

        reloadPlayerName();
    }

    public void closePanel()
    {
        GetComponent<Panel>().Close();
    }

    public void activateMessagePanel(string mesage)
    {
		mesagePanel.Open();
		messageField.text = game.TextReplaceController.getTextByKey(mesage);
    }
}
}
