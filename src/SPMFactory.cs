/// <summary>
/// Maps a numeric SPMType id to the matching SPM object by calling that subclass's own static
/// Create and passing the registry and id through unchanged. The class holds no state; any caching
/// lives in the subclasses. SPMWebHaul.Create, for example, builds one instance on its first call
/// and returns that same object on every later call, so the registry passed on later calls is not
/// used. Any id without a case yields null, so callers must check the result before using it.
/// </summary>
public class SPMFactory
{
	/// <summary>
	/// The id is forwarded so that each subclass can record which constant it was built for. For
	/// ID_WEB_HAUL, the constructor stores it in this.id, but only on the first creation.
	/// </summary>
	public static SPM Create(SystemRegistry reg, int id)
	{
		// Each SPMType value used as a case label must be a compile-time constant with a distinct
		// value, or the switch will not compile. Supporting a new id means adding its constant and
		// a line here; otherwise that id falls through to null.
		switch (id)
		{
			case SPMType.ID_BEWITCH: return SPMBewitch.Create(reg, id);
			case SPMType.ID_SPIN_ATTACK: return SPMSpinAttack.Create(reg, id);
			case SPMType.ID_HEAL: return SPMHeal.Create(reg, id);
			// The constant and class names differ here: ID_STEALTH is handled by SPMHide.
			case SPMType.ID_STEALTH: return SPMHide.Create(reg, id);
			case SPMType.ID_SHIELD: return SPMShield.Create(reg, id);
			case SPMType.ID_MASS_THUNDER: return SPMThunderStorm.Create(reg, id);
			case SPMType.ID_MASS_FIRE: return SPMMassFire.Create(reg, id);
			case SPMType.ID_BEAST_SHOT: return SPMBeastShot.Create(reg, id);
			case SPMType.ID_POWER_STRIKE: return SPMPowerStrike.Create(reg, id);
			case SPMType.ID_BRUTE_STRIKE: return SPMBruteStrike.Create(reg, id);
			case SPMType.ID_ASSASSINATE: return SPMAssassinate.Create(reg, id);
			case SPMType.ID_HOLY_SMITE: return SPMHolySmite.Create(reg, id);
			case SPMType.ID_REND_ARMOR: return SPMRendArmor.Create(reg, id);
			case SPMType.ID_SKILL_STRIKE: return SPMSkillStrike.Create(reg, id);
			case SPMType.ID_PLATE_BREAK: return SPMPlateBreak.Create(reg, id);
			case SPMType.ID_MAGIC_SHIELD: return SPMMagicShield.Create(reg, id);
			case SPMType.ID_BULWARK: return SPMBulwark.Create(reg, id);
			case SPMType.ID_CHANGE_BLADE: return SPMChangeBlade.Create(reg, id);
			case SPMType.ID_SPIDER_WEB: return SPMSpiderWeb.Create(reg, id);
			case SPMType.ID_STEALTH_STRIKE: return SPMStealthStrike.Create(reg, id);
			case SPMType.ID_MAGIC_ARROW: return SPMMagicArrow.Create(reg, id);
			case SPMType.ID_CHANGE_SPEAR: return SPMChangeSpear.Create(reg, id);
			case SPMType.ID_MASS_HEAL: return SPMMassHeal.Create(reg, id);
			case SPMType.ID_EXECUTE: return SPMExecute.Create(reg, id);
			case SPMType.ID_SUMMON: return SPMSummon.Create(reg, id);
			case SPMType.ID_FIRE: return SPMFire.Create(reg, id);
			case SPMType.ID_THUNDER: return SPMThunder.Create(reg, id);
			case SPMType.ID_MASS_WEAKEN: return SPMMassWeaken.Create(reg, id);
			case SPMType.ID_INTERVENTION: return SPMIntervention.Create(reg, id);
			case SPMType.ID_FIRST_AID: return SPMFirstAid.Create(reg, id);
			case SPMType.ID_COMBINED_STRIKE: return SPMCombinedStrike.Create(reg, id);
			case SPMType.ID_PURSE_STRIKE: return SPMPurseStrike.Create(reg, id);
			case SPMType.ID_RETREAT: return SPMRetreat.Create(reg, id);
			case SPMType.ID_CRITICAL_SHOT: return SPMCriticalShot.Create(reg, id);
			case SPMType.ID_SUCK_BLOOD: return SPMSuckBlood.Create(reg, id);
			case SPMType.ID_AIMED_SHOT: return SPMAimedShot.Create(reg, id);
			case SPMType.ID_FLURRY: return SPMFlurry.Create(reg, id);
			case SPMType.ID_LEG_SHOT: return SPMLegShot.Create(reg, id);
			case SPMType.ID_CHARGE: return SPMCharge.Create(reg, id);
			case SPMType.ID_CHANGE_POSITIONS: return SPMChangePositions.Create(reg, id);
			case SPMType.ID_REACH_OUT: return SPMReachOut.Create(reg, id);
			case SPMType.ID_PRAY: return SPMPray.Create(reg, id);
			// ID_DEFEND is handled by SPMHoldPosition, so search by class name rather than by id
			// when tracing this move.
			case SPMType.ID_DEFEND: return SPMHoldPosition.Create(reg, id);
			case SPMType.ID_CRIPPLING_SHOT: return SPMCripplingShot.Create(reg, id);
			case SPMType.ID_PHYSICAL_SHOT: return SPMPhysicalShot.Create(reg, id);
			case SPMType.ID_LEG_STRIKE: return SPMLegStrike.Create(reg, id);
			case SPMType.ID_DRAIN_LIFE: return SPMDrainLife.Create(reg, id);
			case SPMType.ID_DEATH_STRIKE: return SPMDeathStrike.Create(reg, id);
			case SPMType.ID_ARROW_HAIL: return SPMArrowHail.Create(reg, id);
			case SPMType.ID_INFERNO: return SPMInferno.Create(reg, id);
			case SPMType.ID_BLESSING: return SPMBlessing.Create(reg, id);
			case SPMType.ID_SPOT_HIDDEN: return SPMSpotHidden.Create(reg, id);
			case SPMType.ID_FEAST_BLOOD: return SPMFeastBlood.Create(reg, id);
			case SPMType.ID_PURSE_SHOT: return SPMPurseShot.Create(reg, id);
			case SPMType.ID_FEAR_SHOT: return SPMFearShot.Create(reg, id);
			case SPMType.ID_SAY_GOODBYE: return SPMSayGoodbye.Create(reg, id);
			case SPMType.ID_ALLY_CALL: return SPMAllyCall.Create(reg, id);
			case SPMType.ID_HOLY_FIRE: return SPMHolyFire.Create(reg, id);
			case SPMType.ID_STEALTH_SHOT: return SPMStealthShot.Create(reg, id);
			case SPMType.ID_BATTLE_CRY: return SPMBattleCry.Create(reg, id);
			case SPMType.ID_ARMAGEDDON: return SPMArmageddon.Create(reg, id);
			case SPMType.ID_DOUBLE_SHOT: return SPMDoubleShot.Create(reg, id);
			case SPMType.ID_DOUBLE_STRIKE: return SPMDoubleStrike.Create(reg, id);
			case SPMType.ID_MAGIC_MISSILE: return SPMMagicMissile.Create(reg, id);
			case SPMType.ID_FEAR_STRIKE: return SPMFearStrike.Create(reg, id);
			case SPMType.ID_SEND_HOME: return SPMSendHome.Create(reg, id);
			case SPMType.ID_THROW_KNIFE: return SPMThrowKnife.Create(reg, id);
			case SPMType.ID_PREPARE: return SPMPrepare.Create(reg, id);
			case SPMType.ID_POISON_SHOT: return SPMPoisonShot.Create(reg, id);
			case SPMType.ID_POISON_STRIKE: return SPMPoisonStrike.Create(reg, id);
			case SPMType.ID_SILENCE_STRIKE: return SPMSilenceStrike.Create(reg, id);
			case SPMType.ID_MASS_MISSILE: return SPMMassMissile.Create(reg, id);
			case SPMType.ID_UNHORSE: return SPMUnhorse.Create(reg, id);
			case SPMType.ID_SNIPE: return SPMSnipe.Create(reg, id);
			case SPMType.ID_RAM: return SPMRam.Create(reg, id);
			case SPMType.ID_PAWING: return SPMPawing.Create(reg, id);
			// SPMWebHaul keeps a static singleton, so repeated calls with ID_WEB_HAUL return one
			// shared object rather than a fresh one.
			case SPMType.ID_WEB_HAUL: return SPMWebHaul.Create(reg, id);
			case SPMType.ID_ESCAPE_SHOT: return SPMEscapeShot.Create(reg, id);
			case SPMType.ID_REPLACE: return SPMReplace.Create(reg, id);
			case SPMType.ID_REMEDY: return SPMRemedy.Create(reg, id);
			// ID_THROW_KNIFE_ROGUE has its own class, separate from the SPMThrowKnife used for
			// ID_THROW_KNIFE.
			case SPMType.ID_THROW_KNIFE_ROGUE: return SPMThrowKnifeRogue.Create(reg, id);
		}
		// Reached for any id that no case matches, such as a stale or out-of-range value, so the
		// result is null rather than an exception.
		return null;
	}
}
