/*
 * Shows one reward entry, an item or a character piece, with its name and count. SetInfo stores
 * the item and count and draws them, and OnListItemActivated redraws from the stored values.
 */
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
/// <summary>
/// Required GameObjects 
/// 1. sp_img_ItemFrame01
/// 2. sp_img_ItemIcon01
/// 3. sp_img_CharacterIcon01
/// 4. sp_obj_CharacterPiece01
/// 5. sp_txt_ItemNameAndCount01
/// </summary>

public class ListItemResultRewardItem : ListItem
{
	#region UIObjects
    public Image sp_img_ItemFrame01 { get; set; }
    public Image sp_img_ItemIcon01 { get; set; }
    public Image sp_img_CharacterIcon01 { get; set; }

    public GameObject sp_obj_CharacterPiece01 { get; set; }
    
    public Text sp_txt_ItemNameAndCount01 { get; set; }
	#endregion

	#region Members
	private ItemInfo m_iteminfo;
    private int m_ItemCount; 
	#endregion

	#region Overridings
	public override void init()
	{
	}

    public override void OnListItemActivated()
    {
        SetUI();
    }

	#endregion

	#region Methods

	public void SetInfo(ItemInfo info, int count)
    {
        m_iteminfo = info;
        m_ItemCount = count;

        SetUI();
    }

    /// <summary>
    /// Nothing is drawn while sp_img_ItemFrame01 is unassigned.
    /// </summary>
    private void SetUI()
    {
        if (sp_img_ItemFrame01 != null)
        {
            // The range is inclusive: ItemId 150001 or 200001 shows the character piece, 200002
            // shows the framed item icon.
            bool isiconCatpsule = (m_iteminfo.ItemId >= 150001 && m_iteminfo.ItemId <= 200001);
            sp_obj_CharacterPiece01.SetActive(isiconCatpsule);
            sp_img_ItemFrame01.gameObject.SetActive(!isiconCatpsule);
            if (isiconCatpsule == false)
            {
                // Only the framed layout gets the grade color; the character piece layout only
                // gets its sprite.
                StageLobby.instance.SetIcon_ItemIconColorSet_Handler(m_iteminfo.Grade, sp_img_ItemFrame01, null);
                sp_img_ItemIcon01.sprite = DataMgr.instance.GetSprite(m_iteminfo.Icon);
            }
            else
            {
                sp_img_CharacterIcon01.sprite = DataMgr.instance.GetSprite(m_iteminfo.Icon);
            }

			sp_txt_ItemNameAndCount01.text = LocalizationMgr.GetMessage(11108, m_iteminfo.Name, m_ItemCount);

            // The row is shown only after a successful draw.
            gameObject.SetActive(true);
        }
    }



    #endregion

}
