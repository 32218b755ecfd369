/*
 * Shows a character's statistics inside the character panel, or only a notice when the character
 * is not an ally. Show runs the base panel setup, builds the header sprite, the notice and 26 text
 * labels once, then fills the labels; InitCallbackFromParent refills them without recreating
 * anything. The labels hang off statsFolder, so one SetActive call shows or hides the whole grid,
 * while the notice hangs off this panel's own object and is toggled separately.
 */
using UnityEngine;

public class PanelCharacterStatistics : PanelCharacters
{
	public GameObject statsFolder;
	
	private ScreenSprite backgroundHeader;
	
	/// <summary>
	/// Set after the first Show so the sprites and fonts are created only once and reused on every
	/// later call.
	/// </summary>
	private bool flagSubInitialized = false;
	
	private FontBasic[] fontStats;
	private FontBasic fontNonAllyMessage;	
	private const float SCALE_TEXT = 0.85f;
	
	public bool flagWasInvActiveBefore = false;
	
	public void Show(SystemRegistry reg, Char chr, FlexList _ringVector, 
					 GUICallbackDelegate callbackFunction)
	{		
		// mReg, read by the creation code below, is not assigned in this class, so the base Show
		// runs before anything is created.
		base.Show(reg, chr, _ringVector, callbackFunction);
		
		tabCharacter.SetFrameSequence(TAB_NONE);
		
		// Creation happens once, but the labels are refilled on every Show because the character
		// may differ between calls.
		if (flagSubInitialized == false)
		{
			CreateEntriesDerived();
			flagSubInitialized = true;
		}
		InitEntriesDerived(chr);
	}
	
	/// <summary>
	/// Parent hook that only refreshes the label texts for the given character; the labels already
	/// exist by then.
	/// </summary>
	protected override void InitCallbackFromParent(Char chr)
	{
		InitEntriesDerived(chr);
	}
	
	private void CreateEntriesDerived()
	{	
		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_inv.png");
		backgroundHeader.transform.parent = this.gameObject.transform;
		backgroundHeader.SetPosition(0, 0, -0.1f);
		backgroundHeader.name = "Background Header";

		fontNonAllyMessage = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_TEXT); 
		fontNonAllyMessage.transform.parent = this.gameObject.transform;
		fontNonAllyMessage.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		fontNonAllyMessage.SetText("Statistics are only available for Allies.");
		// The notice is centered horizontally and vertically using its own measured center.
		fontNonAllyMessage.SetPosition(fontNonAllyMessage.GetCenterX(), fontNonAllyMessage.GetCenterY(), -1.0f);
		
		// Twenty-six slots form a two-column grid: even indices go left at x 0.15, odd ones right
		// at x 0.54, and each pair shares row i / 2.
		fontStats = new FontBasic[26];

		for (int i = 0; i < 26; i++)
		{
			fontStats[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_TEXT); 
			fontStats[i].transform.parent = statsFolder.transform;
			
			float xPos = 0.15f;
			float yPos = 0.26f;
			float yOffset = yPos + 0.04f;
						
			if (i % 2 == 1)
				xPos = 0.54f;
			
			// Rows get an extra 0.04 gap after indices 3, 9 and 19, splitting the grid into four
			// blocks. Example: i = 10 gives yPos 0.34 and row 5, so y = 0.34 + 0.045 * 5 = 0.565;
			// i = 20 gives 0.38 + 0.45 = 0.83.
			if (i > 3)
				yPos = yOffset;			
			if (i > 9)
				yPos = yOffset + 0.04f;
			if (i > 19)
				yPos = yOffset + 0.04f + 0.04f;

			fontStats[i].SetPosition(xPos, yPos + 0.045f * (i / 2), -1.0f);
		}
	}
	
	protected void InitEntriesDerived(Char chr)
	{
		// Non-allies hide the whole stats folder and show the notice, returning before any label
		// is filled.
		if (chr.IsAlly())
		{
			statsFolder.SetActive(true);
			fontNonAllyMessage.SetActive(false);
		}
		else
		{
			statsFolder.SetActive(false);
			fontNonAllyMessage.SetActive(true);
			return;
		}

		// Indices 5, 13, 15, 19, 21, 23 and 25 get no text here. The first block is black; after
		// it, white is used for what the unit did and red, always in the right column, for what
		// was done to it.
		fontStats[0].SetText("Turns survived: " + chr.statTurnsSurvived);
		fontStats[0].SetColorMaterial(GameConfiguration.COLOR_BLACK);
		
		fontStats[1].SetText("Chests collected: " + chr.statChestsCollected);
		fontStats[1].SetColorMaterial(GameConfiguration.COLOR_BLACK);
		fontStats[2].SetText("Silver looted: " + chr.statGoldLooted);
		fontStats[2].SetColorMaterial(GameConfiguration.COLOR_BLACK);
		fontStats[3].SetText("Items looted: " + chr.statItemsLooted);
		fontStats[3].SetColorMaterial(GameConfiguration.COLOR_BLACK);
		fontStats[4].SetText("Employed in battle: " + chr.statEmployed);
		fontStats[4].SetColorMaterial(GameConfiguration.COLOR_WHITE);

		fontStats[6].SetText("Defeated opponents: " + chr.statNoOfKills);
		fontStats[6].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		fontStats[7].SetText("Knocked out: " + chr.statNoOfDeaths);
		fontStats[7].SetColorMaterial(GameConfiguration.COLOR_RED);
		fontStats[8].SetText("Attacked opponents (direct): " + chr.statNoOfAttacks);
		fontStats[8].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		fontStats[9].SetText("Times being attacked (direct): " + chr.statNoOfTimesAttacked);
		fontStats[9].SetColorMaterial(GameConfiguration.COLOR_RED);
		fontStats[10].SetText("Total direct damage done: " + chr.statTotalDamageDirect);
		fontStats[10].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		fontStats[11].SetText("Total damage taken (all): " + chr.statTotalHPLoss);
		fontStats[11].SetColorMaterial(GameConfiguration.COLOR_RED);
		fontStats[12].SetText("Total retaliation dmg done: " + chr.statTotalDamageRetaliation);
		fontStats[12].SetColorMaterial(GameConfiguration.COLOR_WHITE);
				
		fontStats[14].SetText("Max damage done: " + chr.statMaxDamage);
		fontStats[14].SetColorMaterial(GameConfiguration.COLOR_WHITE);

		fontStats[16].SetText("HP healing done: " + chr.statHealingDone);
		fontStats[16].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		fontStats[17].SetText("HP healing received: " + chr.statHealingReceived);
		fontStats[17].SetColorMaterial(GameConfiguration.COLOR_RED);
		fontStats[18].SetText("Units affected by skills: " + chr.statUnitsAffectedBySkills);
		fontStats[18].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontStats[20].SetText("Moved distance: " + chr.statMoved);		
		fontStats[20].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontStats[22].SetText("Outposts conquered: " + chr.statOutpostsConquered);
		fontStats[22].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontStats[24].SetText("Pillars conquered: " + chr.statPillarsConquered);
		fontStats[24].SetColorMaterial(GameConfiguration.COLOR_WHITE);
	}

	/// <summary>
	/// Overrides the parent's click handling with an empty body, so clicks on this view do nothing
	/// here.
	/// </summary>
	protected override void OnClicked(Vector3 mousePosition)
	{	
	}
}
