/// <summary>
/// A melee foe skill that attacks at 105% of Atk, or 115% from level 2. It raises the damage to the
/// target's full current HP when the target wears leathers and is at or below a level-dependent
/// share of HP max. GetCursorText previews this for the unit under the cursor. Otherwise it shows
/// that unit's armor category label. The attack uses precalculated damage so the raised amount is
/// applied as set.
/// </summary>
public class SPMExecute : SPM {
	
	private SPMExecute (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		this.mp = 9;
		name = "Cleave";
		description = "105% Atk Damage. Kills leather wearers with less than 25% of HP Max";
		description2 = "+1: 30% HP Max    +2: 115% Atk, 40% HP Max    +3: 55% HP Max";
	}
	
	private static SPMExecute singleton = null;
	
	public static SPMExecute Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMExecute (reg, id);
		}
		return singleton;
	}

    /// <summary>
    /// A null character gets the plain name, and boar-class characters get "Chomp".
    /// </summary>
    public override string GetName(Char chr) {
        if (chr == null) {
            return name;
        } else if (chr.GetClassId() == ClassId.CLASS_BOAR) {
            return "Chomp";
        } else {
            return name;
        }
    }

	public override int GetMP (Char chr) 
	{
		// MP cost by level is 20, 24, 34 and 40.
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 40;
			break;
		case 2:
			mp = 34;
			break;
		case 1:
			mp = 24;
			break;
		default:
			mp = 20;
			break;
		}
		return mp;
	}

	public override string GetCursorText (Char chr) 
	{
		// The preview reads the unit under mReg.cursor, not a target passed in. An empty tile
		// shows two spaces.
		Char chrTarget = mReg.charList.Get (mReg.cursor.GetXY ());
		if (chrTarget == null) {
			return "  ";
		} else {
			if (chrTarget.GetArmorCatalogId () == Item.CATALOG_ID_LEATHERS) {
				int relHP;
				switch (GetSkillLevel (chr)) {
				case 3:
					relHP = 55;
					break;
				case 2:
					relHP = 40;
					break;
				case 1:
					relHP = 30;
					break;
				default:
					relHP = 25;
					break;
				}
	            // HPMax 80 at level 1 gives 80 * 30 / 100 = 24, so a leather wearer at 24 HP or
	            // less shows "Kill unit".
	            if (chrTarget.GetHP() <= chrTarget.GetHPMax() * relHP / 100)
	            {
	                return "Kill unit";
	            }
			}
			// Non-leather targets, and leather wearers above the threshold, show their armor
			// category.
			return ItemSpec.GetArmorCategoryLabel (chrTarget.GetArmorTypeEquipped ());
		}
	}
	
	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			Char chrTarget = mReg.charList.Get (target);
			int dmgType = chrActor.GetAtkType ();
			int relDmg = 105;
			if (GetSkillLevel (chrActor) >= 2) {
				relDmg = 115;
			}
			Damage dmg = mReg.ce.CalculateEffectiveDamage (chrActor, chrTarget, chrActor.GetAtk () * relDmg / 100, dmgType, true);
			
			if (chrTarget.GetArmorCatalogId () == Item.CATALOG_ID_LEATHERS) {
				int relHP;
				// The execution thresholds are 30, 35, 45 and 60% of HP max by level.
				switch (GetSkillLevel (chrActor)) {
				case 3:
					relHP = 60;
					break;
				case 2:
					relHP = 45;
					break;
				case 1:
					relHP = 35;
					break;
				default:
					relHP = 30;
					break;
				}
				// HPMax 100 at level 2 gives a threshold of 45. A target at 45 HP takes 45 damage,
				// exactly its remaining HP.
				if (chrTarget.GetHP() <= chrTarget.GetHPMax() * relHP / 100)
				{
					dmg.amount = chrTarget.GetHP();
				}
			}
			mReg.ce.AttackWithPrecalculatedDmg (chrActor, chrTarget, dmg.amount, dmg.flagCritical, EffectFactory.GetWpnRelatedEffectId (chrActor), true, true);
		} catch {
		}
	}
}
