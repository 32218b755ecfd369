/// <summary>
/// Maps a skill id to its skill instance. Ids are sparse and listed out of numeric order; an id
/// without a case, such as 48, 51 or 82, returns null, so callers must handle null.
/// </summary>
public class SPMFactory
{
	public static SPM Create(SystemRegistry reg, int id)
	{
		switch (id)
		{
			// Each Create receives the id it was requested with; for singleton skills only the id
			// passed on first creation is kept.
			case 1: return SPMBewitch.Create(reg, id);
			case 2: return SPMSpinAttack.Create(reg, id);
			case 3: return SPMHeal.Create(reg, id);
			case 4: return SPMHide.Create(reg, id);
			case 5: return SPMShield.Create(reg, id);
			case 6: return SPMThunderStorm.Create(reg, id);
			case 7: return SPMMassFire.Create(reg, id);
			case 8: return SPMBeastShot.Create(reg, id);
			case 9: return SPMPowerStrike.Create(reg, id);
			case 10: return SPMBruteStrike.Create(reg, id);
			case 26: return SPMAssassinate.Create(reg, id);
			case 11: return SPMHolySmite.Create(reg, id);
			case 12: return SPMRendArmor.Create(reg, id);
			case 13: return SPMSkillStrike.Create(reg, id);
			case 14: return SPMPlateBreak.Create(reg, id);
			case 15: return SPMMagicShield.Create(reg, id);
			case 16: return SPMBulwark.Create(reg, id);
			case 17: return SPMChangeBlade.Create(reg, id);
			case 18: return SPMSpiderWeb.Create(reg, id);
			case 19: return SPMStealthStrike.Create(reg, id);
			case 20: return SPMMagicArrow.Create(reg, id);
			case 27: return SPMChangeSpear.Create(reg, id);
			case 21: return SPMMassHeal.Create(reg, id);
			case 22: return SPMExecute.Create(reg, id);
			case 23: return SPMSummon.Create(reg, id);
			case 25: return SPMFire.Create(reg, id);
			case 24: return SPMThunder.Create(reg, id);
			case 28: return SPMMassWeaken.Create(reg, id);
			case 29: return SPMIntervention.Create(reg, id);
			case 30: return SPMFirstAid.Create(reg, id);
			case 31: return SPMCombinedStrike.Create(reg, id);
			case 32: return SPMPurseStrike.Create(reg, id);
			case 33: return SPMRetreat.Create(reg, id);
			case 34: return SPMCriticalShot.Create(reg, id);
			case 35: return SPMSuckBlood.Create(reg, id);
			case 36: return SPMAimedShot.Create(reg, id);
			case 37: return SPMFlurry.Create(reg, id);
			case 38: return SPMLegShot.Create(reg, id);
			case 39: return SPMCharge.Create(reg, id);
			case 40: return SPMChangePositions.Create(reg, id);
			case 41: return SPMReachOut.Create(reg, id);
			case 42: return SPMPray.Create(reg, id);
			case 43: return SPMHoldPosition.Create(reg, id);
			case 44: return SPMCripplingShot.Create(reg, id);
			case 45: return SPMPhysicalShot.Create(reg, id);
			case 46: return SPMLegStrike.Create(reg, id);
			case 49: return SPMDrainLife.Create(reg, id);
			case 50: return SPMDeathStrike.Create(reg, id);
			case 52: return SPMArrowHail.Create(reg, id);
			case 53: return SPMInferno.Create(reg, id);
			case 54: return SPMBlessing.Create(reg, id);
			case 55: return SPMSpotHidden.Create(reg, id);
			case 56: return SPMFeastBlood.Create(reg, id);
			case 59: return SPMPurseShot.Create(reg, id);
			case 60: return SPMFearShot.Create(reg, id);
			case 61: return SPMSayGoodbye.Create(reg, id);
			case 62: return SPMAllyCall.Create(reg, id);
			case 64: return SPMHolyFire.Create(reg, id);
			case 65: return SPMStealthShot.Create(reg, id);
			case 68: return SPMBattleCry.Create(reg, id);
			case 69: return SPMArmageddon.Create(reg, id);
			case 71: return SPMDoubleShot.Create(reg, id);
			case 72: return SPMDoubleStrike.Create(reg, id);
			case 73: return SPMMagicMissile.Create(reg, id);
			case 74: return SPMFearStrike.Create(reg, id);
			case 75: return SPMSendHome.Create(reg, id);
			case 76: return SPMThrowKnife.Create(reg, id);
			case 77: return SPMPrepare.Create(reg, id);
			case 78: return SPMPoisonShot.Create(reg, id);
			case 79: return SPMPoisonStrike.Create(reg, id);
			case 80: return SPMSilenceStrike.Create(reg, id);
			case 81: return SPMMassMissile.Create(reg, id);
			case 47: return SPMUnhorse.Create(reg, id);
			case 83: return SPMSnipe.Create(reg, id);
			case 84: return SPMRam.Create(reg, id);
			case 85: return SPMPawing.Create(reg, id);
			case 86: return SPMWebHaul.Create(reg, id);
			case 87: return SPMEscapeShot.Create(reg, id);
			case 88: return SPMReplace.Create(reg, id);
			case 89: return SPMRemedy.Create(reg, id);
			case 90: return SPMThrowKnifeRogue.Create(reg, id);
		}
		return null;
	}
}
