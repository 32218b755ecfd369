/*
 * Runs an AI faction's turn, planning one actor per call. CalculateAICharAction rebuilds the
 * actor, buddy and opponent lists, reweights opponent aggro and the threatened own outposts, and
 * takes the first unfinished actor after a strength sort. It then picks a walking path plus an
 * attack or special move for that actor, queues the commands and asks the command queue to call it
 * again. When no actor is left, it spawns a member on a free enemy outpost or ends the faction
 * turn. Decisions are stored on the actor (walking path, action type, target position, special
 * move used) and in fields shared across calls. QueueActorActions clears and nulls the actor,
 * buddy and opponent lists, so every decision method relies on them being rebuilt at the top of
 * CalculateAICharAction.
 */
using System;
using UnityEngine;

public class EngineAI : EngineCharacter {

    // technical constants
    private const int HEAL_REQUIRED_FOR_PER_CENT_HP = 70;
    private const int SHIELD_REQUIRED_FOR_PER_CENT_HP = 70;
    private const int BULWARK_REQUIRED_FOR_PER_CENT_HP = 30;
    /// <summary>
    /// Read only by the possession check in CalculateAICharAction. The aggro, threat and spawn
    /// checks use Char.HP_ALMOST_DEAD instead, so changing this value does not move them.
    /// </summary>
    private const int HP_ALMOST_DEAD = 20;

    /// <summary>
    /// Negative sentinels passed as focusFlag to GetSPMAffectedCharRecords to choose what an area
    /// counts. The wounded focus counts buddies below 70 percent and does not count full-HP
    /// opponents. The buddy focus counts any buddy. The opponent focus counts opponents and rejects
    /// areas that contain a buddy.
    /// </summary>
    private const int FOCUS_COUNT_WOUNDED_BUDDIES = -1;
    private const int FOCUS_COUNT_BUDDIES = -2;
    private const int FOCUS_COUNT_OPPONENTS = -3;

    /// <summary>
    /// Set from the faction argument at the start of every CalculateAICharAction call.
    /// IsOpponentOutpost, IsOpponentPillar, IsFactionPool and the war check in
    /// GetSPMAffectedCharRecords read it, so they answer for whichever faction was planned last.
    /// </summary>
    private int currAIFaction;

    /// <summary>
    /// Rebuilt by each AdaptOpponentAggro call. It holds enemy outposts that an ally opponent can
    /// walk onto or already stands on. noOfThreatenedUnoccupiedOutposts counts only the first kind,
    /// and GetNoOfThreatenedOutpostsSpecial weighs that count against the spawn budget.
    /// </summary>
    private CoordList       threatenedOwnOutposts;
    private int             noOfThreatenedUnoccupiedOutposts;
    /// <summary>
    /// Spawn budget for the current faction turn. A value of -1 means it is not yet computed, which
    /// makes CalculateAICharAction derive it once from the spawn probability; the end-of-turn
    /// branch sets it back to -1.
    /// </summary>
    private int             noOfRemainingSpawns = -1;
    /// <summary>
    /// Member ceiling derived together with the budget: current members plus remaining spawns.
    /// SpawnFactionMember refuses to spawn once the faction count equals it.
    /// </summary>
    private int             maxFactionMembersAccordingToSpawnProbability = 0;
    /// <summary>
    /// Set by RaiseAlarm and never cleared in this class. Once it is true, SpawnFactionMember
    /// allows spawning with no visible opponent up to four fifths of the member cap instead of
    /// three fifths.
    /// </summary>
    public  bool            flagAlarmRaised;

    /// <summary>
    /// Snapshots taken at the start of each CalculateAICharAction call. The outpost, pillar, spawn
    /// and courier logic reads these lists rather than querying objList again.
    /// </summary>
    private CoordList       unoccupiedEnemyOutposts;
    private CoordList       unoccupiedEnemyPillars;
    private CoordList       unoccupiedAllyOrNeutralPillars;
    /// <summary>
    /// Passed as the ignoreAlmostDead argument of ExistsCharThatCanMoveTo wherever it is used. With
    /// true, opponents that are nearly dead, or that the occupant of the tile could kill quickly,
    /// do not count as reaching a tile.
    /// </summary>
    private bool            AGRESSIVE_PLAYSTYLE = true;  //false= cowardic, true= pursue

    public EngineAI(SystemRegistry reg) : base(reg) {
    }

    /// <summary>
    /// Rewrites every opponent's aggro for this call. Old AGGRO buffs are removed, then bonuses
    /// stack from silence, HP tier, armor or class, outpost threats and the objective tile the
    /// opponent stands on. CalculateAICharAction sorts ai_opponents by aggro right afterwards, so
    /// this ranking decides which target is tried first. The same pass rebuilds
    /// threatenedOwnOutposts and its unoccupied count. The firstCallAfterAITurn argument is not
    /// read here.
    /// </summary>
    protected void AdaptOpponentAggro(bool firstCallAfterAITurn) {
        threatenedOwnOutposts = new CoordList();
        noOfThreatenedUnoccupiedOutposts = 0;

        // Hidden opponents are included so their aggro and the outposts they threaten are still
        // tracked, even though ai_opponents, the list used for targeting, leaves them out.
        CharVector lstOpponents = charList.GetOpponentVectorIncludingHidden(currAIFaction);

        int no = lstOpponents.Count;
        for (int i=0; i<no; i++) {
            Char chr = (Char)lstOpponents[i];
            // Clearing first keeps aggro from stacking across the repeated calls made for each
            // actor of the turn.
            mReg.buffList.RemoveBuffs(chr, Attributes.AGGRO);

            // A silenced opponent that is not on a pillar or outpost gets -450, which lowers its
            // rank unless other bonuses outweigh it.
            if (chr.IsSilenced() && ! mReg.objList.IsPillar(chr.GetX(), chr.GetY()) && ! mReg.objList.IsOutpost(chr.GetX(), chr.GetY())) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, -450, 1));
            }

            // The HP tiers form an else-if chain, so only one applies: below Char.HP_ALMOST_DEAD
            // adds 550, below HP_LOW_ALERT_PER_CENT adds 400, below HP_WOUNDED_PER_CENT adds 70. A
            // nearly dead opponent gets 550, not 550 + 400 + 70.
            if (chr.GetHPPercent() < Char.HP_ALMOST_DEAD) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 550, 1));
            }
            else
            if (chr.GetHPPercent() < Char.HP_LOW_ALERT_PER_CENT) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 400, 1));
            }
            else
            if (chr.GetHPPercent() < Char.HP_WOUNDED_PER_CENT) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 70, 1));
            }

            if (chr.GetArmorCatalogId() == Item.CATALOG_ID_ROBES || chr.GetClassId() == 1) { //mage female or arcane bomb
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 80, 1));
            }

            // The enemy outpost list is queried once per opponent. Every unoccupied outpost that
            // this opponent, if it is an ally, can reach adds its own bonus.
            CoordList lstEnemyOutposts = mReg.objList.GetCoords(ObjType.OUTPOST_ENEMY);
            foreach (Coord outpostCoord in lstEnemyOutposts) {
                // Only unoccupied outposts count, and only for opponents that are allies and can
                // move there. The bonus is 300 minus 37 per tile of distance, floored at 0, or
                // 1000 minus 37 per tile when the faction has a single enemy outpost. Distance 3
                // gives 300 - 111 = 189, distance 9 gives 0, and a single outpost at distance 5
                // gives 1000 - 185 = 815.
                if (mReg.charList.Get(outpostCoord) == null) {
                    if (chr.IsAlly() && CanMoveTo(chr, outpostCoord)) {
                        int aggroWeight = 300;
                        if (lstEnemyOutposts.GetSize() == 1) {
                            aggroWeight = 1000;
                        }
                        mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, Mathf.Max(0, aggroWeight - (37*chr.GetXY().GetDistance(outpostCoord)) ), 1));
                        // Each outpost enters the threat list once even when several opponents
                        // reach it, so noOfThreatenedUnoccupiedOutposts counts outposts, not
                        // threats.
                        if (! threatenedOwnOutposts.ContainsContent(outpostCoord)) {
                            threatenedOwnOutposts.Add(outpostCoord);
                            noOfThreatenedUnoccupiedOutposts++;
                        }
                    }
                }
            }     
            // An opponent already standing on an enemy outpost adds a flat 300, or 1000 when there
            // is a single outpost. That tile joins the threat list without raising the unoccupied
            // count.
            if (mReg.objList.IsOutpostEnemy(chr.GetX(), chr.GetY())) {
                int aggroWeight = 300;
                if (lstEnemyOutposts.GetSize() == 1) {
                    aggroWeight = 1000;
                }
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, aggroWeight, 1));
                if (!threatenedOwnOutposts.ContainsContent(chr.GetXY())) {
                    threatenedOwnOutposts.Add(chr.GetXY());
                }
            }
            // Smaller bonuses for the objective tile the opponent occupies: neutral outpost +300,
            // allied outpost +50 for allies, ally or neutral pillar +10, enemy pillar +70. These
            // add to the bonuses above.
            if (mReg.objList.IsOutpostNeutral(chr.GetX(), chr.GetY())) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 300, 1));
            }
            if (mReg.objList.IsOutpostAlly(chr.GetX(), chr.GetY()) && chr.IsAlly() ) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 50, 1));
            }
            if (mReg.objList.IsPillarAlly(chr.GetX(), chr.GetY()) || mReg.objList.IsPillarNeutral(chr.GetX(), chr.GetY())) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 10, 1));
            }
            if (mReg.objList.IsPillarEnemy(chr.GetX(), chr.GetY())) {
                mReg.buffList.AddBuff(new Buff(chr, chr.GetFaction(), Attributes.AGGRO, 70, 1));
            }
        }
    }

    /// <summary>
    /// This function dermines which character of the faction will act. After
    /// that it calls the determination functions for the two choices (SPM or HTH)
    /// with 'best' option. Most important method!
    /// </summary>
    public void CalculateAICharAction(int faction, bool firstCallAfterAITurn) {
        // The faction is stored before anything else because the objective helpers and
        // AdaptOpponentAggro read currAIFaction.
        currAIFaction = faction;
        Char currActor      = null;

        bool teamSelected = false;

        // The hourglass set here is switched back to normal only in the end-of-turn branch below.
        mReg.cursor.SetCursorHourglass();

        // Actors that already finished their turn are skipped and the rest are sorted strongest
        // first, so FirstElement returns the strongest unfinished actor. These lists are rebuilt
        // on every call because QueueActorActions nulls them.
        ai_actors = charList.GetFactionVector(faction, CharList.SELECTOR_SKIP_FINISHED_TURN);
        ai_actors.SortStrengthDesc();
        ai_buddies   = charList.GetBuddyVector(faction);
        ai_opponents = charList.GetOpponentVector(faction);
        ai_opponents_including_hidden = charList.GetOpponentVectorIncludingHidden(faction);

        // Objective snapshots for this call. The outpost, pillar, spawn and courier logic reads
        // these fields instead of querying objList again.
        unoccupiedEnemyOutposts = mReg.objList.GetCoordsUnoccupied(ObjType.OUTPOST_ENEMY);
        unoccupiedEnemyPillars  = mReg.objList.GetCoordsUnoccupied(ObjType.PILLAR_ENEMY);
        unoccupiedAllyOrNeutralPillars = mReg.objList.GetCoordsUnoccupiedAllyOrNeutralPillars();

        // The spawn budget is computed once per faction turn. With spawn probability 50 and 10 max
        // active members, maxSpawns is 50 / 100 * 10 = 5.0. With 3 members already on the field,
        // the budget is round(5.0 - 3) = 2 and the member ceiling becomes 3 + 2 = 5. A negative
        // result is clamped to 0.
        if (GetNoOfRemainingSpawns() == -1) {
            noOfRemainingSpawns = 0;
            float maxSpawns = mReg.enemyPool.GetSpawnProbability() / 100f * mReg.enemyPool.GetMaxActiveFactionMembers();
            noOfRemainingSpawns = (int)Mathf.Round(maxSpawns - charList.GetNoOfFactionMembers(faction));       
            noOfRemainingSpawns = Mathf.Max(0, noOfRemainingSpawns);
            maxFactionMembersAccordingToSpawnProbability = charList.GetNoOfFactionMembers(currAIFaction) + noOfRemainingSpawns;
        }

        // Must run before ai_opponents.SortAggDesc and before any read of threatenedOwnOutposts,
        // since it rebuilds both the aggro values and that list.
        AdaptOpponentAggro(firstCallAfterAITurn);

        // With no unfinished actor left, the faction either spawns one more member, which is
        // queued and triggers a fresh planning call, or closes its turn.
        if (ai_actors == null || ai_actors.Count == 0) {
            if (SpawnFactionMember(faction)) {  //true if spawn was performed, false if spawn not allowed
                commandQueue.CalculateAICharAction(faction, false);
                return;
            }
            else {  //faction turn is over
                // Clearing the finished flags, resetting status effects and putting the budget
                // back to the -1 sentinel prepares this faction's next turn. The next call then
                // recomputes the budget.
                mReg.charList.SetFinishedTurnFlag(currAIFaction, false); //prepare next turn again
                mReg.charList.ResetStatusEffectsForFaction(currAIFaction);
                mReg.cursor.SetCursorNormal();
                noOfRemainingSpawns = -1;
                return;
            }

        }

        // The actor's stored AI state is reset before any planning below writes a new walking
        // path, target or special move into it.
        currActor = (Char)ai_actors.FirstElement();
        currActor.ResetAI();      

        // Self-preservation is considered only when no walking path is set yet. For the enemy
        // faction it triggers below HP_LOW_ALERT_PER_CENT. For other factions the actor must be
        // unpoisoned, have self-preservation and be under 50 percent HP, and at least one enemy
        // must exist; then Flee picks a tile.
        if (currActor.GetAIWalkingPath() == null) {
             // Only a rider in plate armor never self-preserves; every other unit may.
             if (currActor.GetArmorCatalogId() != Item.CATALOG_ID_PLATES || currActor.GetClassId() != ClassId.CLASS_RIDER) {  //foe types who don't self preserve //bulwark in shield position dont flee
                if (faction == Faction.ENEMY) {
                    if (currActor.GetHPPercent() < Char.HP_LOW_ALERT_PER_CENT) {
                        DetermineSelfPreservationWalkingPathOptions(currActor);
                    }
                }
                else {
                    if (! currActor.IsPoisoned()) {
                        if (currActor.HasSelfPreservation()) {
                            if (currActor.GetHPPercent() < 50 && mReg.charList.GetNoOfEnemies() > 0) {
                                Flee(currActor);
                            }
                        }
                    }
                }
            }
        }

        // Enemy actors outside the support role that still have no path look for an outpost or
        // pillar to walk to.
        if (faction == Faction.ENEMY && currActor.GetAIWalkingPath() == null && currActor.GetAIRole() != ChrAIRol.SUPPORT) { //walk to walk target outpost only: no walking required if actor stays and attacks an opponent that stays where he is.
            DetermineUnoccupiedOutpostWalkingPathOptions(currActor);
        }

        // Courier handling for actors without a path. A missing (0,0) target is filled first, then
        // the courier walks toward it unless nearby fighting takes priority.
        if (currActor.GetAIWalkingPath() == null && currActor.GetAIRole() == ChrAIRol.COURIER) {
            if (currActor.GetAICourierTarget().Equals(0, 0)) {
                DetermineCourierTarget(currActor);
            }

            // The courier drops its errand for this call when a threatened own outpost lies within
            // movement plus maximum weapon range. It also drops it when
            // ExistsOpponentInWalkAttackRange finds a low-HP opponent within that reach. With
            // movement 4 and a range type reaching 2, outposts up to 6 tiles away count.
            bool currCourierHasToPickupTarget = true;
            if (threatenedOwnOutposts.GetSize() > 0) {
                foreach (Coord outpostCoord in threatenedOwnOutposts) {
                    if (currActor.GetXY().GetDistance(outpostCoord) <= currActor.GetMovRange() + ActRng.GetMaxRange(currActor.GetRangeType())) {
                        currCourierHasToPickupTarget = false;
                    }
                }
            }
            if (ExistsOpponentInWalkAttackRange(currActor, true)) {
                currCourierHasToPickupTarget = false;
            }

            if (currCourierHasToPickupTarget && ! currActor.GetAICourierTarget().Equals(0,0)) {
                // The errand ends when the target is reached or has become an enemy outpost or
                // pillar. The target is cleared to (0,0) and the role becomes RANGEDUPMOVE;
                // DetermineCourierTarget may then pick a new target and set the role back to
                // courier.
                if (currActor.GetXY().Equals(currActor.GetAICourierTarget()) || mReg.objList.IsOutpostEnemy(currActor.GetAICourierTarget().GetX(), currActor.GetAICourierTarget().GetY()) || mReg.objList.IsPillarEnemy(currActor.GetAICourierTarget().GetX(), currActor.GetAICourierTarget().GetY())) {
                    currActor.SetAICourierTarget(new Coord(0,0));
                    currActor.SetAIRole(ChrAIRol.RANGEDUPMOVE);
                    DetermineCourierTarget(currActor);
                }
                else 
                if (IsWalkable(currActor.GetAICourierTarget().GetX(), currActor.GetAICourierTarget().GetY())) {
                    DetermineWalkOptions(currActor);
                }
            }
        }

        if (! teamSelected) {
            // The actor's special moves are sorted by level and the opponents by the aggro just
            // recomputed, so the loop below visits targets from highest to lowest aggro.
            currActor.GetSPMMiniList().SortLvDesc(currActor);
            ai_opponents.SortAggDesc();
            int sumOpps = ai_opponents.Count;
            bool preferingRemedyBeforeMassHeal = false;

            // When special move 73 is usable, the first pass over the opponents skips the
            // direct-attack fallback for every opponent but the last; see the reset logic inside
            // the loop.
            if (currActor.CanUseSPM(73)) {
                preferingRemedyBeforeMassHeal = true;
            }

            // Each opponent is tried in turn until a move or attack is chosen, and the first
            // success breaks the loop.
            for (int i= 0; i<sumOpps; i++) {                           
                // look through possible opponents and choose best option ('flags' are used to break loops)
                Char tmpOpponent = ai_opponents.Get(i);

                // Support-role actors only try support moves and never reach the direct-attack
                // fallback below.
                if (currActor.GetAIRole() == ChrAIRol.SUPPORT) {
                    if (! teamSelected) {
                        teamSelected = DetermineSpecialMoveSupport(currActor, tmpOpponent);
                    }
                }
                else {
                    // Support moves come first when no own outpost is threatened, when the actor
                    // is a druid, priest, shadow priest or giant, or when the nearest threatened
                    // outpost lies beyond movement plus maximum range. Otherwise aggressive moves
                    // come first. With movement 4, reach 2 and the nearest threatened outpost 5
                    // tiles away, aggression comes first.
                    if (threatenedOwnOutposts.GetSize() == 0 || currActor.GetClassId() == ClassId.CLASS_DRUID || currActor.GetClassId() == ClassId.CLASS_PRIEST || currActor.GetClassId() == ClassId.CLASS_SHADOW_PRIEST || currActor.GetClassId() == ClassId.CLASS_GIANT || threatenedOwnOutposts.GetMinDistance(currActor.GetXY()) >  (currActor.GetMovRange() + ActRng.GetMaxRange(currActor.GetRangeType()))) {
                        teamSelected = DetermineSpecialMoveSupport(currActor, tmpOpponent);
                        if (! teamSelected) {
                            teamSelected = DetermineSpecialMoveAgressive(currActor, tmpOpponent);
                        }
                    }
                    else {
                        teamSelected = DetermineSpecialMoveAgressive(currActor, tmpOpponent);
                        if (! teamSelected) {
                            teamSelected = DetermineSpecialMoveSupport(currActor, tmpOpponent);
                        }
                    }

                    if (teamSelected) {
                        // Special move 41 is checked after selection. If the actor is above this
                        // class's HP_ALMOST_DEAD or berserked, and its end tile is not an outpost
                        // or pillar, the move is replaced by a plain attack on the stored target.
                        // If no plain attack can be arranged, the saved path and move 41 are
                        // restored.
                        if (currActor.GetSPMUsed() != null && currActor.GetSPMUsed().GetId() == 41) {
                            if (currActor.GetHPPercent() > HP_ALMOST_DEAD || currActor.IsBerserked()) {   //allow possession only when low and not berserked
                                bool isActorOnObjTarget = false;

                                // The end tile is the path's last coordinate when walking,
                                // otherwise the current tile.
                                Coord actorPos;
                                if (currActor.GetAIWalkingPath() == null) {
                                    actorPos = currActor.GetXY();
                                }
                                else {
                                    actorPos = currActor.GetAIWalkingPath().GetLast();
                                }

                                if (mReg.objList.IsOutpost(actorPos.GetX(), actorPos.GetY()) || mReg.objList.IsPillar(actorPos.GetX(), actorPos.GetY())) {
                                    isActorOnObjTarget = true;
                                }

                                if (! isActorOnObjTarget) { 
                                    // The path is saved before being cleared because
                                    // DetermineOptionsForAttackOnVictim plans from the current
                                    // tile only when no path is set, and the saved path must come
                                    // back if that planning fails.
                                    CoordList actorWalkingPathBackup = currActor.GetAIWalkingPath();
                                    currActor.SetAIWalkingPath(null);
                                    currActor.SetSPMUsed(null);

                                    Char victim = mReg.charList.Get(currActor.GetAIPosTarget());  //use mReg.charList.Get to always get an up to date version of victim...since his rangeType might have changed since sorting algorithm
                                    bool possessionOptionFound = DetermineOptionsForAttackOnVictim(currActor, victim);

                                    //reset to default move-> attack option 
                                    if (! possessionOptionFound) { 
                                        currActor.SetAIWalkingPath(actorWalkingPathBackup);
                                        currActor.SetSPMUsed(SPMFactory.Create(mReg, 41));
                                    }
                                }
                            }
                        }                                
                    }

                    // While the flag is on, a failed opponent that is not the last is skipped with
                    // continue. At the last opponent, i becomes -1 and the flag goes off, so after
                    // this iteration the loop restarts from the first opponent with the fallback
                    // enabled. With 3 opponents, indices 0 and 1 are skipped, index 2 may still
                    // take the fallback, then 0, 1 and 2 are tried again.
                    if (! teamSelected) {  //search for "preferingRemedyBeforeMassHeal" didnt find anything so set it to false and proceed
                        if (preferingRemedyBeforeMassHeal) {
                            if (i == sumOpps-1) {
                                i = -1;
                                preferingRemedyBeforeMassHeal = false;
                            }
                            else {
                                continue;
                            }
                        }  
                    }

                    // Fallback for opponents within movement plus 4 tiles: a plain attack is
                    // planned directly. Movement 3 allows opponents up to 7 tiles away.
                    if (! teamSelected && currActor.GetAIRole() != ChrAIRol.SUPPORT && currActor.GetDistance(tmpOpponent) <= currActor.GetMovRange() + 4) {   //if team not selected, take action directly when opponent is in reach for faster gameplay
                        teamSelected = DetermineOptionsForAttackOnVictim(currActor, tmpOpponent);
                    }
                    if (teamSelected) {
                        break;
                    }
                }
            }
        }

        // When no opponent produced an action, DetermineWalkOptions may still plan a walk or a
        // move used on arrival. Patrols then try their waypoint route.
        if (!teamSelected) {
            teamSelected = DetermineWalkOptions(currActor);
        }
        if (!teamSelected && currActor.GetAIRole() == ChrAIRol.PATROL) {
            teamSelected = DeterminePatrolOptions(currActor);
        }

        // A planned path alone counts as a selected action, so walking actors are queued even
        // without an attack.
        if (currActor.GetAIWalkingPath() != null) {
            teamSelected = true;  //actually walking even without team selection
        }

        // A patrol raises the alarm when it attacks or uses a special move, or when it is below
        // full HP. Walking at full HP does not raise it.
        if (teamSelected) {
            if (currActor.GetAIRole() == ChrAIRol.PATROL) {
                if (currActor.GetAIActionType() == Char.AI_ACTION_SPM || currActor.GetAIActionType() == Char.AI_ACTION_ATTACK) {  //ai only raises alarm when actually attacks and not just walks
                    RaiseAlarm(currActor);
                }
                else if (currActor.GetHP() < currActor.GetHPMax()) {   //heal alarm
                    RaiseAlarm(currActor);
                }
            }

            // After queueing, the command queue calls back into this method to plan the next
            // unfinished actor of the same faction.
            QueueActorActions(currActor);
            commandQueue.CalculateAICharAction(currActor.GetFaction(), false);  //see if you can determine another actor to act
        }
        else {
            // Marking the actor finished keeps it out of the SELECTOR_SKIP_FINISHED_TURN list on
            // the next call, so the turn advances even when nothing was chosen.
            currActor.SetFinishedTurn(true);                            
            commandQueue.CalculateAICharAction(currActor.GetFaction(), false);  //see if you can determine another actor to act
        }
    }

    /// <summary>
    /// Tries support options in a fixed priority and stops at the first success: 21, 89, then 49
    /// via the aggressive path, 5, unoccupied-field moves, then friend-type moves on buddies. The
    /// buddy list is sorted by HP ascending before 21, 89 and 5 because those methods stop at the
    /// first buddy above their threshold.
    /// </summary>
    private bool DetermineSpecialMoveSupport(Char currActor, Char currOpponent) {
        Char buddy  = null; 
        bool teamSelected = false;

        if (! teamSelected && currActor.CanUseSPM(21)) {
            ai_buddies.SortHPPerCentAsc();
            teamSelected = DetermineSPMMassHeal(currActor);
        }
        if (! teamSelected && currActor.CanUseSPM(89)) {
            ai_buddies.SortHPPerCentAsc();
            teamSelected = DetermineSPMRemedy(currActor);
        }
        if (! teamSelected && currActor.CanUseSPM(49) && currActor.GetHP() < HEAL_REQUIRED_FOR_PER_CENT_HP) {
            teamSelected = DetermineSpecialMoveAgressive(currActor, currOpponent);
        }
        if (! teamSelected && currActor.CanUseSPM(5)) {
            ai_buddies.SortHPPerCentAsc();
            teamSelected = DetermineSPMShield(currActor);
        }

        if (! teamSelected && currActor.CanUseSPMForTargetType(SPM.TARGET_TYPE_UNOCCUPIED_FIELD)) {
            teamSelected = DetermineUnoccupiedFieldTypeSPM(currActor);
        }

        // Friend-type moves are tried on each buddy within movement plus 4 tiles. A support actor
        // whose courier target is set and differs from its own tile skips every buddy here.
        if (! teamSelected && currActor.CanUseSPMForTargetType(SPM.TARGET_TYPE_FRIEND)) { 
            foreach (Char buddyTmp in ai_buddies) {
                buddy = buddyTmp;
                if (currActor.GetAIRole() == ChrAIRol.SUPPORT && currActor.GetAICourierTarget() != null && ! currActor.GetAICourierTarget().Equals(currActor.GetXY())) {
                    continue;
                }
                if (currActor.GetDistance(buddy) <= currActor.GetMovRange() + 4) {   //if team not selected, take action directly when buddy is in reach for faster gameplay
                    teamSelected = DetermineFriendTypeSPMOnBuddy(currActor, buddy);
                }
                if (teamSelected) {
                    break;
                }
            }       
        }
        return teamSelected;
    }

    /// <summary>
    /// Area moves 2 and 61 come first and end the search when they fire. Then, for an opponent
    /// within movement plus 4 tiles, a foe-type special move is tried. A plain attack is the
    /// fallback when the victim sits on the faction's own pool or would be killed with margin.
    /// </summary>
    private bool DetermineSpecialMoveAgressive(Char currActor, Char currOpponent) {
        bool teamSelected = false;

        if (! teamSelected && currActor.CanUseSPM(2)) {
            teamSelected = DetermineRange0Attack(currActor, SPMFactory.Create(mReg, 2));
        }
        if (! teamSelected && currActor.CanUseSPM(61)) {
            teamSelected = DetermineRange0Attack(currActor, SPMFactory.Create(mReg, 61));
        }
        if (teamSelected) {  //cancel when range0 is triggered
            return true;
        }
        
        if (! teamSelected && currActor.CanUseSPMForTargetType(SPM.TARGET_TYPE_FOE)) {
            if (currActor.GetDistance(currOpponent) <= currActor.GetMovRange() + 4) {                   
                // The estimated HP after one plain attack drives the choices below. A victim with
                // 20 HP taking 24 effective damage gives -4.
                Damage dmg = CalculateEffectiveDamage(currActor, currOpponent, currActor.GetAtk(), currActor.GetAtkType(), false);
                int victimHPAfterAttack = currOpponent.GetHP() - dmg.amount;
                if (currActor.GetDistance(currOpponent) <= currActor.GetMovRange() + 4) {                   
                    teamSelected = DetermineSPMOnOpponent(currActor, currOpponent, SPM.TARGET_TYPE_FOE, victimHPAfterAttack);
                }
                // If one adjacent hit would kill, giving up here lets the plain attack fallback of
                // the caller take the kill. The exception is an actor near death facing
                // a bow.
                if (! teamSelected && victimHPAfterAttack <= -3 && currActor.GetDistance(currOpponent.GetXY()) <= 1) {  //allows HTH if victim would die...for SPM not possible due to intended nonlethal or too less damage
                    if (currActor.GetHPPercent() > Char.HP_ALMOST_DEAD || currOpponent.GetWpnCatalogId() != Item.CATALOG_ID_BOWS) {
                        return false;
                    }
                }
                if (! teamSelected) {
                    // A plain attack is chosen when the victim stands on this faction's pool or
                    // the estimate is -5 or lower.
                    if (IsFactionPool(currOpponent.GetX(), currOpponent.GetY()) || victimHPAfterAttack <= -5) {
                        teamSelected = DetermineOptionsForAttackOnVictim(currActor, currOpponent);
                        if (teamSelected) {
                            return true;
                        }
                    }
                }
            }
        }
        return teamSelected;
    }

    /// <summary>
    /// Scans the actor's special moves after SortSPDesc and returns on the first that passes every
    /// filter and has a reachable casting position. Some filters skip a move for this opponent.
    /// Others force a single preferred move: 87 under low HP with enemy outposts present, 12
    /// against heavy plate, and 80 against a healthy, unsilenced robe wearer.
    /// </summary>
    private bool DetermineSPMOnOpponent(Char currActor, Char opponent, byte targetType, int victimHPAfterAttack) {  //special skill or curse
        bool teamSelected = false;

        // Computed once per call because the victim's tile does not change while the moves are
        // scanned.
        bool isVictimOnPool = IsFactionPool(  opponent.GetX(),  opponent.GetY());
        bool isVictimOnObjectiveCoord = mReg.objList.IsPillarEnemyOrNeutral(  opponent.GetX(),  opponent.GetY());
        int freeEnemyPoolCount = mReg.objList.GetCoords(ObjType.OUTPOST_ENEMY).GetSize();

        currActor.GetSPMMiniList().SortSPDesc(currActor);
        foreach(SPMMini spmMini in currActor.GetSPMMiniList()) {
            SPM spm = spmMini.GetSPM();


            if (! spm.IsUsedByAI()) {
                continue;
            }

            if (! currActor.CanUseSPM(spm.GetId())) {
                continue;
            }

            //user SPM requirements specifications
            if (spm.GetTargetType() != targetType) {  //special or curse?
                continue;
            }

            // When a plain attack would already leave the victim at -3 HP or lower, a BURST1 area
            // move whose reach does not exceed the weapon's is skipped. Moves 32, 59, 26, 65 and
            // 19 are exempt.
            if (victimHPAfterAttack <= -3 && spm.GetAoEType(currActor) == AoE.BURST1 && ActRng.GetMaxRange(spm.GetRangeType(currActor)) <= ActRng.GetMaxRange(currActor.GetRangeType()) && 
                spm.GetId() != 32 && spm.GetId() != 59 && spm.GetId() != 26 && 
                spm.GetId() != 65 && spm.GetId() != 19) {  //allow large aoe slash without watching range (watch for weapon)
                continue;
            }
            // Moves with CROSSARROW range are not planned on top of a walk.
            if (spm.GetRangeType(currActor) == ActRng.CROSSARROW && currActor.GetAIWalkingPath() != null) {  //no range0 when attacking out of walking
                continue;
            }
            if (spm.GetId() == 29 && (mReg.objList.IsOutpost(opponent.GetX(), opponent.GetY()) || mReg.objList.IsPillar(opponent.GetX(), opponent.GetY()))) {
                continue;
            }
            if (spm.GetId() == 86 && mReg.objList.IsOutpost(opponent.GetX(), opponent.GetY())) {
                continue;
            }

            if (spm.GetId() == 87 && currActor.IsNeutral()) {
                continue;
            }
            // Rules for move 87. When 87 is usable, at least one enemy outpost exists and HP is
            // below 40 percent, every other move is skipped. Move 87 itself is skipped when there
            // is no enemy outpost or HP is 40 percent or more. At 35 percent HP with two enemy
            // outposts, only 87 remains a candidate.
            if (currActor.CanUseSPM(87) && freeEnemyPoolCount != 0 && currActor.GetHPPercent() < 40 && spm.GetId() != 87) {
                continue;
            }
            if (spm.GetId() == 87 && (freeEnemyPoolCount == 0 || currActor.GetHPPercent() >= 40)) {
                continue;
            }

            // Against plate armor with physical defense above 10, an actor able to use 12
            // considers only 12. Move 12 is skipped against physical defense of 10 or lower.
            if (currActor.CanUseSPM(12) && opponent.GetArmorCatalogId() == Item.CATALOG_ID_PLATES && opponent.GetDefPhy() > 10 && spm.GetId() != 12) {
                continue;
            }
            if (spm.GetId() == 12 && opponent.GetDefPhy() <= 10) {
                continue;
            }

            // Against a robe wearer at 70 percent HP or more who is not silenced, an actor able to
            // use 80 considers only 80.
            if (currActor.CanUseSPM(80) && opponent.GetArmorCatalogId() == Item.CATALOG_ID_ROBES && opponent.GetHPPercent() >= 70 && spm.GetId() != 80 && ! opponent.IsSilenced()) {
                continue;
            }

            // Immunity checks drop moves that the victim's class abilities would nullify.
            if (spm.GetId() == 34 && opponent.HasClassAbility(ClassAbility.IMMUNITY_CRITICAL)) {
                continue;
            } 

            if ((spm.GetId() == 78 || spm.GetId() == 79) && opponent.HasClassAbility(ClassAbility.POISON_IMMUNITY)) {
                continue;
            } 

            if (spm.GetId() == 80 && opponent.HasClassAbility(ClassAbility.SILENCE_IMMUNITY)) {
                continue;
            }

            if (spm.GetId() == 26 && opponent.GetArmorCatalogId() != Item.CATALOG_ID_ROBES) {
                continue;
            }

            // Moves 38, 46 and 55 are skipped against victims that cannot move, have finished
            // their turn or are bewitched.
            if ((opponent.GetMovRange() <= 0 || opponent.HasFinishedTurn() || opponent.IsBewitched()) && 
                (spm.GetId() == 38 || spm.GetId() == 46 || spm.GetId() == 55)) { //no curses on immoble victims not as actor
                continue;
            }

            // Moves 18 and 28 are never aimed at a victim on a pool or objective pillar. Otherwise
            // they are used only when Randomizer.getInt(1, 2) returns 1.
            if (spm.GetId() == 18 || spm.GetId() == 28) {
                if (isVictimOnPool || isVictimOnObjectiveCoord) {
                    continue;
                }
                else {
                    if (Randomizer.getInt(1, 2) != 1) {
                        continue;
                    }
                }
            }

            // Moves 59 and 32 are kept for ALLY-faction victims.
            if ((spm.GetId() == 59 || spm.GetId() == 32) && (opponent.GetFaction() != Faction.ALLY)) {  //only for player and not npcs
                continue;
            }

            if (opponent.IsPoisoned() && (spm.GetId() == 79 || spm.GetId() == 78)) {
                continue;
            }

            // Actors able to use move 1 thin out moves 7 and 28 at random, and 28 more often when
            // the victim stands on the faction pool.
            if (currActor.CanUseSPM(1)) {
                if ((spm.GetId() == 28 || spm.GetId() == 7) && (isVictimOnPool && Randomizer.getInt(1, 100) <= 60)) {
                    continue;
                }
                if (spm.GetId() == 7 && Randomizer.getInt(1, 100) <= 70) {
                    continue;
                }
                if (spm.GetId() == 28 && Randomizer.getInt(1, 100) <= 30) {
                    continue;
                }
            }

            // Moves 1 and 60 need a victim without LOYALTY, at or above HP_LOW_ALERT_PER_CENT,
            // still able to act this turn, and surviving a plain attack (estimate above 0).
            if (spm.GetId() == 1 || spm.GetId() == 60) {
                if (opponent.HasClassAbility(ClassAbility.LOYALTY)) {
                    continue;
                }
                if (opponent.GetHPPercent() < Char.HP_LOW_ALERT_PER_CENT)  {
                    continue;
                }     
                if (opponent.HasFinishedTurn() || opponent.IsBewitched())  {        
                    continue;
                }  
                if (victimHPAfterAttack <= 0) {
                    continue;
                }     
            }

            // Move 11 targets only victims on the faction's own pool or on an opponent outpost.
            if (spm.GetId() == 11 && ! isVictimOnPool && ! IsOpponentOutpost(opponent.GetX(), opponent.GetY())) {
                continue;
            }

            // Class and armor matches: 47 only on riders, 14 only on plate, 22 only on leather.
            if (spm.GetId() == 47 && opponent.GetClassId() != ClassId.CLASS_RIDER && opponent.GetClassId() != ClassId.CLASS_RIDER_UNDEAD) {
                continue;
            }

            if (spm.GetId() == 14 && opponent.GetArmorCatalogId() != Item.CATALOG_ID_PLATES) {
                continue;
            }

            if (spm.GetId() == 22 && opponent.GetArmorCatalogId() != Item.CATALOG_ID_LEATHERS) {
                continue;
            }

            // Move 45 needs physical defense below bow defense. Move 20 needs magic defense plus 8
            // to stay below bow defense: magic 10 against bow 20 passes since 18 < 20, while magic
            // 12 fails since 20 >= 20.
            if (spm.GetId() == 45 && opponent.GetDefPhy() >= opponent.GetDefBow()) {
                continue;
            }

            if (spm.GetId() == 20 && (opponent.GetDefMag() + 8) >= opponent.GetDefBow()) {
                continue;
            }

            //generate attack records
            AIAprVector records = GetSPMAffectedCharRecords(currActor, opponent.GetXY(), spm, (targetType == SPM.TARGET_TYPE_FOE ? FOCUS_COUNT_OPPONENTS : FOCUS_COUNT_BUDDIES)); //no fragile buddies allowed (besides jump), only opponents (even fragile ones, HTH technically not possible due to range)
            records.SortOpponentNoDesc();

            //check if at least one attack record is suitable
            teamSelected = SetSPMActorPosition(currActor, records, spm.GetId());
            if (teamSelected) {
                return teamSelected;
            }
        }
        return teamSelected;
    }

    /// <summary>
    /// Heal moves 30 and 3 are tried on a wounded buddy. At skill level 3 or above, move 3 is also
    /// used on a full-HP buddy who is poisoned, bewitched, confused or silenced. Bulwark 16 comes
    /// last and applies only when the buddy is the actor itself.
    /// </summary>
    private bool DetermineFriendTypeSPMOnBuddy(Char currActor, Char buddy) {
        bool teamSelected                   = false;

        if (! teamSelected && currActor.CanUseSPM(30) && buddy.GetHP() < buddy.GetHPMax()) {
            teamSelected = DetermineHeal(currActor, buddy, 30);
        }
        if (! teamSelected && currActor.CanUseSPM(3)) {
            if (buddy.GetHP() < buddy.GetHPMax()) {
                teamSelected = DetermineHeal(currActor, buddy, 3);
            }
            else {
                int skillLvlStage = SPMFactory.Create(mReg, 3).GetSkillLevel(currActor);
                if (skillLvlStage >= 3) {
                    
                    if (buddy.IsPoisoned() || buddy.IsBewitched() || buddy.IsConfused() || buddy.IsSilenced()) {
                        teamSelected = DetermineHeal(currActor, buddy, 3);
                    }
                }
            }
        }
        if (! teamSelected && currActor.CanUseSPM(16)) {
            teamSelected = DetermineSPMBulwark(currActor, buddy);
        }
        return teamSelected;
    }

    /// <summary>
    /// Summons are never used by the neutral faction, and only while the faction is below its
    /// active member cap. Move 62 also needs at least one enemy outpost and takes priority over 23.
    /// </summary>
    private bool DetermineUnoccupiedFieldTypeSPM(Char currActor) {
        bool teamSelected = false;
        if (currAIFaction == Faction.NEUTRAL) {  //allies cant summon at all
            return false;
        }

        if (charList.GetNoOfFactionMembers(currAIFaction) < mReg.enemyPool.GetMaxActiveFactionMembers()) {
            if (currActor.CanUseSPM(62) && mReg.objList.GetCoords(ObjType.OUTPOST_ENEMY).GetSize() > 0) {
                return DetermineSummonAction(currActor, 62);  //summon always very first, otherwise do more important stuff
            }
            if (currActor.CanUseSPM(23)) {
                return DetermineSummonAction(currActor, 23);
            }
        }
        return teamSelected;
    }

    private bool DetermineSummonAction(Char currActor, int spmId) {
        bool teamSelected                       = false;

        // Keeps spawns in reserve for threatened outposts. With 2 remaining spawns and 2
        // threatened outposts, 2 - 1 < 2, so no summon happens.
        if (GetNoOfRemainingSpawns() - 1 < GetNoOfThreatenedOutpostsSpecial(currActor)) {
            return false;
        }

        Char closestOpponent    = GetClosestOpponent(currActor.GetXY());
        if (closestOpponent != null) {
            // Candidate tiles come from an AIApproachVector built from the move's maximum range
            // plus movement and the closest opponent, sorted with SortDistAsc. Outposts and
            // pillars are excluded. With no opponent, nothing is summoned.
            AIApproachVector aprTemp        = new AIApproachVector(mReg, currActor.GetXY(), (SPMFactory.Create(mReg, spmId).GetMaxRange(currActor) + currActor.GetMovRange()) , closestOpponent.GetXY());
            aprTemp.SortDistAsc();

            AIAprVector targetPositions = new AIAprVector();
            foreach (AIApproachVector.Position tmpPos in aprTemp) {
                if (mReg.objList.IsOutpost(tmpPos.pos.GetX(), tmpPos.pos.GetY()) || mReg.objList.IsPillar(tmpPos.pos.GetX(), tmpPos.pos.GetY())) {
                    continue;
                }

                AIActionPosRecord record = new AIActionPosRecord();
                record.posActor = currActor.GetXY();
                record.posTarget = tmpPos.pos;
                targetPositions.Add(record);
            }

            teamSelected = SetSPMActorPosition(currActor, targetPositions, spmId);
        }
        return teamSelected;
    }

    /// <summary>
    /// Relies on ai_buddies being sorted by HP ascending: it walks buddies at 70 percent or less
    /// and stops at the first healthier one. Records covering more than one wounded buddy are kept
    /// and sorted by buddy count descending. The first record with a casting position wins.
    /// </summary>
    private bool DetermineSPMMassHeal(Char currActor) {
        AIAprVector reports = new AIAprVector();
        foreach (Char buddy in ai_buddies) {
            if (buddy.GetHPPercent() <= 70) {
                AIAprVector reportsTmp = GetSPMAffectedCharRecords(currActor, buddy.GetXY(), SPMFactory.Create(mReg, 21), FOCUS_COUNT_WOUNDED_BUDDIES);
                foreach (AIActionPosRecord report in reportsTmp) {
                    if (report.noOfAffectedBuddies > 1) {
                        reports.Add(report);
                    }
                }
            }
            else {
                break;  //list is ordered by hp ascending
            }
        }
        if (reports.Count != 0) {
            reports.SetActorPosition(currActor);
            reports.SortBuddyNoDesc();

            bool teamSelected = SetSPMActorPosition(currActor, reports, 21);
            if (teamSelected) {
                return true; 
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as the mass-heal method. A record covering a single wounded buddy also qualifies
    /// when the actor is outside it and is itself at 70 percent or less.
    /// </summary>
    private bool DetermineSPMRemedy(Char currActor) {
        AIAprVector reports = new AIAprVector();
        foreach (Char buddy in ai_buddies) {
            if (buddy.GetHPPercent() <= 70) {
                AIAprVector reportsTmp = GetSPMAffectedCharRecords(currActor, buddy.GetXY(), SPMFactory.Create(mReg, 89), FOCUS_COUNT_WOUNDED_BUDDIES);
                foreach (AIActionPosRecord report in reportsTmp) {
                    if (report.noOfAffectedBuddies >= 2) {
                        reports.Add(report);
                    }
                    else
                    if (report.noOfAffectedBuddies == 1 && ! report.flagActorCovered && currActor.GetHPPercent() <= 70) {
                        reports.Add(report);
                    }
                }
            }
            else {
                break;  //list is ordered by hp ascending
            }
        }
        if (reports.Count != 0) {
            reports.SetActorPosition(currActor);
            reports.SortBuddyNoDesc();

            bool teamSelected = SetSPMActorPosition(currActor, reports, 89);
            if (teamSelected) {
                return true; 
            }
        }
        return false;
    }

    /// <summary>
    /// Move 5 needs a positive skill level. A buddy is considered only when its closest opponent
    /// threatens its tile and its HP is at or below SHIELD_REQUIRED_FOR_PER_CENT_HP. Records must
    /// cover at least two buddies.
    /// </summary>
    private bool DetermineSPMShield(Char currActor) {

        if (SPMFactory.Create(mReg, 5).GetSkillLevel(currActor) <= 0) {
            return false;
        }

        AIAprVector reports = new AIAprVector();
        foreach (Char buddy in ai_buddies) {
            Char closestOpponent = GetClosestOpponent(buddy.GetXY());
            if (closestOpponent == null || ! closestOpponent.IsInThreatRange(buddy.GetXY())) {
                continue;
            }

            if (buddy.GetHPPercent() <= SHIELD_REQUIRED_FOR_PER_CENT_HP) { 
                AIAprVector reportsTmp = GetSPMAffectedCharRecords(currActor, buddy.GetXY(), SPMFactory.Create(mReg, 5), FOCUS_COUNT_BUDDIES);
                foreach (AIActionPosRecord report in reportsTmp) {
                    if (report.noOfAffectedBuddies >= 2) {
                        reports.Add(report);
                    }
                }
            }
            else {
                // The loop stops at the first buddy above SHIELD_REQUIRED_FOR_PER_CENT_HP, which
                // relies on the caller's ascending HP sort.
                break;  //list is ordered by hp ascending
            }
        }

        // Every stored record already covers two or more buddies, so a single record is enough
        // here.
        if (reports.Count >= 1) {  //at least two for AOE shield
            reports.SetActorPosition(currActor);
            reports.SortBuddyNoDesc();

            bool teamSelected = SetSPMActorPosition(currActor, reports, 5);
            if (teamSelected) {
                return true; 
            }
        }
        return false;
    }

    private bool DetermineHeal(Char currActor, Char buddy, int spmId) {
        // Records count wounded buddies inside the area. After sorting, the best-covered record
        // that has a casting position is used.
        AIAprVector reports = GetSPMAffectedCharRecords(currActor, buddy.GetXY(), SPMFactory.Create(mReg, 3), FOCUS_COUNT_WOUNDED_BUDDIES);
        if (reports.Count != 0) {
            reports.SetActorPosition(currActor);
            reports.SortBuddyNoDesc();

            bool teamSelected = SetSPMActorPosition(currActor, reports, spmId);
            if (teamSelected) {

                if (currActor == buddy && currActor.GetAIWalkingPath() != null) {
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());  //overwrite buddy targetPos coord by final walkableTile coord
                }

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Bulwark is used on the actor itself only. The actor must be threatened on its current tile,
    /// at or below BULWARK_REQUIRED_FOR_PER_CENT_HP percent HP, and above 15 absolute HP. At 25
    /// percent and 40 HP it qualifies; at 25 percent and 12 HP it does not.
    /// </summary>
    private bool DetermineSPMBulwark(Char currActor, Char buddy) {
        if (currActor != buddy) {
            return false;
        }

        AIActionPosRecord buddyReport = new AIActionPosRecord();
        buddyReport.posActor = buddy.GetXY();
        CalculateNoOfPossibleAttackers(buddyReport);
        int roundedNowHP = buddy.GetHPPercent();

        bool guard = false;
        if (buddy == currActor) {               //Self Bulwark usage for ai characters
            if (buddyReport.IsThreatened() && roundedNowHP <= BULWARK_REQUIRED_FOR_PER_CENT_HP && buddy.GetHP() > 15) { 
                guard = true;
            }
        }

        if (guard) {
            FlexList actorPositions         = GetActionPositions(currActor, buddy.GetXY(), SPMFactory.Create(mReg, 16).GetRangeType(currActor), 16);
            if (actorPositions.Count != 0) {
                // SetBestActionPos stores the chosen target and path; the action type and move are
                // set after it.
                SetBestActionPos(currActor, actorPositions);

                currActor.SetAIActionType(Char.AI_ACTION_SPM);
                currActor.SetSPMUsed(SPMFactory.Create(mReg, 16));

                if (buddy == currActor && currActor.GetAIWalkingPath() != null) {
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());  //overwrite buddy targetPos coord by final walkableTile coord
                }

                return true;
            } 
        }
        return false;
    }

    /// <summary>
    /// This function determines if any wpn skill that doesnt require an activation range can be targeted agains any ai opponent.
    /// If yes it takes action immediatly regardless of abilities
    /// </summary>
    private bool DetermineRange0Attack(Char currActor, SPM spm) {
        int spmId = spm.GetId();
        int spmAoEType = spm.GetAoEType(currActor);

        int maxVal = 0;
        Coord record = null;

        CoordList lstPosToUseFrom = null;
        if (currActor.GetAIWalkingPath() == null) {
            lstPosToUseFrom = GetCanMoveToPositions(currActor.GetXY(), currActor.GetMovRange());
        }
        else {
            lstPosToUseFrom = new CoordList();
            lstPosToUseFrom.Add(currActor.GetAIWalkingPath().GetLast());  //get last pos on path
        }


        if (threatenedOwnOutposts.GetSize() > 0) {
            CoordList lstPosAdjacentToThreatenedOutposts;
            foreach (Coord outposCoord in threatenedOwnOutposts) {
                lstPosAdjacentToThreatenedOutposts = GetAdjacentPositions(outposCoord, lstPosToUseFrom);
                if (lstPosAdjacentToThreatenedOutposts.GetSize() != 0) {
                    lstPosToUseFrom = lstPosAdjacentToThreatenedOutposts;
                    break;
                } 
            }
        }

        foreach (Coord pos in lstPosToUseFrom) {
            int val = GetNoOfAdjacentOpponents0IfBuddies(currActor, pos, spmAoEType);
            if (val > maxVal) {
                record = pos;
                maxVal = val;
            }
        }

        //special case: if current position is the best one to attack from, honor it
        if (currActor.GetAIWalkingPath() == null) {
            int val = GetNoOfAdjacentOpponents0IfBuddies(currActor, currActor.GetXY(), spmAoEType);
            if (val >= maxVal) {  //make sure to prefer it over sloppy moving
                record = currActor.GetXY();
                maxVal = val;
            }
        }

        // Move 61 needs a score above 3 and any move needs above 1, so record is set whenever it
        // is used below.
        if (spmId == 61 && maxVal <= 3) { //not worth breaking aura pools or pillars
            return false;
        }

        if (maxVal > 1) { //only attack direct if at least more than one opponent adjacent
            // Refused when the chosen tile is an enemy outpost, the spawns cover the threatened
            // outposts and the actor can still move. GetActionPositions and DetermineWalkOptions
            // use the same condition to move actors off enemy outposts.
            if (mReg.objList.IsOutpostEnemy(record.GetX(), record.GetY()) && GetNoOfRemainingSpawns() >= GetNoOfThreatenedOutpostsSpecial(currActor) && CanCharMove(currActor) && currActor.GetMovRange() > 0) {  //out of stock spawns => stand on pillars immobile and kill opponents (do it also on enemy pools sometimes (with other opponents in vicinity) but only if they can move..otherwise it would be unfair, also since theres no spawns it stays there and kills opponents only) 
                return false;
            }

            currActor.SetAIActionType(Char.AI_ACTION_SPM);
            currActor.SetSPMUsed(SPMFactory.Create(mReg, spmId));
            currActor.SetAIPosTarget(record);

            // Staying put clears any path; otherwise a path to the chosen tile is stored.
            if (record.Equals(currActor.GetXY())) {
                currActor.SetAIWalkingPath(null);
            }
            else {
                currActor.SetAIWalkingPath(DetermineWalkingPath(currActor, record, false));
            }
            return true; //maxval > 1 => has to be true
        }
        return false;
    }

    /// <summary>
    /// Keeps only the candidate tiles exactly one step from coord, as measured by
    /// Coord.GetDistance.
    /// </summary>
    private CoordList GetAdjacentPositions(Coord coord, CoordList listCanMoveTo) {
        CoordList adjacentCoords = new CoordList();
        foreach (Coord tmpCoord  in listCanMoveTo) {
            if (coord.GetDistance(tmpCoord) == 1) {
                adjacentCoords.Add(tmpCoord);
            }
        }
        return adjacentCoords;
    }

    /// <summary>
    /// Walks the target records in their given order and commits to the first that has any casting
    /// position. The action type and move are stored before SetSuitableSPMActionPos because
    /// IsActorAffectedByHisSPM reads the stored move.
    /// </summary>
    private bool SetSPMActorPosition(Char currActor, FlexList vTargetPositions, int spmID) {
        if (currActor.CanUseSPM(spmID)) {        
            SPM spm = SPMFactory.Create(mReg, spmID);
            foreach(AIActionPosRecord targetPos in vTargetPositions) {
                FlexList actorPositions = GetActionPositions(currActor, targetPos.posTarget, spm.GetRangeType(currActor), spm.GetId());
                if (actorPositions.Count != 0) {
                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetSPMUsed(spm);

                    SetSuitableSPMActionPos(currActor, actorPositions, spm);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Treats each offset of the move's AoE pattern around targetPos as a candidate center and
    /// counts the characters its area would hit. Hidden or protected characters are not counted.
    /// Centers out of reach are dropped, then the focus rules at the end filter the records.
    /// </summary>
    private AIAprVector GetSPMAffectedCharRecords(Char actor, Coord targetPos, SPM spm, int focusFlag) {
        AIAprVector records = new AIAprVector();

        // Early exit when even the farthest center cannot be reached. Movement 4, maximum range 3
        // and area radius 2 allow a targetPos up to 4 + 3 + 2 - 1 = 8 tiles away.
        if (targetPos.GetDistance(actor.GetXY()) > actor.GetMovRange() + spm.GetMaxRange(actor) + spm.GetAffectedTileRadius(actor) - 1) {   //skip early for faster gameplay
            return records;
        }

        int[,] targetPositions = AoE.GetPattern(spm.GetAoEType(actor));
        int szTargetPositions = targetPositions.GetLength(0);

        for (int i=0; i<targetPositions.GetLength(0); i++) {
            int relX = targetPositions[i, 0];
            int relY = targetPositions[i, 1];

            Coord currTargetPos = new Coord(targetPos.GetX() + relX, targetPos.GetY() + relY);

            // Each center must itself lie within movement plus maximum range of the actor.
            if (currTargetPos.GetDistance(actor.GetXY()) > actor.GetMovRange() + spm.GetMaxRange(actor)) {  //out of range
                continue;
            }

            AIActionPosRecord record = new AIActionPosRecord();
            record.posTarget = currTargetPos;
            
            CoordList coords = AoE.GetAreaEffectCoords(currTargetPos, spm.GetAoEType(actor));
            foreach(Coord coord in coords) {
                Char tmpChr = this.mReg.charList.Get(coord.GetX(), coord.GetY());
                if (tmpChr != null) {
                    if (! tmpChr.IsHiddenOrProtected()) {

                    if (Faction.IsWarBetween(this.currAIFaction, tmpChr.GetFaction())) {
                        if ( focusFlag == FOCUS_COUNT_WOUNDED_BUDDIES && tmpChr.GetHPPercent() == 100) {
                            continue;    // dont add to report; dont let jump jump on MAX HP chars eg Slash
                        }

                        // Opponents are not counted for friend-type moves unless the
                        // friendly-fire-and-support option is enabled.
                        if (GameOptions.flagFriendlyFire != GameOptions.TSST_2_ENABLE_FF_AND_SUPPORT && spm.GetTargetType() == SPM.TARGET_TYPE_FRIEND) {
                            continue;
                        }
                        record.noOfAffectedOpponents++;
                    }
                    else {
                        if (GameOptions.flagFriendlyFire == GameOptions.TSST_0_DISABLE_FF && spm.GetTargetType() == SPM.TARGET_TYPE_FOE )
                        {  //skip ally-net if this option is chosen: for enemies wont fire at all (even fragile mages), for friendly fire there wont be any reports regarding friends with limited skilllvs
                            continue;
                        }                        

                        // With the wounded focus, only buddies below 70 percent count; the other
                        // focuses count every buddy. flagActorCovered records whether the actor's
                        // own tile is inside the area.
                        switch(focusFlag) {
                            case FOCUS_COUNT_WOUNDED_BUDDIES:
                                if (tmpChr.GetHPPercent() < 70) {
                                    record.noOfAffectedBuddies++;
                                    if (tmpChr == actor) {
                                       record.flagActorCovered = true;
                                    }
                                }
                                break;
                            default:
                                record.noOfAffectedBuddies++;
                                if (tmpChr == actor) {
                                   record.flagActorCovered = true;
                                }
                                break;
                        } 
                    }
                    }
                }

            }

            // The opponent focus rejects any center that hits a buddy and requires a minimum
            // number of opponents, using integer division. Patterns of 8 or more offsets need a
            // third of the pattern size; smaller patterns need half. Nine offsets need 3
            // opponents; five offsets need 2.
            if (focusFlag == FOCUS_COUNT_OPPONENTS) {
                if (record.noOfAffectedBuddies > 0) {
                    continue;
                }
                if (szTargetPositions >= 8) {
                    if (record.noOfAffectedOpponents  < szTargetPositions/3) {
                        continue;
                    }
                }
                else
                if (record.noOfAffectedOpponents < szTargetPositions / 2) {
                    continue;
                }
            }
            // The buddy focuses reject centers that hit any opponent or no buddy at all.
            if ((focusFlag == FOCUS_COUNT_WOUNDED_BUDDIES || focusFlag == FOCUS_COUNT_BUDDIES) && (record.noOfAffectedOpponents > 0 || record.noOfAffectedBuddies == 0)) {
                continue;
            }
            records.Add(record);
        }      
        return records;
    }

    /// <summary>
    /// Threatened unoccupied outposts, plus one when the actor stands on an enemy outpost. Callers
    /// compare the remaining spawns against this count. At or above it, they let actors leave or
    /// skip enemy outposts; below it, they keep actors on them. One threatened outpost, the actor
    /// on another and 2 spawns give 2 &gt;= 2.
    /// </summary>
    private int GetNoOfThreatenedOutpostsSpecial(Char currActor) {
        int noOfThreatenedOutpostsSpecial = noOfThreatenedUnoccupiedOutposts;
        if (mReg.objList.IsOutpostEnemy(currActor.GetX(), currActor.GetY())) {
            noOfThreatenedOutpostsSpecial++;
        }
        return noOfThreatenedOutpostsSpecial;
    }

    /// <summary>
    /// When spawns cannot cover the threatened outposts, an actor on an enemy outpost or pillar
    /// that an opponent could reach gets an AI offset of minus its movement range and keeps no
    /// path. Otherwise it walks to the first unoccupied enemy outpost an opponent could reach. Next
    /// it tries ally or neutral outposts. If a threatened own outpost is in reach and at most one
    /// enemy outpost exists, it stops; otherwise it may take a nearby pillar.
    /// </summary>
    private void DetermineUnoccupiedOutpostWalkingPathOptions(Char currActor) {
        if (GetNoOfRemainingSpawns() < GetNoOfThreatenedOutpostsSpecial(currActor)) {
            if (mReg.objList.IsOutpostEnemy(currActor.GetX(), currActor.GetY()) && ExistsCharThatCanMoveTo(currActor.GetXY(), AGRESSIVE_PLAYSTYLE, true, true)) {
                mReg.buffList.AddBuff(new Buff(currActor, 0, Buff.BUFFTYPE_AI_OFFSET, -currActor.GetMovRange(), 1));
                return;
            }

            if (mReg.objList.IsPillarEnemy(currActor.GetX(), currActor.GetY()) && ExistsCharThatCanMoveTo(currActor.GetXY(), AGRESSIVE_PLAYSTYLE, true, true)) {
                mReg.buffList.AddBuff(new Buff(currActor, 0, Buff.BUFFTYPE_AI_OFFSET, -currActor.GetMovRange(), 1));
                return;
            }

            foreach(Coord targetCoord in unoccupiedEnemyOutposts) {
                if (ExistsCharThatCanMoveTo(targetCoord, AGRESSIVE_PLAYSTYLE, false, true)) {
                    CoordList tmpPath = DetermineWalkingPath(currActor, targetCoord, false);
                    if (tmpPath != null) {
                        currActor.SetAIWalkingPath(tmpPath);
                        return; 
                    }
                }
            }
        }

        // Outposts are taken in the order objList returns them, not by distance; the first with a
        // path wins.
        foreach(Coord targetCoord in mReg.objList.GetCoordsUnoccupiedAllyOrNeutralOutposts()) {
            CoordList tmpPath = DetermineWalkingPath(currActor, targetCoord, false);

            if (tmpPath != null) {
                currActor.SetAIWalkingPath(tmpPath);
                return; 
            }
        }

        // A threatened own outpost within movement plus weapon range, with at most one enemy
        // outpost in total, ends the search here without a pillar path.
        bool cowardicOutpostDefense = true;
        if (threatenedOwnOutposts.GetSize() > 0 && mReg.objList.GetCoords(ObjType.OUTPOST_ENEMY).GetSize() <= 1) {
            foreach(Coord threatenedCoord in threatenedOwnOutposts) {
                if (currActor.GetXY().GetDistance(threatenedCoord) <= currActor.GetMovRange() + ActRng.GetMaxRange(currActor.GetRangeType())) {
                    cowardicOutpostDefense = false;
                }
            }
        }

        if ( ! cowardicOutpostDefense) {
            return; 
        }

        // No outpost possibility found, but there are still unoccupied pillars; cantake only when a) actually on the targeted pillar already
        // or b) an opponent can actually hurt hum, because then its impotant to leave the current position    
        foreach(Coord targetCoord in mReg.objList.GetCoordsUnoccupiedPillars()) {
            // Only pillars within movement range are candidates.
            if (currActor.GetDistance(targetCoord) > currActor.GetMovRange()) {
                continue;
            }

            // An enemy pillar is skipped while the actor is above 60 percent HP and no opponent
            // can walk onto it.
            if (mReg.objList.IsPillarEnemy(targetCoord.GetX(), targetCoord.GetY()) && currActor.GetHPPercent() > 60 && ! ExistsCharThatCanMoveTo(targetCoord, false, false, true)) {
                continue;
            }

            CoordList tmpPath = DetermineWalkingPath(currActor, targetCoord, false);  //tweak before call...tmppath is dropped anyway if hes currently attacked

            if (tmpPath != null) {
                // The pillar path is kept only when no low-HP opponent is within walking attack
                // range.
                bool prioritizeAttackFromPath = ExistsOpponentInWalkAttackRange(currActor, true);
                if (! prioritizeAttackFromPath) {  
                    currActor.SetAIWalkingPath(tmpPath);
                    return; 
                }
            }    
        }
    } 

    /// <summary>
    /// Returns without a path when a low-HP opponent is within walking attack range. On an enemy
    /// pillar, or on an enemy outpost while spawns cannot cover the threats, the actor gets the
    /// movement offset and stays. Otherwise it walks to the first reachable unoccupied enemy
    /// pillar, or, only when spawns cannot cover the threats, to an unoccupied enemy outpost.
    /// </summary>
    private void DetermineSelfPreservationWalkingPathOptions(Char currActor) {
        if (ExistsOpponentInWalkAttackRange(currActor, true)) {
            return; 
        }

        if (mReg.objList.IsPillarEnemy(currActor.GetX(), currActor.GetY()))  {
            mReg.buffList.AddBuff(new Buff(currActor, 0, Buff.BUFFTYPE_AI_OFFSET, -currActor.GetMovRange(), 1));           
            return;
        }

        //no retreat from outposts if outpost supply is out and outpost is threatened by another opponent or buddies if no any opponent in the ranged-move range of this outpost position
        if (GetNoOfRemainingSpawns() < GetNoOfThreatenedOutpostsSpecial(currActor) && mReg.objList.IsOutpostEnemy(currActor.GetX(), currActor.GetY())) {
            mReg.buffList.AddBuff(new Buff(currActor, 0, Buff.BUFFTYPE_AI_OFFSET, -currActor.GetMovRange(), 1));        
            return;
        }

        foreach(Coord targetCoord in unoccupiedEnemyPillars) {
            CoordList tmpPath = DetermineWalkingPath(currActor, targetCoord, false);
            if (tmpPath != null) {
                currActor.SetAIWalkingPath(tmpPath);
                return; 
            }
        }

        if (GetNoOfRemainingSpawns() < GetNoOfThreatenedOutpostsSpecial(currActor)) {
            foreach(Coord targetCoord in unoccupiedEnemyOutposts) {
                CoordList tmpPath = DetermineWalkingPath(currActor, targetCoord, false);
                if (tmpPath != null) {
                    currActor.SetAIWalkingPath(tmpPath);
                    return; 
                }
            }
        }
    }

    /// <summary>
    /// On a neutral pillar or outpost the actor stays; a one-tile path to its own tile counts as a
    /// planned walk. Otherwise every reachable tile is scored. The first neutral objective found
    /// wins outright. Failing that, tiles with the fewest direct plus move attackers are preferred,
    /// then a larger summed distance to those attackers.
    /// </summary>
    private void Flee(Char currActor) {
        CoordList vCoordsMoveTo = null;
        if (mReg.objList.IsPillarNeutral(currActor.GetX(), currActor.GetY()) || mReg.objList.IsOutpostNeutral(currActor.GetX(), currActor.GetY())) {
            CoordList path = new CoordList();
            path.Add(currActor.GetXY());
            currActor.SetAIWalkingPath(path);
            return;
        }
        if (currActor.GetAIWalkingPath() == null) {
            vCoordsMoveTo = GetCanMoveToPositions(currActor.GetXY(), currActor.GetMovRange());
        }
        int noOfCoordsMoveTo = vCoordsMoveTo.GetSize();
        // These start values let the first scored tile win, since 10000 is above any real attacker
        // count.
        int noOfMinAttackers = 10000;
        int maxOppDistance   = 0;
        Coord actorRecord = new Coord(0, 0);
        AIActionPosRecord tmpR = new AIActionPosRecord();
        for (int i= 0; i<noOfCoordsMoveTo; i++) {                           
            // The record is reused, so its counters are reset for every tile, because
            // CalculateNoOfPossibleAttackers only adds to them.
            tmpR.canBeAttackedByNoOfOpponents = 0;
            tmpR.canBeMoveAttackedByNoOfOpponents = 0;
            tmpR.distanceToOpponents = 0;
            tmpR.posActor = vCoordsMoveTo.Get(i);
            CalculateNoOfPossibleAttackers(tmpR);

            if (mReg.objList.IsPillarNeutral(tmpR.posActor.GetX(), tmpR.posActor.GetY()) || mReg.objList.IsOutpostNeutral(tmpR.posActor.GetX(), tmpR.posActor.GetY())) {
                actorRecord.Set(tmpR.posActor);
                break;
            }

            if (noOfMinAttackers >= tmpR.canBeAttackedByNoOfOpponents + tmpR.canBeMoveAttackedByNoOfOpponents) {
                noOfMinAttackers = tmpR.canBeAttackedByNoOfOpponents + tmpR.canBeMoveAttackedByNoOfOpponents;
                if (maxOppDistance <= tmpR.distanceToOpponents) {
                    maxOppDistance = tmpR.distanceToOpponents;
                    actorRecord.Set(tmpR.posActor);
                }
            }
        }
        // An actorRecord still at (0,0) means no tile qualified, and then no path is set.
        if (! actorRecord.Equals(0, 0)) {
            currActor.SetAIWalkingPath(DetermineWalkingPath(currActor, actorRecord, false));
        }
    }

    /// <summary>
    /// Works in two modes. With a path already planned (not patrol), it picks a move usable at the
    /// path end and returns true for the first that applies: 42, 77, 85, heal 3 or 30 when hurt, or
    /// 43 or 16 under threat. Shield jump 4 is set without returning and may be overwritten.
    /// Without a path, it computes a destination, a path and the same moves, then decides whether
    /// to step off an enemy outpost.
    /// </summary>
    private bool DetermineWalkOptions(Char currActor) {
        Char closestOpponent = GetClosestOpponent(currActor.GetXY());
        if (currActor.GetAIWalkingPath() != null && currActor.GetAIRole() != ChrAIRol.PATROL) {  //ai actions prepared while first moving the role specific target pos (dont execute action yet) 

            //Shield Jump on walk destination
            try
            {
                // Any exception raised while evaluating the shield jump is discarded, and the
                // checks below still run.
                if (currActor.CanUseSPM(4) && closestOpponent != null && closestOpponent.IsInThreatRange(currActor.GetAIWalkingPath().GetLast())) {  //ShieldJump..ignores str to the last unit of path thats why outside canMoveTo position...no checks will be performed; must be out of ongoing walk pos tho (see np check below)
                    AIActionPosRecord buddyReport = new AIActionPosRecord();
                    buddyReport.posActor = currActor.GetAIWalkingPath().GetLast();
                    CalculateNoOfPossibleAttackers(buddyReport);
                    if (! mReg.objList.IsOutpost(buddyReport.posActor.GetX(), buddyReport.posActor.GetY()) && ! mReg.objList.IsPillar(buddyReport.posActor.GetX(), buddyReport.posActor.GetY()) && buddyReport.IsThreatened()) {
                        currActor.SetAIActionType(Char.AI_ACTION_SPM);
                        currActor.SetAIPosTarget(buddyReport.posActor);
                        currActor.SetSPMUsed(SPMFactory.Create(mReg, 4));
                    }
                }
            }
            catch {}

            if (currActor.CanUseSPM(42)) {  //while running (before play turn dialog box) use it if possible
                currActor.SetAIActionType(Char.AI_ACTION_SPM);
                currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                currActor.SetSPMUsed(SPMFactory.Create(mReg, 42)); 
                return true;
            }

            if (currActor.CanUseSPM(77)) {  //while running (before play turn dialog box) do overdrive if possible
                currActor.SetAIActionType(Char.AI_ACTION_SPM);
                currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                currActor.SetSPMUsed(SPMFactory.Create(mReg, 77)); 
                return true;
            }

            if (currActor.CanUseSPM(85)) {  //while running (before play turn dialog box) do mao if possible
                currActor.SetAIActionType(Char.AI_ACTION_SPM);
                currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                currActor.SetSPMUsed(SPMFactory.Create(mReg, 85)); 
                return true;
            }

            if (currActor.CanUseSPM(3) && currActor.GetHP() < currActor.GetHPMax()) {  //heal on water instead of send to hospital. use bulwark only if other options are blocked
                currActor.SetAIActionType(Char.AI_ACTION_SPM);
                currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                currActor.SetSPMUsed(SPMFactory.Create(mReg, 3));              
                return true;
            }

            if (currActor.CanUseSPM(30) && currActor.GetHP() < currActor.GetHPMax()) {
                currActor.SetAIActionType(Char.AI_ACTION_SPM);
                currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                currActor.SetSPMUsed(SPMFactory.Create(mReg, 30));              
                return true;
            }

            if (currActor.CanUseSPM(43) && closestOpponent != null && closestOpponent.IsInThreatRange(currActor.GetAIWalkingPath().GetLast())) {

                currActor.SetAIActionType(Char.AI_ACTION_SPM);
                currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                currActor.SetSPMUsed(SPMFactory.Create(mReg, 43));

                return true;

            }
            if (currActor.CanUseSPM(16) && closestOpponent != null && closestOpponent.IsInThreatRange(currActor.GetAIWalkingPath().GetLast())) {

                AIActionPosRecord buddyReport = new AIActionPosRecord();
                buddyReport.posActor = currActor.GetAIWalkingPath().GetLast();
                CalculateNoOfPossibleAttackers(buddyReport);
                if (buddyReport.IsThreatened()) {

                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                    currActor.SetSPMUsed(SPMFactory.Create(mReg, 16));

                    return true;
                }
            }
            return false;
        } 

        // The destination is the courier target when one is set; RANGEDUPMOVE actors without one
        // get DetermineTargetPosForWalkBeyondReach. Couriers use a location path that ignores
        // characters, while others approach a victim tile.
        Coord walkDestCoord = null;
        if ( ! currActor.GetAICourierTarget().Equals(0, 0)) {
            walkDestCoord = currActor.GetAICourierTarget();
        }
        if (currActor.GetAIRole() == ChrAIRol.RANGEDUPMOVE && walkDestCoord == null) {
            walkDestCoord = DetermineTargetPosForWalkBeyondReach(currActor);
        }

        if (walkDestCoord != null) {
            if (currActor.GetAIRole() == ChrAIRol.COURIER) {
                currActor.SetAIWalkingPath(DetermineWalkingPathBeyondReachToLocation(currActor, walkDestCoord));
            }
            else {
                currActor.SetAIWalkingPath(DetermineWalkingPathBeyondReachToVictim(currActor, walkDestCoord));
            }

            // Unlike the block above, none of these checks returns. When several apply, the last
            // matching move overwrites the earlier ones, and the method continues.
            if (currActor.GetAIWalkingPath() != null && currActor.GetAIRole() != ChrAIRol.PATROL) {  //SPM targetting for walk destination
                //Shield Jump on walk destination
                if (currActor.CanUseSPM(4) && closestOpponent != null && closestOpponent.IsInThreatRange(currActor.GetAIWalkingPath().GetLast())) {  //ShieldJump..ignores str to the last unit of path thats why outside canMoveTo position...no checks will be performed; must be out of ongoing walk pos tho (see np check below)
                    AIActionPosRecord buddyReport = new AIActionPosRecord();
                    buddyReport.posActor = currActor.GetAIWalkingPath().GetLast();
                    CalculateNoOfPossibleAttackers(buddyReport);
                    if (! mReg.objList.IsOutpost(buddyReport.posActor.GetX(), buddyReport.posActor.GetY()) && ! mReg.objList.IsPillar(buddyReport.posActor.GetX(), buddyReport.posActor.GetY()) && buddyReport.IsThreatened()) {
                        currActor.SetAIActionType(Char.AI_ACTION_SPM);
                        currActor.SetAIPosTarget(buddyReport.posActor);
                        currActor.SetSPMUsed(SPMFactory.Create(mReg, 4));
                    }
                }

                if (currActor.CanUseSPM(42)) {  //while running (before play turn dialog box) use it if possible
                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                    currActor.SetSPMUsed(SPMFactory.Create(mReg, 42));               
                }


                if (currActor.CanUseSPM(77)) {  //while running (before play turn dialog box) do overdrive if possible
                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                    currActor.SetSPMUsed(SPMFactory.Create(mReg, 77));               
                }

                if (currActor.CanUseSPM(85)) {  //while running (before play turn dialog box) do mao if possible
                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                    currActor.SetSPMUsed(SPMFactory.Create(mReg, 85));
                }

                if (currActor.CanUseSPM(3) && currActor.GetHP() < currActor.GetHPMax()) {  //heal on water instead of send to hospital. use bulwark only if other options are blocked
                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                    currActor.SetSPMUsed(SPMFactory.Create(mReg, 3));
                }

                if (currActor.CanUseSPM(30) && currActor.GetHP() < currActor.GetHPMax()) {
                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                    currActor.SetSPMUsed(SPMFactory.Create(mReg, 30));
                }

                if (currActor.CanUseSPM(43) && closestOpponent != null && closestOpponent.IsInThreatRange(currActor.GetAIWalkingPath().GetLast())) {

                    currActor.SetAIActionType(Char.AI_ACTION_SPM);
                    currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                    currActor.SetSPMUsed(SPMFactory.Create(mReg, 43));
                }

                if (currActor.CanUseSPM(16) && closestOpponent != null && closestOpponent.IsInThreatRange(currActor.GetAIWalkingPath().GetLast())) {

                    AIActionPosRecord buddyReport = new AIActionPosRecord();
                    buddyReport.posActor = currActor.GetAIWalkingPath().GetLast();
                    CalculateNoOfPossibleAttackers(buddyReport);
                    if (buddyReport.IsThreatened()) {

                        currActor.SetAIActionType(Char.AI_ACTION_SPM);
                        currActor.SetAIPosTarget(currActor.GetAIWalkingPath().GetLast());
                        currActor.SetSPMUsed(SPMFactory.Create(mReg, 16));

                    }
                }
            }
        } //end of MovingPath

        //no retreat from outposts if outpost supply is out and outpost is threatened by another opponent or buddies if no any opponent in the ranged-move range of this outpost position
        bool isOutpostEnemy =  mReg.objList.IsOutpostEnemy(currActor.GetX(), currActor.GetY()) && currActor.GetAIWalkingPath() == null || 
            currActor.GetAIWalkingPath() != null && mReg.objList.IsOutpostEnemy(currActor.GetAIWalkingPath().GetLast().GetX(), currActor.GetAIWalkingPath().GetLast().GetY());
        // With spawns covering the threats and a free neighbor tile, the actor leaves the outpost.
        // Its AI state and move are cleared and it walks to the reachable tile farthest from its
        // current tile. A later tile at that same maximum replaces it only when it is nearer the
        // closest opponent than the smallest such distance recorded so far.
        if (isOutpostEnemy && GetNoOfRemainingSpawns() >= GetNoOfThreatenedOutpostsSpecial(currActor)  && CanCharMove(currActor) && currActor.GetMovRange() > 0) {  //prefer leaving the outpost if outpost supply is out and outpost is threatened by another opponent (wont be possible if theres no movement range for current character)

            currActor.ResetAI();	
            currActor.SetSPMUsed(null);	

            CoordList vCoordsMoveTo = GetCanMoveToPositions(currActor.GetXY(), currActor.GetMovRange());
            int maxRange = 0;
            int minRange = 100;
            Char opponent = closestOpponent;
            Coord posToMove = null;
            foreach(Coord tmpCoord in vCoordsMoveTo) {
                if (tmpCoord.GetDistance(currActor.GetXY()) > maxRange) {
                    maxRange = tmpCoord.GetDistance(currActor.GetXY());
                    posToMove = tmpCoord;
                }
                if (tmpCoord.GetDistance(currActor.GetXY()) ==  maxRange && opponent != null && tmpCoord.GetDistance(opponent.GetXY()) < minRange) {
                    minRange = tmpCoord.GetDistance(opponent.GetXY());
                    posToMove = tmpCoord;
                }
            }
            if (posToMove != null) {
                currActor.SetAIWalkingPath(DetermineWalkingPath(currActor, posToMove, false));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For non-enemy factions, the result is the closest opponent's tile. Enemy actors go straight
    /// to the closest unoccupied opponent outpost when the faction has no enemy outpost. Otherwise
    /// the closest opponent is the default, which an enemy pillar on the way, an opponent pillar or
    /// an opponent outpost can replace. With no target and no opponents, the nearest unoccupied
    /// enemy pool is the fallback.
    /// </summary>
    private Coord DetermineTargetPosForWalkBeyondReach(Char currActor) {   //we assume that threat is handled first since function will never be triggered in this case. we take action on the path to the walk destination outside the call
        Coord vic = null;
        Coord closestUnoccupiedOpponentPool = null;
        Coord closestUnoccupiedOpponentPillar = null;
        Coord closestUnoccupiedEnemyPillar = null;

        if (currActor.GetFaction() == Faction.ENEMY) { 
            closestUnoccupiedOpponentPool = GetClosestUnoccupiedOpponentPool(currActor.GetXY());
            if (mReg.objList.GetCoords(ObjType.OUTPOST_ENEMY).GetSize() == 0 && closestUnoccupiedOpponentPool != null) {
                return closestUnoccupiedOpponentPool;
            }
            closestUnoccupiedOpponentPillar = GetClosestUnoccupiedOpponentPillarAndNoBuddyCloser(currActor.GetXY());
            closestUnoccupiedEnemyPillar = GetClosestUnoccupiedEnemyPillar(currActor.GetXY());
        }

        Char closestOpponent = GetClosestOpponent(currActor.GetXY());
        if (closestOpponent != null) {
            vic = closestOpponent.GetXY();
        }

        if (currActor.GetFaction() != Faction.ENEMY) { 
            return vic;
        }

        if (closestUnoccupiedEnemyPillar != null) {  //DM...Always preferable due to gold...special case with defender/mob logic; mobs outside also defend....but they could be prevented by defenders spawing in front
            // The enemy pillar becomes the target when no opponent exists and the actor is the
            // buddy closest to it. It also becomes the target when it lies on the way to the
            // closest opponent and the actor is at 60 percent HP or less, or an opponent could
            // walk onto it.
            if (vic == null && GetClosestBuddy(closestUnoccupiedEnemyPillar) == currActor) {
                vic = closestUnoccupiedEnemyPillar;
            }
            else
            if (closestUnoccupiedEnemyPillar.IsOnTheWayBetween(currActor.GetXY(), vic)) {
                if (currActor.GetHPPercent() <= 60 || ExistsCharThatCanMoveTo(closestUnoccupiedEnemyPillar, false, false, true)) {  //dont rush for a not enemy-occupied pillar...at least fight prior, only if actor is close to death already....avoid range pillar kills which is too unfair
                    vic = closestUnoccupiedEnemyPillar;
                }
            }
        }
        // An opponent pillar is returned directly when neither an opponent nor an opponent pool
        // exists. It replaces the target when it is no farther than the closest opponent.
        if (closestUnoccupiedOpponentPillar != null) {   
            if (closestOpponent == null && closestUnoccupiedOpponentPool == null) {  //case1: on vic, case2: pillar is closer than pool
                return closestUnoccupiedOpponentPillar;
            }

            if (closestOpponent != null ) {
                if (currActor.GetDistance(closestUnoccupiedOpponentPillar) <= currActor.GetDistance(closestOpponent)) {
                    vic = closestUnoccupiedOpponentPillar;
                }
            }
        }

        // The opponent pool is returned when it is the only candidate. With both an opponent and a
        // pillar present, it must be no farther than either; with only one of them, no farther
        // than that one. With the pool at 4 tiles, the pillar at 6 and the opponent at 3, the
        // opponent stays the target.
        if (closestUnoccupiedOpponentPool != null) {
            if (closestOpponent == null && closestUnoccupiedOpponentPillar == null) {
                return closestUnoccupiedOpponentPool;
            }
            else 
            if (closestOpponent != null && closestUnoccupiedOpponentPillar != null ) {  //pure orgy
                if (currActor.GetDistance(closestUnoccupiedOpponentPool) <= currActor.GetDistance(closestOpponent) && currActor.GetDistance(closestUnoccupiedOpponentPool) <= currActor.GetDistance(closestUnoccupiedOpponentPillar)) {
                    vic = closestUnoccupiedOpponentPool;
                }
            }                      
            else 
            if (closestUnoccupiedOpponentPillar != null ) {//no opponents
                if (currActor.GetDistance(closestUnoccupiedOpponentPool) <= currActor.GetDistance(closestUnoccupiedOpponentPillar)) {
                    vic = closestUnoccupiedOpponentPool;
                }
            }
            else 
            if (closestOpponent != null)  {
                if (currActor.GetDistance(closestUnoccupiedOpponentPool) <= currActor.GetDistance(closestOpponent)) {
                    vic = closestUnoccupiedOpponentPool;
                }
            }
        }                                            

        if (vic == null && ai_opponents.Count == 0) {
            vic = GetClosestUnoccupiedEnemyPool(currActor.GetXY());
        }
        return vic;
    }

    /// <summary>
    /// Sets the courier target to waypoint 2 when it is missing and flips it when the actor stands
    /// on either waypoint, then plans a path toward it. Returns false in every case; the caller
    /// still queues the patrol because a path was set.
    /// </summary>
    private bool DeterminePatrolOptions(Char currActor) {
        if (currActor.GetAICourierTarget() == null || currActor.GetAICourierTarget().Equals(0, 0)) { //set courier target the 1st time for this patrol char
            if (! currActor.GetAIWaypoint2().Equals(0, 0)) {
                currActor.SetAICourierTarget(currActor.GetAIWaypoint2());
            }
        }
        if (currActor.GetXY().Equals(currActor.GetAIWaypoint1())) {
            currActor.SetAICourierTarget(currActor.GetAIWaypoint2());
        }
        if (currActor.GetXY().Equals(currActor.GetAIWaypoint2())) {
            currActor.SetAICourierTarget(currActor.GetAIWaypoint1());
        }
        if (currActor.GetAICourierTarget() != null && ! currActor.GetAICourierTarget().Equals(0, 0)) {
            currActor.ResetAI();
            currActor.SetAIWalkingPath(DetermineWalkingPathBeyondReachToLocation(currActor, currActor.GetAICourierTarget()));
        }
        return false;
    }

    /// <summary>
    /// Searches for attack options ranging from walk over casting to direct costly attacks on a target (currVictim). If the attack comes from a stay position it is handled here, otherwie a walk command is inserted first
    /// </summary>
    private bool DetermineOptionsForAttackOnVictim(Char currActor, Char currVictim) {
        if (currVictim == null) {
            return false;
        }

        currActor.SetSPMUsed(null);
        FlexList actorPositions = GetActionPositions(currActor, currVictim.GetXY(), currActor.GetRangeType(), 0);
        if (actorPositions.Count != 0) {
            SetBestActionPos(currActor, actorPositions);
            currActor.SetAIActionType(Char.AI_ACTION_ATTACK);    
            return true; 
        }
        return false;
    }

    /// <summary>
    /// Without a path, the current tile is checked first, then every walkable tile in range of the
    /// target that the actor can reach. With a path, only its end tile is checked. Each surviving
    /// tile becomes a record holding the target, action range and walking path, which is null when
    /// attacking in place.
    /// </summary>
    private FlexList GetActionPositions(Char actor, Coord targetPos, int rangeType, int spmId) { //note that the only reason to take act on opponent char only is spm..since one always has to walk to a certain position which doesnt count as attack

        FlexList targetActionPositions = new FlexList();
        CoordList vPositions = null;

        if (actor.GetAIWalkingPath() == null) {
            if (ActRng.IsInRange(actor.GetXY(), targetPos, rangeType)) {     //verify if we can attack directly from where we are
                bool canAttackFromInitialPosition = true;
                // The current tile is rejected when it is an enemy outpost, spawns cover the
                // threatened outposts, at most one unoccupied enemy outpost remains and the actor
                // can move away.
                if (mReg.objList.IsOutpostEnemy(actor.GetX(), actor.GetY()) && GetNoOfRemainingSpawns() >= GetNoOfThreatenedOutpostsSpecial(actor) && mReg.objList.GetCoordsUnoccupied(ObjType.OUTPOST_ENEMY).GetSize() <= 1 && CanCharMove(actor) && actor.GetMovRange() > 0) {  //out of stock spawns: dont stay on enemy pool from where actor can atatck another opponent (unfair) unless the enemy can't move (defender role) and unless no spawns are left which can bothers on the position (important AI rule)
                    canAttackFromInitialPosition = false;
                }
                if (spmId == 19 || spmId == 65 || spmId == 26 || spmId == 90) { //critical skill + ranged attack on penalty tiles at the same time would make it too stupid or too unfair
                    if (mReg.objList.IsOutpost(actor.GetX(), actor.GetY()) || mReg.objList.IsPillar(actor.GetX(), actor.GetY())) {
                        canAttackFromInitialPosition = false;
                    }
                }
                // CROSSARROW needs a free line of sight from the tile to the target.
                if (rangeType == ActRng.CROSSARROW && ! IsFreeLineOfSight(actor.GetXY(), targetPos) ) {    //no range 0 on lines (note that this is not neccessary for other attacks since on a line the attack cant be done in one step)
                    canAttackFromInitialPosition = false;
                }
                if (spmId == 86) { //mustnt drag the victim onto penalty tiles
                    Coord dragPos = SPMWebHaul.GetDragOntoPosition(actor.GetXY(), targetPos);
                    if (mReg.objList.IsPillar(dragPos.GetX(), dragPos.GetY()) || mReg.objList.IsOutpost(dragPos.GetX(), dragPos.GetY())) {
                        canAttackFromInitialPosition = false;
                    }
                }
                // Move 37 is used from the current tile only when the target or the actor stands
                // on an outpost or pillar.
                if (spmId == 37 && ! mReg.objList.IsOutpost(targetPos.GetX(), targetPos.GetY()) && ! mReg.objList.IsPillar(targetPos.GetX(), targetPos.GetY()) && ! mReg.objList.IsOutpost(actor.GetX(), actor.GetY()) && ! mReg.objList.IsPillar(actor.GetX(), actor.GetY())) {
                    canAttackFromInitialPosition = false;
                }

                if (canAttackFromInitialPosition) {
                    AIActionPosRecord tmpRecord = new AIActionPosRecord();
                    tmpRecord.posTarget = targetPos;
                    tmpRecord.posActor  = actor.GetXY();
                    tmpRecord.requiredActionRange = targetPos.GetDistance(actor.GetXY());
                    tmpRecord.requiredWalkingPath = null;
                    targetActionPositions.Add(tmpRecord);
                }
            }
            else if (mReg.objList.IsOutpostEnemy(actor.GetX(), actor.GetY()) && GetNoOfRemainingSpawns() == 0 && ExistsCharThatCanMoveTo(actor.GetXY(), AGRESSIVE_PLAYSTYLE, true, false)) {
                return targetActionPositions;  //no action accepted from here (solves a problem with dancing characters) 
            }

            vPositions = GetWalkableActionPositions(targetPos, rangeType);  
        }
        else {
            vPositions = new CoordList();
            if (ActRng.IsInRange(actor.GetAIWalkingPath().GetLast(), targetPos, rangeType)) {   //verify if we can attack after walk
                vPositions.Add(actor.GetAIWalkingPath().GetLast());
            }
        }

        foreach(Coord pos in vPositions) { 
            // Move 41 needs a distance of at least 2 to the target.
            if (spmId == 41 && pos.GetDistance(targetPos) <= 1) {  //possesion must not be from adjacency (fatal error)
                continue;
            }

            if (mReg.objList.IsOutpostEnemy(pos.GetX(), pos.GetY()) && GetNoOfRemainingSpawns() >= GetNoOfThreatenedOutpostsSpecial(actor) && mReg.objList.GetCoordsUnoccupied(ObjType.OUTPOST_ENEMY).GetSize() <= 1 && CanCharMove(actor) && actor.GetMovRange() > 0) {  //out of stock spawns // dont stay on enemy pool from where actor can atatck another opponent (unfair) unless the enemy can't move (defender role) and unless no spawns are left which can bothers on the position (important AI rule)
                continue;
            }

            if ((spmId == 19 || spmId == 65 || spmId == 26 || spmId == 90) && (mReg.objList.IsOutpost(pos.GetX(), pos.GetY()) || mReg.objList.IsPillar(pos.GetX(), pos.GetY()))) { //ranged penalty spms on penalty tiles at the same time would make it too stupid or too unfair..also protect mobs 
                continue;
            }

            if (rangeType == ActRng.CROSSARROW && ! IsFreeLineOfSight(pos, targetPos)) {  //no range 0 on lines
                continue;
            }

            if (spmId == 86) { //mustnt drag the victim onto penalty tiles
                Coord dragPos = SPMWebHaul.GetDragOntoPosition(pos, targetPos);
                if (mReg.objList.IsPillar(dragPos.GetX(), dragPos.GetY()) || mReg.objList.IsOutpost(dragPos.GetX(), dragPos.GetY())) {
                    continue;
                }
            }

            if (spmId == 37 && ! mReg.objList.IsOutpost(targetPos.GetX(), targetPos.GetY()) && ! mReg.objList.IsPillar(targetPos.GetX(), targetPos.GetY()) && ! mReg.objList.IsOutpost(pos.GetX(), pos.GetY()) && ! mReg.objList.IsPillar(pos.GetX(), pos.GetY())) {
                continue;
            }

            if ((spmId == 23 || spmId == 62) && pos.Equals(targetPos)) {  //summon cant be done on the opponent's tile
                continue;
            }

            // While walking, the planned path is reused as it is; otherwise each tile needs its
            // own path, and tiles without one are dropped.
            CoordList tmpPath = actor.GetAIWalkingPath();
            if (tmpPath == null) {
                tmpPath = DetermineWalkingPath(actor, pos, false);
            }

            if (tmpPath != null) {
                AIActionPosRecord tmpRecord = new AIActionPosRecord();
                tmpRecord.posTarget  = targetPos; 
                tmpRecord.posActor   = pos; 
                tmpRecord.requiredActionRange = targetPos.GetDistance(pos);
                tmpRecord.requiredWalkingPath = tmpPath;
                targetActionPositions.Add(tmpRecord); 
            }
        }
        return targetActionPositions;
    }

    /// <summary>
    /// Checks only the four orthogonal neighbors with IsWalkable; diagonal tiles do not count.
    /// </summary>
    protected bool CanCharMove(Char chr) {   //check if chr has at one least movement direction free to prevent "no avail spot to get out of here" discussion for defenders and priotize leaving outposts or pools
        if ( IsWalkable(chr.GetX(), chr.GetY() - 1 ) ) { 
            return true;
            }
        if ( IsWalkable(chr.GetX(), chr.GetY() + 1 ) ) { 
            return true;
            }
        if ( IsWalkable(chr.GetX() - 1, chr.GetY() ) ) { 
            return true;
            }
        if ( IsWalkable(chr.GetX() + 1, chr.GetY() ) ) { 
            return true;
            }       
        return false;
    }

    /// <summary>
    /// For friend-type moves, the best position is chosen only when the area around the target
    /// already stored on the actor does not cover the actor's current tile. Mass heal 21, cast
    /// while the actor is under 70 percent, first tries to place the actor inside the area.
    /// </summary>
    private void SetSuitableSPMActionPos(Char actor, FlexList actorPositions, SPM spm) {
        int spmTargetType = spm.GetTargetType();

        switch(spmTargetType) {
            case SPM.TARGET_TYPE_FRIEND:
                if (spm.GetId() == 21 && actor.GetHPPercent() < 70 ) {  //skip mass heal if actor itself is wounded +protect own position
                    bool actorPosFound = SetSPMAffectedZonePosition(actor, actorPositions, SPMFactory.Create(mReg, 21));
                    if (! actorPosFound && ! IsActorAffectedByHisSPM(actor)) {
                        SetBestActionPos(actor, actorPositions);
                    }
                }
                else if (! IsActorAffectedByHisSPM(actor)) { //protect own position
                    SetBestActionPos(actor, actorPositions);
                }
                break;
            default:
                SetBestActionPos(actor, actorPositions);
                break;
        }
    }

    /// <summary>
    /// True when the stored move's area around the stored target contains the actor's current tile.
    /// False when either the target or the move is unset.
    /// </summary>
    private bool IsActorAffectedByHisSPM(Char actor) {
        if (actor.GetAIPosTarget() == null) {
            return false;
        }
        if (actor.GetSPMUsed() == null) {
            return false;
        }

        CoordList affectedCoords = AoE.GetAreaEffectCoords(actor.GetAIPosTarget(), actor.GetSPMUsed().GetAoEType(actor));
        foreach(Coord coord in affectedCoords) {
            if (coord.Equals(actor.GetXY())) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For each candidate target, looks for an area tile the actor can walk to or already stands
    /// on. The first one found sets the path (null when staying) and the target.
    /// </summary>
    private bool SetSPMAffectedZonePosition(Char actor, FlexList actorPositions, SPM spm) {
        foreach(AIActionPosRecord targetPos in actorPositions) {
            Coord pos = targetPos.posTarget;
            CoordList targetPositions   = AoE.GetAreaEffectCoords(pos, spm.GetAoEType(actor));
            foreach(Coord tmpP in targetPositions) {
                CoordList walkingPath = mReg.ce.DetermineWalkingPath(actor, tmpP, false); 
                if (walkingPath != null || tmpP.Equals(actor.GetXY())) {  //a jump can not have a walking path to the jumping destination (because the range is bigger than the movemnt range) unless we accept an (0, ...)-jump from the current to the same position..must be valid to execute (test reveals same results)
                    actor.SetAIWalkingPath(walkingPath);
                    actor.SetAIPosTarget(pos);
                    return true;                    
                }
            }
        } 
        return false;
    }

    /// <summary>
    /// Ranks action records. For the enemy faction, own-pool tiles are skipped while spawns remain
    /// and alternatives exist. An opponent outpost, an own outpost with zero spawns, or an opponent
    /// pillar wins at once; any other pillar is kept unless one of those follows. Otherwise fewer
    /// threats, fewer direct attackers, a longer action range, then a tile nearer the actor win.
    /// With equal threats and attackers, range 2 beats range 1.
    /// </summary>
    private void SetBestActionPos(Char actor, FlexList actorPositions) {
        AIActionPosRecord bestRecord   = null;
        AIActionPosRecord actRecord    = null;
        foreach(AIActionPosRecord targetPos in actorPositions) {
            actRecord = targetPos;
            if (currAIFaction == Faction.ENEMY && IsFactionPool(actRecord.posActor.GetX(), actRecord.posActor.GetY()) && GetNoOfRemainingSpawns() > 0 && actorPositions.Count > 1) {  //no stand buff if spawns are still available
                continue;
            }
            // The counters are added onto the record, which is fresh from GetActionPositions.
            CalculateNoOfPossibleAttackers(actRecord);

            if (bestRecord == null) {
                bestRecord = actRecord;
            }
            if (IsOpponentOutpost(actRecord.posActor.GetX(), actRecord.posActor.GetY())) {
                bestRecord = actRecord;
                break;
            }
            if (actor.GetFaction() == Faction.ENEMY && GetNoOfRemainingSpawns() == 0 && mReg.objList.IsOutpostEnemy(actRecord.posActor.GetX(), actRecord.posActor.GetY())) {  //if theres no more stock for an outpost, even less valuable pillar in absolute terms (gold value)  is preferable outside the outpost before opponents are all dead
                bestRecord = actRecord;
                break;
            }
            if (actor.GetFaction() == Faction.ENEMY && IsOpponentPillar(actRecord.posActor.GetX(), actRecord.posActor.GetY())) { //gold is everything
                bestRecord = actRecord;
                bestRecord.pillarPos = true;
                break;
            }
            if (bestRecord.pillarPos) {
                continue;
            }
            if (actor.GetFaction() == Faction.ENEMY && mReg.objList.IsPillar(actRecord.posActor.GetX(), actRecord.posActor.GetY())) { //gold is everything
                bestRecord = actRecord;
                bestRecord.pillarPos = true;
                continue;       //cant break because stand on pillar could be followed by two alternatives with other cords; one of them could be an outpost or opponent
            } 

            if (bestRecord.pillarPos) {
                continue;
            }

            // Lower GetThreatenedBy values are preferred; a higher value is discarded before the
            // later tie-breakers are checked.
            if (actRecord.GetThreatenedBy() < bestRecord.GetThreatenedBy()) {
                bestRecord = actRecord;
                continue;
            }           
            if (actRecord.GetThreatenedBy() > bestRecord.GetThreatenedBy()) {
                continue;                   //dont think about less takeable outpost records while already having a more takeable
            }

            if (actRecord.canBeAttackedByNoOfOpponents < bestRecord.canBeAttackedByNoOfOpponents) {
                bestRecord = actRecord;
                continue;
            }
            if (actRecord.canBeAttackedByNoOfOpponents > bestRecord.canBeAttackedByNoOfOpponents) {
                continue;                   //dont think about more taken outpost records while already having a less taken
            }

            if (actRecord.requiredActionRange > bestRecord.requiredActionRange) {
                bestRecord = actRecord;
                continue;
            }
            if (actRecord.requiredActionRange < bestRecord.requiredActionRange) {
                continue;   //dont think about less far atacking positions while already having a further
            }

            if (actRecord.posActor.GetDistance(actor.GetXY()) < bestRecord.posActor.GetDistance(actor.GetXY())) {
                bestRecord = actRecord;
                continue;
            }             
        }
        // No record remains only when every position was a skipped own-pool tile; then the actor's
        // stored target and path stay unchanged.
        if (bestRecord != null) {
            actor.SetAIPosTarget(bestRecord.posTarget); 
            actor.SetAIWalkingPath(bestRecord.requiredWalkingPath);
        }
    }

    /// <summary>
    /// Counts opponents that can hit posActor from where they stand (range at least the distance)
    /// and, separately, those that must move first (range plus movement). The distances of both
    /// kinds are summed. An opponent with range 1, movement 4 and distance 3 counts as one move
    /// attacker and adds 3. All values add to what the record already holds.
    /// </summary>
    public void CalculateNoOfPossibleAttackers(AIActionPosRecord apr) {
        foreach(Char tmpOpponent in ai_opponents) {                	
            if (ActRng.GetMaxRange(tmpOpponent.GetRangeType()) >= apr.posActor.GetDistance(tmpOpponent.GetXY()) ) {	
                apr.canBeAttackedByNoOfOpponents++;	
                apr.distanceToOpponents += apr.posActor.GetDistance(tmpOpponent.GetXY());
            }
            else if (ActRng.GetMaxRange(tmpOpponent.GetRangeType()) + tmpOpponent.GetMovRange() >= apr.posActor.GetDistance(tmpOpponent.GetXY()) ) {
                apr.canBeMoveAttackedByNoOfOpponents++;
                apr.distanceToOpponents += apr.posActor.GetDistance(tmpOpponent.GetXY());	
            }
        }
    }

    /// <summary>
    /// Builds a path over unoccupied tiles that ignores characters, within a radius of the distance
    /// to pos plus movement. It then walks back from index min(movement + 2, path length) - 1 until
    /// a real path exists. With movement 4, a 10-tile path starts at index 5 and a 3-tile path at
    /// index 2.
    /// </summary>
    private CoordList DetermineWalkingPathBeyondReachToLocation(Char currActor, Coord pos) {
        CoordList walkableTiles = GetUnoccupiedPositionsInWalkingDistanceIgnoringCharacters(currActor.GetXY(), currActor.GetXY().GetDistance(pos) + currActor.GetMovRange());
        CoordList path = walkableTiles.GetWalkingPath(currActor.GetXY(), pos, -1);
        if (path != null) {
            int maxPosArrIndex =  Mathf.Min(currActor.GetMovRange() + 2, path.GetSize()) - 1;
            for (int i= maxPosArrIndex; i>=0; i--) {  //look for a simulated walking path...this can also occur if an opponents moves with a character...
                CoordList walkingPath = DetermineWalkingPath(currActor, path.Get(i), false);
                if (walkingPath != null) {
                    return walkingPath;
                }
            }         
        }
        return null;
    }

    /// <summary>
    /// pos is added to the tile set because the victim occupies it, so the path can end there. The
    /// first movement-range steps are kept, minus occupied tiles. If nothing remains, tiles from an
    /// AIApproachVector toward pos are tried after SortDistAsc.
    /// </summary>
    private CoordList DetermineWalkingPathBeyondReachToVictim(Char currActor, Coord pos) {
        CoordList walkableTiles = GetUnoccupiedPositionsInWalkingDistance(currActor.GetXY(), currActor.GetXY().GetDistance(pos) + currActor.GetMovRange());
        walkableTiles.Add(pos); 
        CoordList path = walkableTiles.GetWalkingPath(currActor.GetXY(), pos, -1);
        if (path != null) {            
            CoordList walkablePath = new CoordList();  //now normlize it to the walking range and take only the first walkable tiles 
            int walkingLoopCnt  = 0;
            foreach(Coord tmpCoord in path) {
                walkingLoopCnt++;
                if (walkingLoopCnt > currActor.GetMovRange()) {
                    break;
                }
                Char chrOnTile  = charList.Get(tmpCoord);
                if (chrOnTile == null) {
                    walkablePath.Add(tmpCoord);
                }
            }
            if (walkablePath.GetSize() != 0) {
                return walkablePath; 
            }
        }

        AIApproachVector approach = new AIApproachVector(mReg, currActor.GetXY(), currActor.GetMovRange(), pos);
        approach.SortDistAsc();
        foreach(AIApproachVector.Position appPos in approach) {
            path = DetermineWalkingPath(currActor, appPos.pos, false);  //search for a simulated walking path...this can also occur if an opponents moves with a character...
            if (path != null) {
                approach = null;
                return path; 
            }
        }
        approach = null;                             
        return null;
    }

    /// <summary>
    /// Returns null when there are no opponents; on ties the earlier list entry is kept.
    /// </summary>
    protected Char GetClosestOpponent(Coord pos) {
        Char targetObject = null;
        foreach(Char tmpOpponent in ai_opponents) {                	
            if (targetObject == null) {
                targetObject = tmpOpponent;
            }
            else if (tmpOpponent.GetDistance(pos) < targetObject.GetDistance(pos)) {
                targetObject = tmpOpponent;
            }
        }
        return targetObject;
    }

    protected Char GetClosestBuddy(Coord pos) {
        Char targetObject = null;
        foreach(Char tmpBuddy in ai_buddies) {                	
            if (targetObject == null) {
                targetObject = tmpBuddy;
            }
            else if (tmpBuddy.GetDistance(pos) < targetObject.GetDistance(pos)) {
                targetObject = tmpBuddy;
            }
        }
        return targetObject;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so with flagCheckLowHPOnly only opponents below
    /// HP_LOW_ALERT_PER_CENT count, and without it every opponent counts. Reach is movement plus
    /// maximum range.
    /// </summary>
    protected bool ExistsOpponentInWalkAttackRange(Char actor, bool flagCheckLowHPOnly) {
        foreach(Char opr in ai_opponents) {                	
            if (flagCheckLowHPOnly && opr.GetHPPercent() < Char.HP_LOW_ALERT_PER_CENT || ! flagCheckLowHPOnly) {
                if (actor.GetDistance(opr.GetXY()) <= actor.GetMovRange() + ActRng.GetMaxRange(actor.GetRangeType())) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the nearest free ally or neutral outpost. When no opponent could reach pos, an outpost
    /// that a buddy is strictly closer to is skipped; otherwise buddies are ignored. The threat
    /// test depends only on pos, so it gives the same answer on every iteration.
    /// </summary>
    protected Coord GetClosestUnoccupiedOpponentPool(Coord pos) {
        Coord targetCoord = null;
        foreach(Coord coordTmp in mReg.objList.GetCoordsAllyOrNeutralOutposts()) {
            bool istoward = ! IsMoveToThreatened(pos);    
            if (targetCoord == null) {
                if (charList.Get(coordTmp) == null) {
                    if (istoward) {
                        Char buddy = GetClosestBuddy(coordTmp); 
                        if (buddy == null || pos.GetDistance(coordTmp) <= buddy.GetXY().GetDistance(coordTmp)) {
                            targetCoord = coordTmp;
                        }
                    }
                    else {
                        targetCoord = coordTmp;
                    }
                }
            }
            else if (coordTmp.GetDistance(pos) < targetCoord.GetDistance(pos) && charList.Get(coordTmp) == null) {
                if (istoward) {
                    Char buddy = GetClosestBuddy(coordTmp); 
                    if (buddy == null || pos.GetDistance(coordTmp) <= buddy.GetXY().GetDistance(coordTmp)) {
                        targetCoord = coordTmp;
                    }
                }
                else {
                    targetCoord = coordTmp;
                }
            }
        }
        return targetCoord;
    }

    /// <summary>
    /// Same selection, run over the faction's own enemy outposts.
    /// </summary>
    protected Coord GetClosestUnoccupiedEnemyPool(Coord pos) {
        Coord targetCoord = null;
        foreach(Coord coordTmp in mReg.objList.GetCoords(ObjType.OUTPOST_ENEMY)) {
            bool istoward = ! IsMoveToThreatened(pos);
            if (targetCoord == null) {
                if (charList.Get(coordTmp) == null) {
                    if (istoward) {
                        Char buddy = GetClosestBuddy(coordTmp); 
                        if (buddy == null || pos.GetDistance(coordTmp) <= buddy.GetXY().GetDistance(coordTmp)) {
                            targetCoord = coordTmp;
                        }
                    }
                    else
                    targetCoord = coordTmp;
                }
            }
            else if (coordTmp.GetDistance(pos) < targetCoord.GetDistance(pos) && charList.Get(coordTmp) == null) {
                if (istoward) {
                    Char buddy = GetClosestBuddy(coordTmp);
                    if (buddy == null || pos.GetDistance(coordTmp) <= buddy.GetXY().GetDistance(coordTmp)) {
                        targetCoord = coordTmp;
                    }
                }
                else {
                    targetCoord = coordTmp;
                }
            }
        }
        return targetCoord;
    }

    /// <summary>
    /// Finds the nearest unoccupied ally or neutral pillar that no buddy is strictly closer to. The
    /// first accepted candidate also passes when its closest buddy stands on an outpost; later
    /// candidates do not get that exception.
    /// </summary>
    protected Coord GetClosestUnoccupiedOpponentPillarAndNoBuddyCloser(Coord pos) {
        Coord targetCoord = null;
        foreach(Coord coordTmp in mReg.objList.GetCoordsUnoccupiedAllyOrNeutralPillars()) {
            if (targetCoord == null) {
                if (charList.Get(coordTmp) == null) {
                    Char buddy = GetClosestBuddy(coordTmp); 
                    if (buddy == null || pos.GetDistance(coordTmp) <= buddy.GetXY().GetDistance(coordTmp) || mReg.objList.IsOutpost(buddy.GetX(), buddy.GetY())) {  // then take pillar since buddy would want it as well
                        targetCoord = coordTmp;
                    }
                }
            }
            else if (coordTmp.GetDistance(pos) < targetCoord.GetDistance(pos) && charList.Get(coordTmp) == null) {

                Char buddy = GetClosestBuddy(coordTmp); 
                if (buddy == null || pos.GetDistance(coordTmp) <= buddy.GetXY().GetDistance(coordTmp)) {  // then take pillar since buddy would want it as well
                    targetCoord = coordTmp;
                }
            }
        }
        return targetCoord;
    }

    protected Coord GetClosestUnoccupiedEnemyPillar(Coord pos) {  //no check if anyone is closer cuz might be on other side of a cliff etc..if buddy is closer theres no way it can be done
        Coord targetCoord = null;
        foreach(Coord coordTmp in mReg.objList.GetCoordsUnoccupied(ObjType.PILLAR_ENEMY)) {
            if (targetCoord == null) {
                targetCoord = coordTmp;
            }
            else if (coordTmp.GetDistance(pos) < targetCoord.GetDistance(pos)) {
                targetCoord = coordTmp;
            }
        }
        return targetCoord;
    }

    /// <summary>
    /// These helpers answer only for the enemy faction and return false for every other faction.
    /// </summary>
    protected bool IsOpponentOutpost(int x, int y) {
        if (currAIFaction != Faction.ENEMY) {
            return false;
        }
        if (mReg.objList.IsOutpostAlly(x, y) || mReg.objList.IsOutpostNeutral(x, y)) {
            return true;
        }
        return false;
    }

    protected bool IsOpponentPillar(int x, int y) {
        if (currAIFaction != Faction.ENEMY) {
            return false;
        }
        if (mReg.objList.IsPillarAlly(x, y) || mReg.objList.IsPillarNeutral(x, y)) {
            return true;
        }
        return false;
    }
    protected bool IsFactionPool(int x, int y) {
        if (currAIFaction != Faction.ENEMY) {
            return false;
        }
        if (mReg.objList.IsOutpostEnemy(x, y)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Refuses for the neutral faction and at the member cap. It also refuses with no visible
    /// opponent: at three fifths of the cap without an alarm, or four fifths with one. It refuses
    /// without a free enemy outpost or at the spawn-probability ceiling. A cap of 10 gives 10 * 3 /
    /// 5 = 6 and 10 * 4 / 5 = 8 members.
    /// </summary>
    private bool SpawnFactionMember(int faction) {
        
        if (faction == Faction.NEUTRAL) {
            return false;
        }

        if (charList.GetNoOfFactionMembers(faction) >= mReg.enemyPool.GetMaxActiveFactionMembers()) {  //no hard limit
            return false;
        }

        if (! flagAlarmRaised && ai_opponents.Count == 0 && charList.GetNoOfFactionMembers(faction) >=  mReg.enemyPool.GetMaxActiveFactionMembers() * 3 / 5) {  //no spawn abuse without an alarm (sleeping chars can't raise alarm)
            return false;
        }
        if (flagAlarmRaised && ai_opponents.Count == 0 && charList.GetNoOfFactionMembers(faction) >=  mReg.enemyPool.GetMaxActiveFactionMembers() * 4 / 5) {  //no spawn abuse without an alarm (sleeping chars can't raise alarm)
            return false;
        }

        CoordList poolPositions = unoccupiedEnemyOutposts;
        if (poolPositions.GetSize() == 0) {
            return false;
        }

        if (maxFactionMembersAccordingToSpawnProbability == charList.GetNoOfFactionMembers(faction)) {  //dont spawn beyond spawnprobability
            return false;
        }

        --noOfRemainingSpawns;

        Coord coord = DetermineSpawnCoord(poolPositions);
        if (coord == null) {
            return false;
        }

        // Class, level (at least 1) and a statistics counter are settled here. The placement
        // itself is queued, so the character appears when the queue runs.
        byte classId = GetRandomClassId();    

        int spawnLvl  = Mathf.Max(1, mReg.sm.GetSpawnLvl());
        mReg.sm.GetCurrentScenarioStats().statEmployedEnemies++;

        commandQueue.ScrollCursorTo(null, coord);
        commandQueue.AddCharToBattlefield(classId, spawnLvl, faction, coord.GetX(), coord.GetY(), false, false);
        return true;
    }

    /// <summary>
    /// Returns the first pool an opponent could walk to. Otherwise each pool is weighted by 15
    /// minus distance, floored at 0, summed over ally opponents, and a roll over the running totals
    /// picks one. Weights 11, 0 and 4 give totals 11, 11 and 15, so a roll of 13 picks the third
    /// pool.
    /// </summary>
    private Coord DetermineSpawnCoord(CoordList poolPositions) {
        if (poolPositions.GetSize() == 0) {
            return null;
        }

        int noOfOpponents = ai_opponents_including_hidden.Count;
        int[] vWeights = new int[poolPositions.GetSize()];
        int loopWeights = 0;
        foreach(Coord coordPool in poolPositions) {
            int weights = 0;
            for (int ii=0; ii<noOfOpponents; ii++) {
                Char oppos = ai_opponents_including_hidden.Get(ii);
                if (oppos.IsAlly()) {
                    weights += Mathf.Max(0, 15 - oppos.GetXY().GetDistance(coordPool));
                }
            }
            vWeights[loopWeights] = weights;
            ++loopWeights;
        }

        int maxValues = 0;
        for (int i=0; i<poolPositions.GetSize(); i++) {  
            if (IsMoveToThreatened(poolPositions.Get(i))) {
                vWeights[i] += 150;
                return poolPositions.Get(i);
            }
            else {
                maxValues += vWeights[i];
                if (i > 0) {
                    vWeights[i] += vWeights[i-1];
                }
            }
        }
        int tmpWeight = Randomizer.getInt(1, maxValues);
        for (int i=0; i<poolPositions.GetSize(); i++) {  
            if (tmpWeight <= vWeights[i]) {
                return poolPositions.Get(i);
            }
        }
        return poolPositions.Get(Randomizer.getInt(0, poolPositions.GetSize() - 1)); //should never happen
    }

    /// <summary>
    /// The index is chosen with Randomizer.getInt(0, Length - 1) over the scenario's spawn class
    /// ids.
    /// </summary>
    public byte GetRandomClassId() {      
        byte[] spawnClassIds        = mReg.sm.GetSpawnClassIds();
        if (spawnClassIds.Length == 0) {
            Debug.Log("Spawn Classes not defined for this scenario.");
        }
        int selectedClassIdArrIndex = Randomizer.getInt(0, spawnClassIds.Length - 1);
        return spawnClassIds[selectedClassIdArrIndex];
    }

    /// <summary>
    /// Outside the campaign with id "Tut", a Randomizer.getInt(0, 100) roll at most 1 + difficulty
    /// makes the character berserk. A second roll at most 5 + 5 * difficulty upgrades it to
    /// possessed. A level of 0 or less takes the scenario spawn level. Allies are added directly,
    /// and summoned ones get the movement offset.
    /// </summary>
    public void AddCharToBattlefield(byte classId, int level, int faction, int x, int y, bool flagKeyChar, bool flagSummoned) {
        byte spawnType = Char.CHARMODE_NORMAL;
        if (! mReg.game.Cmp().GetId().Equals("Tut") && Randomizer.getInt(0, 100) <= 1 + GameOptions.difficulty) {
            spawnType = Char.CHARMODE_BERSERK;

            if (Randomizer.getInt(0,100) <= 5 + 5 * GameOptions.difficulty) {
                spawnType = Char.CHARMODE_POSSESSED;
            }
        }

        if (level <= 0) {
            level = mReg.sm.GetSpawnLvl();
        }
        Char newChar = CharFactory.Create(mReg, false, classId, level, string.Empty, string.Empty, x, y, faction, flagKeyChar, spawnType, flagSummoned, true, level);
        if (faction == Faction.ALLY) {
            mReg.game.SetNextAllyListResetRequired();
            mReg.charList.Add(newChar);
            if (flagSummoned) {
                mReg.buffList.AddBuff(new Buff(newChar, newChar.GetFaction(), Buff.BUFFTYPE_AI_OFFSET, -newChar.GetMovRange(), 1));
            }
        }
        else {
            // Both threat values are computed before the new character is added to the list.
            bool existsAttackableTiles = ExistsCharThatCanMoveTo(new Coord(x, y), AGRESSIVE_PLAYSTYLE, false, true);
            int noOfThreatenedEnemyPools = GetNoOfThreatenedEnemyPools();

            mReg.charList.Add(newChar);
            if (flagSummoned) {
                mReg.buffList.AddBuff(new Buff(newChar, newChar.GetFaction(), Buff.BUFFTYPE_AI_OFFSET, -newChar.GetMovRange(), 1));
            }
            // A new enemy holds its spawn tile with the movement offset when threatened pools
            // outnumber remaining spawns and an opponent could reach the tile. Otherwise it may
            // become a courier, which needs Randomizer.getInt(1, freedefender) to return 1.
            // freedefender is 5 by default, 4 when no opponent can reach the tile, and 2 for
            // movement 5 or more or physical defense above 35.
            if (newChar.IsEnemy() && noOfThreatenedEnemyPools > GetNoOfRemainingSpawns() && existsAttackableTiles) {
                mReg.buffList.AddBuff(new Buff(newChar, 0, Buff.BUFFTYPE_AI_OFFSET, -newChar.GetMovRange(), 1));
            }
            else {
                int freedefender = 5;
                if (! existsAttackableTiles) {  //if immoble
                    freedefender = 4;
                }

                if (newChar.GetMovRange() >= 5 || newChar.GetDefPhy() > 35) {
                    freedefender = 2;
                }

                if (newChar.GetAIRole() == ChrAIRol.COURIER || Randomizer.getInt(1, freedefender) == 1) {  
                    newChar.SetAIRole(ChrAIRol.COURIER);
                    DetermineCourierTarget(newChar);
                }
            }
            // Non-summoned RANGEDUPMOVE characters switch to MELEEPOOL with the scenario's
            // defender spawn chance, in percent.
            if (! flagSummoned && newChar.GetAIRole() == ChrAIRol.RANGEDUPMOVE && Randomizer.getInt(1, 100) <= mReg.sm.GetDefenderSpawnChance()) {
                newChar.SetAIRole(ChrAIRol.MELEEPOOL);
            }
        }
    }

    /// <summary>
    /// Enemy characters without a target get either the nearest unoccupied ally or neutral pillar
    /// or the nearest ally or neutral outpost, whichever is closer; ties go to the outpost. When
    /// only one kind exists, that one is used. The courier role is set together with the target.
    /// </summary>
    private void DetermineCourierTarget(Char newChar) {
        if (newChar.GetFaction() != Faction.ENEMY) {
            return;
        }
        if (!newChar.GetAICourierTarget().Equals(0, 0)) {
            return;
        }

        CoordList allyOrNeutralOutposts   = mReg.objList.GetCoordsAllyOrNeutralOutposts();
        allyOrNeutralOutposts.SortDistAsc(newChar.GetXY());

        CoordList unoccupiedAllyOrNeutralPillars = this.unoccupiedAllyOrNeutralPillars;
        unoccupiedAllyOrNeutralPillars.SortDistAsc(newChar.GetXY());

        bool hasToDeterminePillarPath = false;
        bool hasToDetermineOutpostPath = false;

        if (unoccupiedAllyOrNeutralPillars.GetSize() != 0 && allyOrNeutralOutposts.GetSize() != 0) {
            if (newChar.GetDistance(unoccupiedAllyOrNeutralPillars.Get(0)) < newChar.GetDistance(allyOrNeutralOutposts.Get(0))) {
                hasToDeterminePillarPath = true;
            }
            else {
                hasToDetermineOutpostPath = true;
            }
        }
        else {
            if (unoccupiedAllyOrNeutralPillars.GetSize() != 0)
                hasToDeterminePillarPath = true;
            if (allyOrNeutralOutposts.GetSize() != 0)
                hasToDetermineOutpostPath = true;
        }

        if (hasToDeterminePillarPath) {
            newChar.SetAIRole(ChrAIRol.COURIER);
            Coord targetCoord = unoccupiedAllyOrNeutralPillars.Get(0);
            newChar.SetAICourierTarget(targetCoord);
        }

        if (hasToDetermineOutpostPath) {
            newChar.SetAIRole(ChrAIRol.COURIER);
            Coord targetCoord = allyOrNeutralOutposts.Get(0);
            newChar.SetAICourierTarget(targetCoord);
        }        
    }

    /// <summary>
    /// Counts the unoccupied enemy outposts that at least one opponent could walk to.
    /// </summary>
    private int GetNoOfThreatenedEnemyPools() {
        int noOfThreatenedEnemyPools = 0;
        foreach(Coord unocPoolCoord in unoccupiedEnemyOutposts) {
            if (ExistsCharThatCanMoveTo(unocPoolCoord, AGRESSIVE_PLAYSTYLE, false, true)) {
                noOfThreatenedEnemyPools++;
            } 
        }
        return noOfThreatenedEnemyPools;
    }

    private bool IsMoveToThreatened(Coord coord) {
        if (coord == null) {
            return false;
        }
        return ExistsCharThatCanMoveTo(coord, AGRESSIVE_PLAYSTYLE, false, true);
    }

    public int GetNoOfRemainingSpawns() {
        return noOfRemainingSpawns;
    }

    /// <summary>
    /// Never drops below 0, so the -1 sentinel is also left alone; the increase has no cap.
    /// </summary>
    public void DecreaseNoOfRemainingSpawns() {
        if (noOfRemainingSpawns > 0) {
            noOfRemainingSpawns--;
        }
    }

    public void IncreaseNoOfRemainingSpawns() {
        noOfRemainingSpawns++;
    }

    /// <summary>
    /// Scans visible and hidden opponents within their movement range of pos, skipping neutrals
    /// when asked, and requires a real walking path. With ignoreAlmostDead and a character on pos,
    /// up to two opponents it would kill in one hit are ignored. The first opponent it would take
    /// over half the HP from, while no kill was ignored yet, is also ignored and ends further
    /// ignoring. With an empty pos, opponents below Char.HP_ALMOST_DEAD are ignored, as are those
    /// below HP_LOW_ALERT_PER_CENT without plate.
    /// </summary>
    public bool ExistsCharThatCanMoveTo(Coord pos, bool ignoreAlmostDead, bool flagSimulateWalkableDestination, bool flagIgnoreNeutrals) {  //walking can be simulated instead of really walking there
        Char tmpAttacker = mReg.charList.Get(pos);
        int maxNoOfThreats = 2;
        foreach( Char chrTmp in ai_opponents_including_hidden) {
            if (flagIgnoreNeutrals && chrTmp.IsNeutral()) { //prevents players from access some points on the map
                continue;
            }

            if (chrTmp.GetDistance(pos) <= chrTmp.GetMovRange() ) {
                if (ignoreAlmostDead) {
                    
                    if (tmpAttacker != null && maxNoOfThreats > 0) {
                        int dmgPercentOfVictimHP = CalculateHPDamagePercentWithOneAttack(tmpAttacker, chrTmp);
                        if (dmgPercentOfVictimHP > 100) {
                            maxNoOfThreats--;
                            continue;
                        }
                        else 
                        if (dmgPercentOfVictimHP > 50 && maxNoOfThreats == 2) {
                            maxNoOfThreats = 0;
                            continue;
                        }
                    }
                    else
                    if (tmpAttacker == null) {
                        if (chrTmp.GetHPPercent() < Char.HP_ALMOST_DEAD) {
                            continue;
                        }
                        if (chrTmp.GetHPPercent() < Char.HP_LOW_ALERT_PER_CENT && chrTmp.GetArmorCatalogId() != Item.CATALOG_ID_PLATES) {
                            continue;
                        }
                    }
                }
                CoordList walkingPath = mReg.ce.DetermineWalkingPath(chrTmp, pos, flagSimulateWalkableDestination); 
                if (walkingPath != null) {
                    return true;
                }                       
            }
        }
        return false;
    }

    /// <summary>
    /// Damage as a percent of the defender's current HP, using integer division. 30 damage against
    /// 20 HP gives 150.
    /// </summary>
    private int CalculateHPDamagePercentWithOneAttack(Char attacker, Char defender) {
        Damage tmpDmg = mReg.ce.CalculateEffectiveDamage(attacker, defender, attacker.GetAtk(), attacker.GetAtkType(), false);
        int dmgPercentOfVictimHP = (tmpDmg.amount * 100) / defender.GetHP();
        return dmgPercentOfVictimHP;
    }

    /// <summary>
    /// Turns every patrol buddy into RANGEDUPMOVE with cleared waypoints and courier target, then
    /// lets human actors call out through panelTalk. The flag persists and raises the spawn caps.
    /// </summary>
    private void RaiseAlarm(Char chrActor) {
        flagAlarmRaised = true;

        foreach (Char tmp in ai_buddies) {
            if (tmp.GetAIRole() == ChrAIRol.PATROL) {
                tmp.SetAIRole(ChrAIRol.RANGEDUPMOVE);
                tmp.SetAIWaypoint1(new Coord(0, 0));
                tmp.SetAIWaypoint2(new Coord(0, 0));
                tmp.SetAICourierTarget(new Coord(0, 0));

            }
        }

        if (chrActor.GetRace() != Race.HUMAN) {
            return;
        }
        string[,] scriptExtract = new string[1, 2];
        scriptExtract[0, 0] = chrActor.GetFirstName();
        scriptExtract[0, 1] = "Alarm! Intruders!";
        mReg.game.panelTalk.StartDialog(mReg, scriptExtract);
    }


    /// <summary>
    /// This function queues a whole action for the current character, including:
    /// 	entering the special move mode, if the AI selected a spm
    ///     moving to the player's choosen destination (if different to the current pos)
    /// 	executing the choosen action (either melee attack with weapon or a spm)
    ///     entering the normal mode (deselecting)
    /// </summary>
    private void QueueActorActions(Char actor) {

        // Without a path or a target nothing is queued, and the lists stay as they are until the
        // next planning call rebuilds them.
        if (actor.GetAIWalkingPath() == null && actor.GetAIPosTarget() == null) { //possible for defenders and possible if attack isimpossible
            return;
        }
        // Commands are queued in this order: select, optional move, optional attack or special
        // move, then finish and deselect. The action aims at AIPosTarget after the move.
        commandQueue.ScrollCursorTo(actor, actor.GetXY());
        commandQueue.VisualizeSelectedMode(actor);
        commandQueue.DelayNextCommand(350);

        if (actor.GetAIWalkingPath() != null) {   //true if char is actually walking
            commandQueue.SetFSMState(actor, ManagerAction.ST_MOVED);
            commandQueue.VisualizeMovedMode(actor);
            commandQueue.MoveCursorTo(actor, actor.GetAIWalkingPath());
            commandQueue.MoveTo(actor, actor.GetAIWalkingPath());
            commandQueue.VisualizeMovedMode(actor);
        }

        if (actor.GetAIPosTarget() != null) { //true if ai has an action (attack or spm, which condition implies a target)

            if (actor.GetAIActionType() == Char.AI_ACTION_ATTACK) {
                commandQueue.SetFSMState(actor, ManagerAction.ST_ATK_CHOSEN_AFTER_MOVE);
                commandQueue.VisualizeAttackMode(actor);
                commandQueue.MoveCursorTo(actor, actor.GetAIPosTarget());
                // The victim is looked up at the target tile at the time of queueing.
                Char victim = charList.Get(actor.GetAIPosTarget());

                commandQueue.Attack(actor, victim, actor.GetAtk(), actor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(actor), true, true, false);
            }

            if (actor.GetAIActionType() == Char.AI_ACTION_SPM) {
                commandQueue.SetFSMState(actor, ManagerAction.ST_SPM_CHOSEN_AFTER_MOVE);
                commandQueue.VisualizeSpecialMoveMode(actor);
                commandQueue.MoveCursorTo(actor, actor.GetAIPosTarget());
                commandQueue.ExecuteSPM(actor.GetSPMUsed(), actor, actor.GetAIPosTarget());
            }
        }

        commandQueue.SetFinishedTurnChar(actor, true);
        commandQueue.SetFSMState(actor, ManagerAction.ST_START);
        commandQueue.VisualizeNormalMode(actor);

        // The lists are cleared and nulled after queueing; CalculateAICharAction rebuilds them on
        // its next call.
        ai_actors.Clear();
        ai_actors = null;
        ai_buddies.Clear();
        ai_buddies = null;
        ai_opponents.Clear();
        ai_opponents = null;
    }
}
