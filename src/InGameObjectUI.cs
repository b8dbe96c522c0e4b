/*
 * Keeps a small UI element over an InGameObject. Each frame it projects the owner's world position
 * onto the battle canvas and, in HP mode, fills the bar with the owner's normalized HP. ShowText
 * shows floating text with a random hit sound and hides it after 3 seconds. ShowSkillIcon attaches
 * the element to the main battle object and shows the icon background for 2 seconds.
 */
using System;
using System.Collections;
using RennoTro;
using Tangent.Game;
using UnityEngine;
using UnityEngine.UI;

public class InGameObjectUI : MonoBehaviour
{
    private UIType uiType;
    private InGameObject m_owner;
    public Image m_hpBar;
    public Text m_text;
    public Image m_skillIconBg;
    public Image m_skillicon;
    public Animator m_animator;
    private RectTransform m_rectTransform;
    private float m_refreshTime;

    public InGameObject GetOwner()
    {
        return m_owner;
    }

    private void Hide()
    {
        m_animator.Play("Hide");
    }

    private IEnumerator ShowSkillIcon_Coroutine()
    {
        m_skillIconBg.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        m_skillIconBg.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Drops a Hide still scheduled from before the object was disabled, so a reused element is
        // not hidden early.
        CancelInvoke("Hide");
    }

    public void SetOwner(InGameObject o)
    {
        m_owner = o;
    }

    private void SetHP(float ratio)
    {
        m_hpBar.fillAmount = ratio;
    }

    public void SetUIType(UIType type)
    {
        this.uiType = type;
        m_text.gameObject.SetActive(false);
        m_hpBar.gameObject.SetActive(type == UIType.HP);
        m_skillIconBg.gameObject.SetActive(type == UIType.Icon);
        m_skillicon.gameObject.SetActive(type == UIType.Icon);
    }

    public void ShowSkillIcon(Sprite img, Sprite img_bg)
    {
        m_owner = ((ATBattleManager) BattleManager.Instance).GetMain();
        m_skillicon.sprite = img;
        m_skillIconBg.sprite = img_bg;
        // The coroutine is started by name, so this stop cancels a previous run and the 2-second
        // timer restarts.
        StopCoroutine("ShowSkillIcon_Coroutine");
        StartCoroutine("ShowSkillIcon_Coroutine");
    }

    public void ShowText(string t)
    {
        // Cancelling first gives each new text a full 3 seconds before Hide.
        CancelInvoke("Hide");
        // The int overload excludes the upper bound, so the sound is MonsterHit01 or MonsterHit02.
        int num = UnityEngine.Random.Range(1, 3);
        SoundMgr.PlaySound2D(ESOUND_TYPE.Effect, "MonsterHit0" + num);
        m_refreshTime = TimeManager.time;
        m_text.text = t;
        m_animator.Play("TextEffect", -1, 0f);
        Invoke("Hide", 3f);
    }

    private void Start()
    {
        m_rectTransform = base.GetComponent<RectTransform>();
    }

    private void Update()
    {
        UpdatePos();
        switch (uiType)
        {
            case UIType.HP:
                SetHP(m_owner.GetNormalizedHP());
                break;

            case UIType.Icon:
                break;
        }
    }

    private void UpdatePos()
    {
        if (m_owner != null)
        {
            Canvas canvas = ATBattleUIManager.Instance.GetCanvas();
            Vector2 vector = TomInGameCamera.Instance.GetComponentInChildren<Camera>().WorldToViewportPoint(m_owner.transform.position);
            RectTransform component = canvas.GetComponent<RectTransform>();
            // Maps viewport 0..1 to canvas units centred on zero: on a 1920×1080 canvas, viewport
            // (0.75, 0.5) becomes (480, 0).
            Vector2 vector3 = new Vector2((vector.x * component.sizeDelta.x) - (component.sizeDelta.x * 0.5f),
                (vector.y * component.sizeDelta.y) - (component.sizeDelta.y * 0.5f));
            m_rectTransform.anchoredPosition = vector3;
        }
    }

    public enum UIType
    {
        HP,
        Icon
    }
}
