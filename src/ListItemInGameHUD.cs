/*
 * Shows a short HUD message from a comma-separated string holding the text, the text colour and
 * the outline colour in hex. ShowHUDText applies these and starts a 0.5 second timer, and Update
 * counts it down each frame, then hides the object and clears the text. init must run first so the
 * outline components are cached before ShowHUDText loops over them.
 */
#region using

using System;
using System.Globalization;
using RennoTro;
using Tangent.Game;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ListItemInGameHUD : ListItem
{
	public Text sp_txt_HUD
	{ get; set; }

	public override void init()
	{
		textOutline = this.sp_txt_HUD.transform.GetComponents<Outline>();
		ActiveHUDText(false);
	}

	public void ShowHUDText(string txt)
	{
		// Expects at least three fields; for example "Heal +10,FF0000,000000" gives the text "Heal
		// +10", red text and a black outline.
		string[] temp = txt.Split(',');
		sp_txt_HUD.text = temp[0];

		sp_txt_HUD.color = hexToColor(temp[1]);
		for (int i = 0; i < textOutline.Length; i++)
		{
			textOutline[i].effectColor = hexToColor(temp[2]);
		}

		playtime = 0.5f;
		ActiveHUDText(true);
	}

	private Outline[] textOutline = null;
	private float playtime = .0f;

	private void Update()
	{
		if (playtime <= .0f && IsShowHUD())
		{
			playtime = .0f;
			ActiveHUDText(false);
			return;
		}


		if (IsShowHUD() == false)
		{
			ActiveHUDText(true);
		}
		playtime -= Time.deltaTime;
	}

	/// <summary>
	/// Takes RRGGBB or RRGGBBAA with no leading '#'. Alpha stays 255 for six digits, and "80FF0040"
	/// yields alpha 64.
	/// </summary>
	private Color hexToColor(string hex)
	{
		byte alpha = 255;
		byte vR = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte vG = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte vB = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		if (hex.Length == 8)
		{
			alpha = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		}
		return new Color32(vR, vG, vB, alpha);
	}

	public void ActiveHUDText(bool active)
	{
		gameObject.SetActive(active);

		if (active == false)
		{
			this.sp_txt_HUD.text = String.Empty;
		}
	}

	public bool IsShowHUD()
	{
		return this.gameObject.activeSelf;
	}

	/// <summary>
	/// Looks only at the text before the first comma and returns true when it contains "Heal" or
	/// "Score"; it does not compare with the text currently shown.
	/// </summary>
	public bool CheckEqualText(string text)
	{
		string[] temp = text.Split(',');
		if (temp[0].Contains("Heal") || temp[0].Contains("Score"))
		{
			return true;
		}

		return false;
	}
}
