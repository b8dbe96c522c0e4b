/*
 * Flies an item's icon from a fixed start point to a destination over half a second with DOTween,
 * then hides itself. PlayAnimation loads the sprite from the item table and shifts the start x by
 * the source lane. It appends Disable to the caller's completion callback.
 */
#region using

using DG.Tweening;
using RennoTro;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ListItemInGameMysteryBoxAni : ListItem
{
	public Image sp_img_MysteryBox
	{ get; set; }

	public override void init()
	{
		DG.Tweening.DOTween.Init(false, true, DG.Tweening.LogBehaviour.ErrorsOnly);
		Disable();

		sp_img_MysteryBox.gameObject.SetActive(false);
	}

	public void PlayAnimation(int itemid, Vector3 src, Vector3 dest, DG.Tweening.TweenCallback action)
	{
		sp_img_MysteryBox.sprite = MonoSingleton<DataMgr>.instance.GetSprite(
			MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid).Icon);

		if (sp_img_MysteryBox.gameObject.activeSelf == false)
		{
			sp_img_MysteryBox.gameObject.SetActive(true);
		}
		this.gameObject.SetActive(true);

		// With widthPerLine 2 and src.x 4, the start x is 18 + (4 / 2) * 80 = 178.
		float lineWeight = (src.x == 0 ? 0 : (src.x / DynamicPlatform.widthPerLine) * 80);
		transform.localPosition = new Vector3(18 + lineWeight, -340, 0);

		action += Disable;
		// The relative move by dest minus the start position ends exactly at dest.
		transform.DOLocalMove(dest - transform.localPosition, 0.5f).
			SetRelative().
			OnComplete(action);
	}

	public bool IsActive()
	{
		return this.gameObject.activeSelf;
	}

	public void Disable()
	{
		this.gameObject.SetActive(false);
	}
}
