using UnityEngine;

/// <summary>
/// Melee strike whose damage type depends on the target's armour.
/// </summary>
public class SPMPlateBreak : SPM {
	private SPMPlateBreak(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = SPM.RANGE_TYPE_1_ADJACENT;
		this.aoeType = 1;
		this.name = "Plate Break";
		this.description = "A strike that negates the defense values of plate and chain (Atk)";
		this.description2 = "+1, +2, +3: Increased damage";
	}
	private static SPMPlateBreak singleton = null;
	public static SPMPlateBreak Create(SystemRegistry reg, int id) {
		// Singleton; the first id passed wins.
		if (singleton == null) {
			singleton = new SPMPlateBreak(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 34;
			break;
		case 2:
			this.mp = 28;
			break;
		case 1:
			this.mp = 24;
			break;
		case 0:
		default:
			this.mp = 20;
			break;
		}
		return this.mp;
	}
	/// <summary>
	/// Shows the armour category of the unit under the cursor, or a blank when the tile is empty.
	/// </summary>
	public override string GetCursorText(Char chr) {
		Char targetChr = mReg.charList.Get(mReg.cursor.GetXY());
		if (targetChr == null) return "  ";
		return ItemSpec.GetArmorCategoryLabel(targetChr.GetArmorTypeEquipped());
	}
	/// <summary>
	/// Activates the ability on a character. Can succeed either immediately or after given time.
	/// </summary>
	/// <param name="chrActor">Character acting.</param>
	/// <param name="target">Target of the ability.</param>
	/// <param name="flagPlaySound">If set to <c>true</c> the sounds of the ability will be played.</param>
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
		try {
			Char targetChr = mReg.charList.Get(target);
			sbyte dmgType = (sbyte)chrActor.GetAtkType();
			// Plate armour makes the strike use pierce damage instead of the weapon type.
			if (targetChr.GetArmorCatalogId() == Item.CATALOG_ID_PLATES) {
				dmgType = Item.ATK_TYPE_PIERCE; // hack: reproduce silk advantage verse bow
			}
			int dmgPhyMax;
			switch (GetSkillLevel(chrActor)) {
			case 3:
				dmgPhyMax = 105;
				break;
			case 2:
				dmgPhyMax = 90;
				break;
			case 1:
				dmgPhyMax = 80;
				break;
			case 0:
			default:
				dmgPhyMax = 70;
				break;
			}
			// Atk 60 at level 3 gives 60*105/100 = 63.
			int dmg = chrActor.GetAtk() * dmgPhyMax / 100;
			mReg.ce.Attack(chrActor, targetChr, dmg, dmgType, EffectFactory.GetWpnRelatedEffectId(chrActor), 
				true, true, true);
		}
		catch {}
	}
}
