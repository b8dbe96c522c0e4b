/*
 * Shows in-battle UI by hooking BattleManager's creation, HP, death and destroy callbacks. Each
 * mob created while in BATTLE mode gets an HP widget cloned from a shared template and kept in
 * m_uiList, keyed by owner. That widget shows the size of each HP change and is destroyed with its
 * mob. A single icon widget made at start displays the skill icon on request.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Tangent.Game;
using RennoTro;

public class ATBattleUIManager : MonoBehaviour {

    public static ATBattleUIManager Instance;

    GameObject m_mobUITemplate;                      // To Copy From
    Canvas m_parentCanvas;                              //Parent from which the canvases will be found

    private InGameObjectUI m_MainIconUI;
    private List<InGameObjectUI> m_uiList = new List<InGameObjectUI>();

    void Start ()
    {
        // The callbacks are registered before Instance, the template and the canvas are set, so
        // they assume those are ready before any object event fires.
        BattleManager.Instance.SetObjectCallback(OnInGameObjectCreation, OnInGameObjectDestroy, OnInGameObjectHPUpdate, OnInGameObjectDeath);

        Instance = this;

        m_mobUITemplate = MonoSingleton<ObjectMgr>.instance.GetObject("InGameObjectUI");
        m_parentCanvas = BuildUI.Instance.GetCanvas("InGameCanvas");

        OnInGameObjectIconCreation();
    }

    public Canvas GetCanvas()
    {
        return m_parentCanvas;
    }

    void OnInGameObjectCreation(Actor o)
    {
        // Mobs created outside BATTLE mode get no widget, so the later HP and destroy lookups
        // simply find nothing for them.
        if (((ATBattleManager)BattleManager.Instance).GetMode() != ATBattleManager.MODE.BATTLE)
            return;

        if (o is ATMob)
        {
            GameObject newUI = GameObject.Instantiate(m_mobUITemplate);
            newUI.transform.SetParent(m_parentCanvas.transform);
            newUI.transform.position = Vector3.zero;
            RectTransform rect = newUI.GetComponent<RectTransform>();
            // The scale is reset because SetParent keeps world transform by default, which can
            // leave an arbitrary local scale under the canvas.
            rect.localScale = Vector3.one;

            InGameObjectUI iU = newUI.GetComponent<InGameObjectUI>();
            iU.SetUIType(InGameObjectUI.UIType.HP);
            m_uiList.Add(iU);
            iU.SetOwner(o as InGameObject);
        }
    }


    void OnInGameObjectIconCreation()
    {
        // Guards against creating a second icon widget.
        if (m_MainIconUI != null)
            return;

        GameObject newUI = GameObject.Instantiate(m_mobUITemplate);
        newUI.transform.SetParent(m_parentCanvas.transform);
        newUI.transform.position = Vector3.zero;
        RectTransform rect = newUI.GetComponent<RectTransform>();
        rect.localScale = Vector3.one;

        m_MainIconUI = newUI.GetComponent<InGameObjectUI>();
        m_MainIconUI.SetUIType(InGameObjectUI.UIType.Icon);
    }

    public void ShowSkillIcon( Sprite sprite, Sprite sprite_bg )
    {
        if (m_MainIconUI != null)
        {
            m_MainIconUI.ShowSkillIcon( sprite, sprite_bg );
        }
    }
    
    void OnInGameObjectHPUpdate(Actor o, float amount)
    {
        if (o is ATMob)
        {
            InGameObjectUI iU = m_uiList.Find(a => a.GetOwner() == o);
            if (iU != null)
            {
                // Damage and healing both show as a positive number truncated to an int, e.g.
                // -12.7 becomes "12".
                if (amount < 0)
                    amount *= -1;

                iU.ShowText(string.Format("{0}", (int)amount));
            }
        }
    }

    void OnInGameObjectDeath(Actor o)
    {
        // Death is handled exactly like removal, so a mob's widget disappears when it dies.
        OnInGameObjectDestroy(o);
    }

    void OnInGameObjectDestroy(Actor o)
    {
        if (o is ATMob)
        {
            InGameObjectUI iU = m_uiList.Find(a => a.GetOwner() == o);
            if (iU != null)
            {
                GameObject.Destroy(iU.gameObject);
                // Only the first widget matching the owner is destroyed and removed from the list.
                m_uiList.Remove(iU);
            }
        }
    }


}
