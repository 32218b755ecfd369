/*
 * One slot in a paged grid of characters, three columns by four rows. Init creates all of the
 * slot's sprites and labels under a shared parent, fills them through Assign and places them
 * through SetPosition. Assign can be called again to show another character in the same slot, or
 * to hide the slot when given null. It picks a grey or coloured look from knock-out, finished
 * turn, a full party, camp scenario and the current sort option. SetEntrySelected switches the
 * background frame to show selection. Init must run before any other method, because every widget
 * is created there.
 */
using System;
using UnityEngine;


 public class CharPoolEntry 
{

	// GRID OF CHAR GFX FILES
	public const int	COLS_PER_PAGE = 3;
	public const int	ROWS_PER_PAGE = 4;
	/// <summary>
	/// Equals COLS_PER_PAGE × ROWS_PER_PAGE, and Assign uses it to number entries across pages.
	/// </summary>
	private const int	ENTRIES_PER_PAGE = 12;
	
	/// <summary>
	/// Grid origin and cell spacing, given in the same units that SetPosition takes.
	/// </summary>
	public const float 	START_X = 0.097f;
	public const float 	START_Y = 0.105f;
	public const float 	COL_WIDTH = 0.2745f;
	public const float 	ENTRY_PORTRAIT_WIDTH = 0.2555f;	// COL_WIDTH less the 0.019 gap
	public const float 	ROW_HEIGHT = 0.192f;

	
	private	SystemRegistry	mReg 		= null;
	private	GameObject		parent		= null;
	
	private	int				entryIndex;
	
	private	FontBasic			fontNumber;
	private	ScreenSprite	spriteCharacter;
	private	ScreenSprite	spriteCharBg;
	private	ScreenSprite	spriteElite;
	private	ScreenSprite	spriteOptimizeWarning;
	private	ScreenSprite	spriteProgressFrame;
	private	ScreenSprite	spriteProgressBar;
	private	FontBasic			fontName;
	private	FontBasic			fontHP;
	private	FontBasic			fontAtk;
	private	FontBasic			fontLvl;
	private	FontBasic			fontMov;

	/// <summary>
	/// Single-frame sequences. FRAME_SEQUENCE_1 and FRAME_SEQUENCE_OPTIMIZE_ITEMS both hold frame
	/// 1, but they are used on different sprites.
	/// </summary>
	private int[] FRAME_SEQUENCE_0 		= { 0 };
	private	int[] FRAME_SEQUENCE_1 		= { 1 };
	private	int[] FRAME_SEQUENCE_OPTIMIZE_SKILLS = { 2 };
	private int[] FRAME_SEQUENCE_OPTIMIZE_ITEMS = { 1 };
	private int[] FRAME_SEQUENCE_5 		= {5};


	private	float	spriteScale = 0.81f;
	private	float	fontScale = 0.8f;
	/// <summary>
	/// Horizontal offset of the name, HP and attack labels from the cell's left edge; the FONT_ROW
	/// values are vertical offsets from the cell top.
	/// </summary>
	private	float	FONT_DIST_X  = 0.092f;
	private	float	FONT_ROW_0   = 0.007f;
	private	float	FONT_ROW_1   = 0.045f;
	private	float	FONT_ROW_2   = 0.08f;


	
	public CharPoolEntry(SystemRegistry reg, GameObject _parent)
	{
		mReg =  reg;
		parent = _parent;
	}
	
	public void	Init(int _entryIndex, Char chr, int callType, bool flagComingFromOptimizeArmy)
	{
		entryIndex = _entryIndex;

		fontNumber 				= mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.78f);
		fontNumber.transform.parent = parent.transform;
		fontNumber.SetColorMaterial(GameConfiguration.COLOR_TEXT);

		if (chr == null)
		{
			spriteCharacter = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 4, 4, "ch_warrior.png", spriteScale);
			spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
			spriteCharacter.transform.parent = parent.transform;
		}
		else
		{
			spriteCharacter = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 4, 4, CharFactory.GetCharClassSpecification(mReg,chr.GetClassId()).classImageName, spriteScale);
			spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
			spriteCharacter.transform.parent = parent.transform;
		}

		spriteCharBg 				= mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 1, 2, "bg_char.png", 1f);
		spriteCharBg.transform.parent = parent.transform;

		spriteElite 				= mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 2, 1, "elite.png", 0.9f);
		spriteElite.transform.parent = parent.transform;
		
		spriteOptimizeWarning			= mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 4, 1, "question_mark.png", 0.8f);
		spriteOptimizeWarning.transform.parent = parent.transform;
		// The warning starts hidden, and Assign shows it when one of its conditions holds.
		spriteOptimizeWarning.SetFrameSequence(FRAME_SEQUENCE_OPTIMIZE_SKILLS);
		spriteOptimizeWarning.SetActive(false);
		
		fontName 				= mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale+0.01f);
		fontName.transform.parent = parent.transform;

		fontLvl 				= mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.74f);
		fontLvl.transform.parent = parent.transform;

		fontHP 					= mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale);
		fontHP.transform.parent = parent.transform;
		
		fontAtk 				= mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale);
		fontAtk.transform.parent = parent.transform;
				
		fontMov 				= mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.74f);
		fontMov.transform.parent = parent.transform;

		spriteProgressFrame 				= mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "progress_frame2.png", 0.21f);
		spriteProgressFrame.transform.parent 	= parent.transform;

		spriteProgressBar 				= mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "progress_bar.png", 0.21f);
		spriteProgressBar.transform.parent 		= parent.transform;
		
		
		// Assign must come before SetPosition, because SetPosition reads the widths of the level,
		// HP and move labels to align them, so their text has to be set first.
		Assign(chr, entryIndex, 1, callType, flagComingFromOptimizeArmy);
		SetPosition(entryIndex);
	}
	
	public	void	SetEntrySelected(bool flag)
	{
		if (flag == true)
		{
			spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_1);
		}
		else
		{
			spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);
		}
	}
	
	public	void	SetPosition(int entryIndex)
	{
		// For example, entryIndex 7 gives row 2 and column 1, so posX = 0.097 + 0.2745 = 0.3715
		// and posY = 0.105 + 2 × 0.192 = 0.489.
		int row = entryIndex / COLS_PER_PAGE;
		int col = entryIndex % COLS_PER_PAGE;
		
		float posX = START_X + col * COL_WIDTH;
		float posY = START_Y + row * (ROW_HEIGHT);

		spriteCharBg.SetPosition(posX , posY - 0.005f, -1.2f);
		// Positioning also resets the background to the unselected frame.
		spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);

		
		fontNumber.SetPosition(posX + 0.007f, posY + FONT_ROW_0, -2);
		
		// Right-aligns the level label to the background's right edge, with a 0.008 margin.
		fontLvl.SetPosition(posX + spriteCharBg.GetWidthInScreenSpace() - fontLvl.GetWidthInScreenSpace() - 0.008f, posY   + FONT_ROW_0, -2);
		
		spriteCharacter.SetPosition(posX-0.006f, posY + 0.005f, -2);
		
		spriteElite.SetPosition(posX + 0.003f, posY + 0.122f, -2.2f);
		
		spriteOptimizeWarning.SetPosition(posX + 0.2f, posY + 0.004f, -2.2f);
		
		
		fontName.SetPosition(posX + FONT_DIST_X, posY  + FONT_ROW_1, -2);
		
		fontHP.SetPosition(posX + FONT_DIST_X, posY   + FONT_ROW_2, -2);
		
		// Attack follows the current HP text width plus a 0.01 gap, so if a later Assign changes
		// the HP text, SetPosition has to be called again to keep the spacing.
		fontAtk.SetPosition(posX + FONT_DIST_X + fontHP.GetWidthInScreenSpace() + 0.01f, posY + FONT_ROW_2, -2);
		
		fontMov.SetPosition(posX + spriteCharBg.GetWidthInScreenSpace() - fontMov.GetWidthInScreenSpace() - 0.008f, posY + 0.134f, -2);

		// The progress frame and bar line up with the name label's X.
		spriteProgressFrame.SetPosition(fontName.GetX(), posY + 0.015f, -2);
		
		spriteProgressBar.SetPosition(spriteProgressFrame.GetX(), posY + 0.015f, -2.1f);
	}
	
	public	void	Assign(Char chr, int listIndex, int pageNo, int callType, bool flagComingFromOptimizeArmy)
	{
		if (chr == null)
		{
			// With null the slot is hidden and nothing else is updated.
			SetActive(false);
			return;
		}
		SetActive(true);
		
		// Experience is read as a percentage: 45 fills 0.45 of the bar.
		spriteProgressBar.SetFillRateHorizontally(chr.GetExp()/100.0f);
		
		// Numbers start at 1 and run across pages: page 2 with listIndex 4 gives 12 + 5 = 17.
		int	entryNumber = (pageNo-1)*ENTRIES_PER_PAGE + (listIndex + 1);
		fontNumber.SetText(entryNumber + string.Empty);
		
		Material	mat = mReg.factory.GetMaterial(CharFactory.GetCharClassSpecification(mReg, chr.GetClassId()).classImageName);
		spriteCharacter.ChangeMaterial(mat);
		// The character and elite sprites drop to frame 0 when the character is knocked out or has
		// finished its turn. They also drop when the call is not a replace, the ally count has
		// reached the maximum and the scenario is not a camp.
		if (chr.GetTurnsStillKnockedOut() > 0 || chr.HasFinishedTurn() == true || (callType != PanelCharPool.CALL_TYPE_REPLACE && mReg.charList.GetNoOfFactionMembers(Faction.ALLY) >= mReg.allyPool.GetMaxActiveFactionMembers() && mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) == false))
		{
			spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_0);
			spriteElite.SetFrameSequence(FRAME_SEQUENCE_0);
		}
		else
		{
			spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
			spriteElite.SetFrameSequence(FRAME_SEQUENCE_1);
		}
		
		// The elite badge shows only when the elite level is above 0.
		if (chr.GetEliteLvl() > 0)
		{
			spriteElite.SetActive(true);
		}
		else
		{
			spriteElite.SetActive(false);
		}
		
		fontName.SetText(chr.GetDisplayName());
		
		if (chr.GetTurnsStillKnockedOut() > 0)
		{
			fontName.SetColorMaterial(GameConfiguration.COLOR_GREY);
			fontHP.SetText(string.Empty);
			string	status;
			// A count above 100 shows "Not available", a count of 1 uses the singular, and other
			// counts are shown as they are, for example 3 gives "K.O. for 3 turns".
			if (chr.GetTurnsStillKnockedOut() > 100) // makes this attribute available on conquest fame screen
			{
				status = "Not available";
			}
			else if (chr.GetTurnsStillKnockedOut() == 1)
			{
				status = "K.O. for 1 turn";
			}
			else 
			{
				status = "K.O. for " + chr.GetTurnsStillKnockedOut() + " turns";
			}
			fontHP.SetText(status);
			fontHP.SetColorMaterial(GameConfiguration.COLOR_RED);
			fontAtk.SetText(string.Empty);
			fontLvl.SetText(string.Empty);
			fontMov.SetText(string.Empty);
		}
		else if (chr.HasFinishedTurn() == true || chr.IsBewitched() == true)
		{
			fontName.SetColorMaterial(GameConfiguration.COLOR_GREY);
			fontHP.SetText(string.Empty);
			fontHP.SetText("Finished Turn");
			fontHP.SetColorMaterial(GameConfiguration.COLOR_RED);
			fontAtk.SetText(string.Empty);
			fontLvl.SetText(string.Empty);
			fontMov.SetText(string.Empty);
		}
		else
		{
			fontHP.SetText("HP " + chr.GetHP());
			fontHP.SetColorMaterial(GameConfiguration.COLOR_BLACK);

			// The attack label shows Pow when the damage attribute is POW, and Atk otherwise.
			if (chr.GetDamageAttrib() == Attributes.POW)
			{
				fontAtk.SetText("Pow " + chr.GetPow());
			}
			else
			{
				fontAtk.SetText("Atk " + chr.GetAtk());
			}
			fontLvl.SetText("Lvl " + chr.GetLvl());
			fontMov.SetText("Mov " + chr.GetMovRange());
			// When the party is full outside a replace call and outside a camp, every stat label
			// is greyed.
			if (mReg.charList.GetNoOfFactionMembers(Faction.ALLY) >= mReg.allyPool.GetMaxActiveFactionMembers() && callType != PanelCharPool.CALL_TYPE_REPLACE && mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) == false)
			{
				fontName.SetColorMaterial(GameConfiguration.COLOR_GREY);
				fontHP.SetColorMaterial(GameConfiguration.COLOR_GREY);
				fontAtk.SetColorMaterial(GameConfiguration.COLOR_GREY);
				fontLvl.SetColorMaterial(GameConfiguration.COLOR_GREY);
				fontMov.SetColorMaterial(GameConfiguration.COLOR_GREY);
			}
			else
			{
				fontName.SetColorMaterial(GameConfiguration.COLOR_TEXT);
				fontLvl.SetColorMaterial(GameConfiguration.COLOR_TEXT);
				// The stat that matches the current sort is drawn in COLOR_TEXT and the rest in
				// black. The name colour set just above is overridden by the sort check that
				// follows.
				if (GameOptions.currentSortAlgorithm == Char.SORT_BY_HP)
				{
					fontHP.SetColorMaterial(GameConfiguration.COLOR_TEXT);
				}
				else
				{
					fontHP.SetColorMaterial(GameConfiguration.COLOR_BLACK);
				}
				if (GameOptions.currentSortAlgorithm == Char.SORT_BY_CLASS || GameOptions.currentSortAlgorithm == Char.SORT_BY_UNOPTIMIZED)
				{
					fontName.SetColorMaterial(GameConfiguration.COLOR_TEXT);
				}
				else
				{
					fontName.SetColorMaterial(GameConfiguration.COLOR_BLACK);
				}
				if (GameOptions.currentSortAlgorithm == Char.SORT_BY_DAMAGE)
				{
					fontAtk.SetColorMaterial(GameConfiguration.COLOR_TEXT);
				}
				else if (chr.GetAtkType() == Item.ATK_TYPE_PIERCE) 
				{
					fontAtk.SetColorMaterial(GameConfiguration.COLOR_PURPLE);
				}
				else
				{
					fontAtk.SetColorMaterial(GameConfiguration.COLOR_BLACK);
				}
				if (GameOptions.currentSortAlgorithm == Char.SORT_BY_LEVEL)
				{
					fontLvl.SetColorMaterial(GameConfiguration.COLOR_TEXT);
				}
				else
				{
					fontLvl.SetColorMaterial(GameConfiguration.COLOR_BLACK);
				}
				if (GameOptions.currentSortAlgorithm == Char.SORT_BY_MOV)
				{
					fontMov.SetColorMaterial(GameConfiguration.COLOR_TEXT);
				}
				else
				{
					fontMov.SetColorMaterial(GameConfiguration.COLOR_BLACK);
				}
			}
		}
		// Only in camp scenarios is one warning shown, checked in this order: unspent focus
		// points, then items that are not best when coming from optimize army, then more than one
		// missing piece of equipment. A single missing piece shows no warning. Any warning blanks
		// the attack, level and move labels.
		if (chr.focus.GetPoints() > 0 && mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) == true)
		{
			spriteOptimizeWarning.SetFrameSequence(FRAME_SEQUENCE_OPTIMIZE_SKILLS);
			spriteOptimizeWarning.SetActive(true);
			fontAtk.SetText(string.Empty);
			fontLvl.SetText(string.Empty);
			fontMov.SetText(string.Empty);
		}
		else if (flagComingFromOptimizeArmy == true && mReg.items.IsOptimizedBestStats(chr) == false && mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) == true)
		{
			spriteOptimizeWarning.SetFrameSequence(FRAME_SEQUENCE_OPTIMIZE_ITEMS);
			spriteOptimizeWarning.SetActive(true);
			fontAtk.SetText(string.Empty);
			fontLvl.SetText(string.Empty);
			fontMov.SetText(string.Empty);
		}
		else if (chr.CountMissingEquipment() > 1 && mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) == true)
		{
			spriteOptimizeWarning.SetFrameSequence(FRAME_SEQUENCE_OPTIMIZE_ITEMS);
			spriteOptimizeWarning.SetActive(true);
			fontAtk.SetText(string.Empty);
			fontLvl.SetText(string.Empty);
			fontMov.SetText(string.Empty);
		}
		else
		{
			spriteOptimizeWarning.SetActive(false);
		}
		
		
		
	}
	
	/// <summary>
	/// The elite badge and the warning are always hidden here whatever the flag, and Assign shows
	/// them again afterwards. The background is not touched, so an empty slot still shows its
	/// frame.
	/// </summary>
	private	void	SetActive(bool flag)
	{
		fontNumber.SetActive(flag);
		spriteCharacter.SetActive(flag);
		spriteElite.SetActive(false);
		spriteOptimizeWarning.SetActive(false);
		fontName.SetActive(flag);
		fontHP.SetActive(flag);
		fontAtk.SetActive(flag);
		fontLvl.SetActive(flag);
		fontMov.SetActive(flag);
		spriteProgressFrame.SetActive(flag);
		spriteProgressBar.SetActive(flag);
	}


}
