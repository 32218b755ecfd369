/*
 * Builds the campaign menu with one item per campaign from mReg.cmps; in either highscore mode
 * only the "Tut" campaign is listed. Show clears earlier items before the base menu shows.
 */
using System;
using UnityEngine;

public class PanelCampaign : Menu
{
	public PanelCampaign()
	{
	}
	
	protected override void AddMenuItems()
	{
		startPosY = 0.13f;
		buttonDistanceY = 0.140f;
		FlexList compList = mReg.cmps.GetCampaigns();

		int j = compList.Count;
		for (int i = 0; i < j; i++)
		{
			CampaignRecord comp = (CampaignRecord)compList.Get(i);

			if ((mReg.game.IsHighscore() || mReg.game.IsHighscore2()) && !comp.GetId().Equals("Tut"))
			{
				continue;
			}

			AddMenuItem(comp.name);
		}
	}

	public override void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction)
	{
		ResetMenuItems();
		base.Show(reg, callbackFunction);
	}
}
