/*
 * Builds a text readout of a runner's stats and per-input counts for an in-game debug panel. The
 * panel is closed whenever the list item activates, and the hide button toggles it. SetDevView
 * returns early while the panel is closed, so callers can invoke it repeatedly without rebuilding
 * the text while it is hidden.
 */
#region using

using System.Text;
using RennoTro;
using Tangent.Game;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ListItemInGameDevView : ListItem
{
	public GameObject sp_obj_DevView
	{ get; set; }

	public Image sp_img_bg
	{ get; set; }

	public Text sp_txt_devview
	{ get; set; }

	public override void OnListItemActivated()
	{
		SetOpen(false);
	}

	public void SetDevView(TomRunnerController runner)
	{
		if (sp_obj_DevView.activeSelf == false)
		{
			return;
		}
        
		StringBuilder txt = new StringBuilder();
		txt.AppendFormat("Hp : {0}\n",
			runner.GetHP());
		txt.AppendFormat("CurrentSpeed : {0}\n",
			runner.GetCurrentSpeed());
		txt.AppendFormat("MaxHp : {0}\n",
			runner.GetMaxHP());
		txt.AppendFormat("Atk : {0}\n",
			runner.GetAttack());
		txt.AppendFormat("Def : {0}\n",
			runner.GetDefense());
		txt.AppendFormat("Speed : {0}\n",
			runner.GetSpeed());
		txt.AppendFormat("CritialChance : {0}\n",
			runner.GetCriticalChance());
		txt.AppendFormat("HpReduce : {0}\n",
			runner.GetReduceHP());

		ATBattleManager battleManager =
			Tangent.Game.BattleManager.Instance as ATBattleManager;
		int[] cnt = battleManager.GetInputCount();
		for (int i = 0; i < cnt.Length; ++i)
		{
			// Each array index is cast to the input-type enum for its label, so index 2 is printed
			// with the name of the enum member whose value is 2.
			txt.AppendFormat("{0} : {1}\n", (TomInGameInputManager.InputType)i, cnt[i]);
		}

		sp_txt_devview.text = txt.ToString();
	}

	public void SetOpen(bool active)
	{
		sp_obj_DevView.SetActive(active);
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		switch (go.name)
		{
			case "sp_btn_hide":
				sp_obj_DevView.SetActive(!sp_obj_DevView.activeSelf);
				break;
		}
	}
}
