/*
 * Shows one character as an entry in a character scroll list and applies the user's pick when its
 * icon is clicked. SetCharIndex must be called first, because every lookup is keyed by
 * m_MyCharIndex. SelectCharacter sets the entry's look: the icon variant, the new, event and alarm
 * markers, and the selected marker. A click on the icon calls CharacterRefresh, whose path depends
 * on StageMgr's CurPopupName. With no popup open, the pick goes to the active character or to a
 * relay slot, and then the lobby list is rebuilt. With the popup open, the pick goes to
 * StageSetCharacter.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using RennoTro;

public class ListItemSetMyCharacter : ListItem
{
	public UnityEngine.UI.Image		sp_img_CharIcon { get; set; }				// 0
	public UnityEngine.GameObject	sp_obj_EventIcon { get; set; }				// 1
	public UnityEngine.GameObject	sp_obj_NewIcon { get; set; }				// 2
	public UnityEngine.GameObject	sp_obj_SeletImg { get; set; }				// 3
	public UnityEngine.GameObject	sp_obj_SelectedIcon { get; set; }			// 4
	public UnityEngine.UI.Text		sp_txt_SelectedText { get; set; }			// 5
    public UnityEngine.GameObject sp_obj_LevelObj { get; set; }                 // 6
    public UnityEngine.UI.Text sp_txt_Level { get; set; }                 // 7
    public UnityEngine.GameObject sp_obj_ItemAlarm { get; set; }                 // 8

    /// <summary>
    /// A value of -1 means no character is set, and Refresh then leaves the selection frame alone.
    /// </summary>
    public int m_MyCharIndex = -1;
    /// <summary>
    /// This stays 0 in this class, so in popup mode a character whose LevelLimit is 0 only updates
    /// the button state and is never applied.
    /// </summary>
    int m_Setdefalt = 0;
    bool hasCharacter;
    public override void init()
	{

	}

    public override void OnListItemActivated()
	{
        SelectCharacter();
	}

	public void Refresh(bool select = false)
	{
        if (m_MyCharIndex != -1)
        {
            sp_obj_SeletImg.SetActive(select);
        }
    }

    public void SetHasCharacter(bool hasCharacter)
    {
        this.hasCharacter = hasCharacter;
    }

    public void SetCharIndex(int CharIndex)
    {
        m_MyCharIndex = CharIndex;
    }

    public void SelectCharacter()
	{
        // 현재 ListItem이 갖고 있는 캐릭터 정보 가져옴.
        ItemInfo item = ItemTableMgr.instance.GetItemData(m_MyCharIndex);
        // The method returns before any widget is changed, so the entry keeps its earlier markers
        // and icon.
        if (item == null)
        {
            return;
        }

        // 유저가 갖고 있는 캐릭터 리스트 중에 현재 ListItem이 갖고 있는 것과 같은 것이 있는지 찾아봄. 
        PlayerData.UserCharacterItem value = PlayerData.instance.GetUserCharacterList().Find((character) =>
        { return character.ItemId == m_MyCharIndex; });

        // An owned character gets the Icon name plus "nr", and an unowned one gets "dis": an Icon
        // "abc" loads "abcnr" or "abcdis".
        if (value != null)
        {
            sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(item.Icon + "nr");
        }
        else
        {
            sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(item.Icon + "dis");
        }

        // Both markers stay hidden while the lobby is in tag UI mode.
        sp_obj_NewIcon.SetActive(item.NewMark == 1 && !StageLobby.instance.IsOnTagUiMode);
		sp_obj_EventIcon.SetActive(item.EventMark == 1 && !StageLobby.instance.IsOnTagUiMode);

        // 레벨 표시 하지 않게 변경됨
        sp_obj_LevelObj.SetActive(false);
        sp_txt_SelectedText.text = StageLobby.instance.RunnerText(m_MyCharIndex);

        int[] Tempnumbercheck;
        Tempnumbercheck = UINotificationMgr.instance.GetNoticeNumver(UINotificationMgr.PopUpNoticeType.Character_BuyNew); //추가 되는 캐릭아이디를 담음
        // The alarm is only set when this id is in the Character_BuyNew list; otherwise it keeps
        // its earlier state.
        if (Tempnumbercheck != null && Tempnumbercheck.ToList().FindIndex((item2) =>
        { return item2 == item.ItemId; }) != -1)
        {
            sp_obj_ItemAlarm.SetActive(UINotificationMgr.instance.IsNotiveOn(UINotificationMgr.PopUpNoticeType.Character_Gacha, item.ItemId));
        }

        // 캐릭터 설정 창에서 Select 아이콘띄우기.
        if (RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName == string.Empty)
        {
            // 일반적인 슬롯쪽에서 표기.
            sp_obj_SelectedIcon.SetActive(item.ItemId == Active_CharacterController.GetCharacterIndex()
                || MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Find((item3) => { return item3 != null && item3.ItemId == item.ItemId; }) != null);
        }
        else
        {
            // 캐릭터 변경창에서 표기.
            sp_obj_SelectedIcon.SetActive(item.ItemId == PlayerData.instance.GetCurCharacterID() ||
                MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Find((item3) => { return item3 != null && item3.ItemId == item.ItemId; }) != null);
        }
        

        // With no popup, the frame follows the selected marker set above; in the popup, it marks
        // only the character StageSetCharacter now holds.
        Refresh((RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName == string.Empty ? 
            sp_obj_SelectedIcon.activeSelf : item.ItemId == StageSetCharacter.Instance.characterIndex));
    }

    /// <summary>
    /// Puts the user's owned record for this character into relay slot index, or null if the
    /// character is not owned.
    /// </summary>
    void SelectTagCharacterSet(int index)
    {
        // 현재 ListItem이 갖고 있는 캐릭터 정보 가져옴.
        // 유저가 갖고 있는 캐릭터 리스트 중에 현재 ListItem이 갖고 있는 것과 같은 것이 있는지 찾아봄. 
        PlayerData.UserCharacterItem value = PlayerData.instance.GetUserCharacterList().Find((Item) =>
        { return Item.ItemId == m_MyCharIndex; });

        // An existing slot is overwritten; past the end, the record is appended.
        if (PlayerData.instance.m_RelayCharacterList.Count > index)
        {
            PlayerData.instance.m_RelayCharacterList[index] = value; 
        }
        else
        {
            // 만약 캐릭터 0번이 비어 있을 경우.. 
            if (index == 1 && PlayerData.instance.m_RelayCharacterList.Count <= 0)
            {
                // With index 1 and an empty list, a null placeholder fills slot 0 so the record
                // lands at slot 1 and not at slot 0.
                PlayerData.instance.m_RelayCharacterList.Add(null);
            }

            PlayerData.instance.m_RelayCharacterList.Add(value);
        }
    }

    void CharacterRefresh()
    {
        if (RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName == string.Empty)
        {
            // A character already marked as selected is not assigned again; the click only
            // rebuilds the list.
            if (sp_obj_SelectedIcon.activeSelf == false)
            {
                // Runner1 sets the active character, Runner2 fills relay slot 0, and Runner3 fills
                // relay slot 1.
                switch (StageLobby.instance.m_NowSelectTagCharacter)
                {
                    case StageLobby.SelectTagCharacter.Runner1:
                        Active_CharacterController.SetCharacterIndex(m_MyCharIndex);
                        break;
                    case StageLobby.SelectTagCharacter.Runner2:
                        SelectTagCharacterSet(0);
                        break;
                    case StageLobby.SelectTagCharacter.Runner3:
                        SelectTagCharacterSet(1);
                        break;
                }
            }
            // The rebuild runs after any change so that every entry recomputes its selected
            // marker.
            StageLobby.instance.CreateListItem();
        }  
        else 
        {
            // characterIndex is set first, because the refreshes that follow and SelectCharacter's
            // frame check read it.
            StageSetCharacter.Instance.characterIndex = m_MyCharIndex;
            StageSetCharacter.Instance.SetButtonState(null, true);
            StageSetCharacter.Instance.ChageCharacter(m_MyCharIndex);
            //캐릭터 정보 갱신 
            StageSetCharacter.Instance.SetCharacterInfo();
            StageSetCharacter.Instance.RefreshScrollItem_Char();
            StageSetCharacter.Instance.RefreshScrollItem_CharSkill();
        }
    }

    public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);

		// Only the icon object is handled; clicks on any other child do nothing here beyond the
		// base call.
		switch (go.name)
		{
            case "sp_img_CharIcon":
                {
                    int[] Tempnumbercheck;
                    Tempnumbercheck = UINotificationMgr.instance.GetNoticeNumver(UINotificationMgr.PopUpNoticeType.Character_BuyNew); //추가 되는 캐릭아이디를 담음
                    ItemInfo item = ItemTableMgr.instance.GetItemData(m_MyCharIndex);

                    // The first click on a newly bought character records a Character_Gacha notice
                    // and hides its alarm.
                    if (Tempnumbercheck != null && Tempnumbercheck.ToList().FindIndex((item2) =>
                    { return item2 == m_MyCharIndex; }) != -1)
                    {
                        UINotificationMgr.instance.AddNotive(UINotificationMgr.PopUpNoticeType.Character_Gacha, m_MyCharIndex);
                        sp_obj_ItemAlarm.SetActive(false);
                    }

                    if (RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName == string.Empty)
                    { //캐릭 바꾸기 팝업이 켜져 있지 않은 상태(닫혀있는 상태)일때
                        CharacterRefresh();

                        StageLobby.instance.ChangeTagCharacter = true;
                    }
                    else
                    { // 캐릭 바꾸기 팝업이 켜진 상태일때
                        // item is not null-checked here, so the popup path expects item data for
                        // m_MyCharIndex.
                        if (item.LevelLimit != m_Setdefalt)
                        {
                            CharacterRefresh();
                        }
                        else
                        {
                            StageSetCharacter.Instance.SetButtonState(null, true);
                        }
                    }

                    // 캐릭터 상점에서 캐릭터 버튼을 누를 경우 음성을 들려줌.
                    CharacterVoiceMgr.SetVoiceCharacterIndex(m_MyCharIndex);
                    // The event name is built from the enum member name, which gives
                    // "CharacterVoice_ChoiceChar".
                    MonoSingleton<ListenerManager>.instance.SendDirectEvent("CharacterVoice_" + CharacterVoiceMgr.CharacterVoiceType.ChoiceChar.ToString());
                }
				break;
		}
	}
}
