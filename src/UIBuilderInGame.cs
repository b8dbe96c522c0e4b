/*
 * Reacts to in-game listener events. On characterDead it waits 1.5 seconds and then tries to hand
 * play to a relay character, first from PlayerData.m_RelayCharacterList in order and then the
 * current main character; if none qualifies it opens the result stage. On episodeFinish it opens
 * the result stage after 0.5 seconds. firstInit must run to register the listener.
 */
using RennoTro;
using System.Collections;
using System.Collections.Generic;
using Tangent.Game;
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class UIBuilderInGame : UIBuilder, IListener
{    
    public bool isReadyForPlayGame = false;
    public bool isAbleToContinueGame = true;
    public UIBuilderInGame()
    { }

    bool IListener.HandleEvent(string eventName, object data)
    {
        if (eventName == "characterDead")
        {
            StartCoroutine(popupOpenRelay(isAbleToContinueGame));
        }
        else if (eventName == "episodeFinish")
        {   
            StartCoroutine(popupOpenEpisodeFinish());
        }
        
        return true;
    }

    public override void firstInit()
    {
        // Without this registration HandleEvent receives neither characterDead nor episodeFinish.
        MonoSingleton<ListenerManager>.instance.AddListener(this, 0);
        
    }
    public override void againInit()
    {
    }

    IEnumerator popupOpenRelay(bool IsOn)
    {
        yield return new WaitForSeconds(1.5f);

        var Relay = false;
        
        ATBattleManager battleManager = (ATBattleManager)(BattleManager.Instance);
        var characterList = MonoSingleton<PlayerData>.instance.m_RelayCharacterList;	

        for (int i = 0; i < characterList.Count; i++)
        {
            // The first character that qualifies stops the loop, because ActiveCheckRelay has
            // already sent the continue event for it.
            Relay = ActiveCheckRelay(characterList[i]);
            if (Relay) break;
        }
        
        
        if (!Relay)
        {
            // Found by matching ItemId with GetCurCharacterID; Find yields null if nothing
            // matches, and ActiveCheckRelay returns false for null.
            var Maincharacteritem = MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find(item => item.ItemId == MonoSingleton<PlayerData>.instance.GetCurCharacterID());
            Relay = ActiveCheckRelay(Maincharacteritem);
        }

        if (!Relay)
        {
            StartCoroutine (popupOpenEpisodeFinish());
        }
    }

    bool ActiveCheckRelay(PlayerData.UserCharacterItem item)
    {
        ATBattleManager battleManager = (ATBattleManager)(BattleManager.Instance);
        // GetCharacter is called with id 0 when item is null, before the null check returns false.
        var obj = battleManager.GetCharacter((item != null)? item.ItemId : 0);
        if (item == null) { return false; }
        
        
        // A character qualifies when the battle manager returns no object for its id or its
        // normalized HP is above zero.
        if(obj == null || obj.GetNormalizedHP() > 0)
        {
            MonoSingleton<PlayerData>.instance.m_RelayCharacterId = item.ItemId;
            
            StageInGameTimeCount.type = StageInGameTimeCount.pauseType.Revival;
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGameContinue_SelectContinue", MonoSingleton<PlayerData>.instance.m_RelayCharacterId);
            
            return true;
        }
        
        return false;
    }
    

    IEnumerator popupOpenEpisodeFinish()
    {
        yield return new WaitForSeconds(0.5f);
        
        OpenResult();
    }

    void OpenResult()
    {
        MonoSingleton<StageMgr>.instance.SetCurStage("StageResult");

        MonoSingleton<ListenerManager>.instance.SendDirectEvent("OpenUI_StageGameResult");
    }
    
    void resetInOrderToStartGame()
    {
        isAbleToContinueGame = true;
    }
}
