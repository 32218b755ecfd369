/*
 * Runs one scenario's rules: it builds the scenario and its landscape, keeps the turn counter and
 * outcome state, and decides win or loss from game events. CheckEvent is the hub. It matches each
 * incoming event against the scenario's registered, not yet fired events and dispatches to the
 * handler for that event type. It then applies the global rules for all allies or all opponents
 * being dead, shows the victory or defeat flow, and advances the turn. The Action methods carry
 * out the effects that the handlers pick. The flagPostponeRemainingEvents,
 * flagScenWonAfterPositionReached and scenarioState fields are shared between CheckEvent and the
 * handlers and steer what CheckEvent does after each handler returns.
 */
using System;
using System.Collections;
using UnityEngine;

public class ManagerScenario
{
    /// <summary>
    /// Outcome codes held in scenarioState. CheckEvent treats any value of at least STATE_WON as a
    /// win, so STATE_WON_AND_AUTO_START_NEXT also takes the victory path. It treats any value at or
    /// below STATE_LOST as a loss, so both -2 codes take the defeat path.
    /// </summary>
    public const int STATE_ONGOING = 0;
    public const int STATE_WON = 1;
    public const int STATE_WON_AND_AUTO_START_NEXT = 2;
    public const int STATE_LOST = -1;
    public const int STATE_RETREAT = -2;
    public const int STATE_CAMP_DECISION = -2;
    private SystemRegistry mReg;
    /// <summary>
    /// Looked up once in CreateScenario and read by GetSpawnLvl. GetCampaignRecord looks the record
    /// up again from campaignId instead of using this field.
    /// </summary>
    private CampaignRecord currCampaign;
    public Scenario currScenario;
    private string campaignId;
    private int scenId;
    private TileGrid currLandscape;
    /// <summary>
    /// Once this leaves STATE_ONGOING, CheckEvent returns at once for every further event, until
    /// CreateScenario sets it back to ongoing.
    /// </summary>
    private int scenarioState;
    /// <summary>
    /// Set to 1 only for a new scenario. CheckEvent increments it after a turn-ended event that
    /// leaves the scenario ongoing, and most turn-ended actions compare their Number with it.
    /// </summary>
    private int turn;
    public bool flagNewMercenaryAvailable;
    public bool flagNewAllyAvailable;
    /// <summary>
    /// Cached result of GetSpawnLvl. A value of 0 or less means it is not computed yet;
    /// CreateScenario resets it to 0 so each scenario computes it again.
    /// </summary>
    private int spawnLvl;
    /// <summary>
    /// Set by ActionTalk. When CheckEvent sees it set, it stops going through registered events and
    /// hands the triggering event to cmdQueue.CheckEvent.
    /// </summary>
    private bool flagPostponeRemainingEvents;
    private bool canBeFinished;
    /// <summary>
    /// Once a position-based win event has been checked, this suppresses the all-opponents and
    /// all-enemies victory checks, so only reaching the position can win. It is cleared by
    /// CreateScenario and ClearRegisteredEvents.
    /// </summary>
    private bool flagScenWonAfterPositionReached;
    /// <summary>
    /// Chest rewards picked up during the scenario. They are shown on the victory screen and then
    /// moved into the inventory by TransferCollectedChestsToInventory.
    /// </summary>
    public RewardList collectedChests;
    /// <summary>
    /// First name of the first ally picked by ActionActivateRandomAlly in this scenario. It is
    /// filled only while empty and cleared in CreateScenario.
    /// </summary>
    public string randomName;

    public ManagerScenario(SystemRegistry reg)
    {
        mReg = reg;
        scenId = 1;
    }

    /// <summary>
    /// Resets per-scenario state, loads the campaign record and builds a Scenario, then returns its
    /// landscape. When flagNewScen is false, the character list, name database, turn counter and
    /// collected chests are left as they were.
    /// </summary>
    public TileGrid CreateScenario(string campaignId, int scenId, bool flagNewScen)
    {
        currLandscape = null;
        flagScenWonAfterPositionReached = false;
        randomName = string.Empty;
        // A new scenario can't be finished until CheckEvent reaches a win or loss and calls
        // SetCanBeFinished on cmdQueue.
        SetCanBeFinished(false);
        this.campaignId = campaignId;
        currCampaign = mReg.cmps.GetCampaignRecord(campaignId);
        SetScenId(scenId);
        scenarioState = STATE_ONGOING;
        spawnLvl = 0;
        // Only a fresh start clears the field characters, resets names from the ally pool,
        // restarts the turn counter at 1 and starts an empty chest list.
        if (flagNewScen)
        {
            mReg.charList.Clear();
            NameDB.Reset(mReg.allyPool);
            turn = 1;
            collectedChests = new RewardList();
        }
        // Any exception while constructing or building the scenario is swallowed, and the
        // landscape is still read from currScenario afterwards.
        try
        {
            currScenario = new Scenario(mReg, campaignId, scenId, flagNewScen);
            currScenario.CreateScenario();
        }
        catch
        {
        }
        currLandscape = currScenario.GetLandscape();
        return currLandscape;
    }

    /// <summary>
    /// Moves every collected reward into the player's holdings and then empties the list, so a
    /// second call adds nothing.
    /// </summary>
    public void TransferCollectedChestsToInventory()
    {
        int noOfRewards = collectedChests.Count;
        for (int i = 0; i < noOfRewards; i++)
        {
            Reward reward = collectedChests[i];
            // Silver rewards store their amount in lvlAmount. Every other reward is an item, with
            // subType as the item type and lvlAmount as its level, both cast to byte.
            if (reward.type == Reward.TYPE_SILVER)
            {
                Char.AddSilver(reward.lvlAmount);
            }
            else
            {
                Item item = mReg.items.GetItem((byte)reward.subType, (byte)reward.lvlAmount);
                mReg.items.AddItemToInventory(item.type, item.lvl, item.classAbility);
            }
        }
        collectedChests.Clear();
    }

    public bool CanBeFinished()
    {
        return canBeFinished;
    }

    public void SetCanBeFinished(bool flag)
    {
        canBeFinished = flag;
    }

    public int GetScenarioState()
    {
        return scenarioState;
    }

    public void SetScenarioState(int state)
    {
        this.scenarioState = state;
    }

    public void SetTurnNo(int i)
    {
        turn = i;
    }

    public int GetTurnNo()
    {
        return turn;
    }

    public byte[] GetSpawnClassIds()
    {
        return currScenario.GetSpawnClassIds();
    }

    /// <summary>
    /// Computes the spawn level on first use and caches it. A level of 0 or less on the scenario
    /// means it is derived from the ally pool's average level, capped by the campaign. For example,
    /// with an average of 14 and maxLvlScenarios of 10 in an unfinished campaign, the result is
    /// min(14, 10) = 10.
    /// </summary>
    public int GetSpawnLvl()
    {
        if (spawnLvl <= 0)
        {
            if (currScenario.GetSpawnLvl() <= 0)
            {
                // A finished campaign replaces its scenario cap with a fixed cap of 50, so an
                // average of 60 gives 50.
                if (currCampaign.flagFinishedCampaign)
                {
                    spawnLvl = Mathf.Min(mReg.allyPool.GetAverageLvl(), 50);
                }
                else
                {
                    spawnLvl = Mathf.Min(mReg.allyPool.GetAverageLvl(), currCampaign.maxLvlScenarios);
                }
            }
            else
            {
                spawnLvl = currScenario.GetSpawnLvl();
            }
        }
        return spawnLvl;
    }

    /// <summary>
    /// Same pool-average rule as GetSpawnLvl, but it ignores the scenario's own level and is not
    /// cached. It reads the campaign record through mReg.sm. SpawnCharacter uses it when an event
    /// gives level 0.
    /// </summary>
    public int GetSpecialSpawnLvl()
    {
        if (mReg.sm.GetCampaignRecord().flagFinishedCampaign)
        {
            return Mathf.Min(mReg.allyPool.GetAverageLvl(), 50);
        }
        else
        {
            return Mathf.Min(mReg.allyPool.GetAverageLvl(), mReg.sm.GetCampaignRecord().maxLvlScenarios);
        }
    }

    public int GetDefenderSpawnChance()
    {
        return currScenario.defenderSpawnChance;
    }

    public void DisplayScenarioDescription(bool cancelEnabled, GUICallbackDelegate callback)
    {
        // Camp scenarios show no description. The check uses the scenario id from mReg.sm, not the
        // scenId field.
        if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
        {
            return;
        }
        currScenario.DisplayScenarioDescription(cancelEnabled, callback);
    }

    public string GetCampaignId()
    {
        return campaignId;
    }

    /// <summary>
    /// Fetches the record on each call by campaign id, so it reflects the registry's current
    /// record, not the cached currCampaign.
    /// </summary>
    public CampaignRecord GetCampaignRecord()
    {
        return mReg.cmps.GetCampaignRecord(GetCampaignId());
    }

    public int GetScenId()
    {
        return scenId;
    }

    public void SetScenId(int i)
    {
        scenId = i;
    }

    public ScenarioStats GetCurrentScenarioStats()
    {
        return currScenario.scenarioStats;
    }

    /// <summary>
    /// Opponents count as dead only when the field holds no ally opponents and the enemy pool has
    /// no character left that can still be activated. While a position-based win is pending, this
    /// always reports false.
    /// </summary>
    private bool CheckAllOpponentsDead()
    {
        if (flagScenWonAfterPositionReached)
        {
            return false;
        }
        if (mReg.charList.GetNoOfAllyOpponents() == 0 && !mReg.enemyPool.IsAnyCharActivailable())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same rule as CheckAllOpponentsDead but counts enemies on the field. It is used by
    /// ACTION_SCEN_WON events whose Number is 1.
    /// </summary>
    private bool CheckAllEnemiesDead()
    {
        if (flagScenWonAfterPositionReached)
        {
            return false;
        }
        if (mReg.charList.GetNoOfEnemies() == 0 && !mReg.enemyPool.IsAnyCharActivailable())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Allies are dead when none are on the field and the ally pool can't bring any more in. It is
    /// not suppressed by the position-win flag.
    /// </summary>
    private bool CheckAllAlliesDead()
    {
        if (mReg.charList.GetNoOfAllies() == 0 && !mReg.allyPool.IsAnyCharActivailable())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Blocks the main update while the result panel is open. The chests are handed to the panel
    /// before they are transferred, because the transfer empties the list.
    /// </summary>
    public void DisplayMissionSuccessScreen(string text)
    {
        mReg.game.flagMainUpdateBlocked = true;
        mReg.game.panelMissionResult.Show(mReg, scenId, GetSpawnLvl(), currScenario.GetScenarioTitle(), "Victory", text, null, currScenario.rewards, collectedChests);
        TransferCollectedChestsToInventory();
    }

    /// <summary>
    /// The defeat panel gets the scenario's hints and no rewards. The hints were set in CheckEvent
    /// from EVT_SCENARIO_LOST hint events.
    /// </summary>
    public void DisplayMissionFailureScreen(string text)
    {
        mReg.game.flagMainUpdateBlocked = true;
        mReg.game.panelMissionResult.Show(mReg, scenId, GetSpawnLvl(), currScenario.GetScenarioTitle(), "Defeat", text, currScenario.hints, null, null);
    }

    /// <summary>
    /// A retreat doesn't pass through CheckEvent's defeat path, so hints are gathered here first.
    /// If several hint events exist, the last one in the list wins.
    /// </summary>
    public void DisplayMissionRetreatScreen()
    {
        mReg.game.flagMainUpdateBlocked = true;
        IEnumerator iter = currScenario.registeredEvents.GetEnumerator();
        while (iter.MoveNext())
        {
            GameEvent evt = (GameEvent)iter.Current;
            if (evt.GetEventType() == GameEvent.EVT_SCENARIO_LOST && evt.GetActionType() == GameEvent.ACTION_HINTS)
            {
                currScenario.hints = evt.GetDataArray();
            }
        }
        mReg.game.panelMissionResult.Show(mReg, scenId, GetSpawnLvl(), currScenario.GetScenarioTitle(), "Retreat", "You retreated from battle.", currScenario.hints, null, null);
    }

    /// <summary>
    /// Central event handler, called for each game event. It runs the matching unfired registered
    /// events in list order and keeps the last non-empty message as the result text. It then
    /// applies the global all-dead rules and drives the victory or defeat effects, screens, turn
    /// advance and autosave.
    /// </summary>
    public void CheckEvent(GameEvent currEvent)
    {
        if (scenarioState != STATE_ONGOING)
        {
            return;
        }
        string text = string.Empty;
        string tmp = string.Empty;
        // Saving after a new-scenario event is skipped when a matching registered event forces end
        // of turn or starts the next scenario.
        bool flagAllowSave = true;
        flagPostponeRemainingEvents = false;
        int len = currScenario.registeredEvents.Count;
        try
        {
            // Events already fired are skipped. This is how one-shot actions run only once even
            // though every event is checked against the whole list.
            for (int i = 0; i < len; i++)
            {
                GameEvent evt = (GameEvent)currScenario.registeredEvents[i];
                if (evt.IsFired())
                {
                    continue;
                }
                if (evt.GetEventType() == currEvent.GetEventType())
                {
                    switch (currEvent.GetEventType())
                    {
                        case GameEvent.EVT_NEW_SCENARIO:
                            if (evt.GetActionType() == GameEvent.ACTION_FORCE_END_TURN || evt.GetActionType() == GameEvent.ACTION_START_NEXT_SCENARIO)
                            {
                                flagAllowSave = false;
                            }
                            tmp = HandleEventNewScenario(currEvent, evt);
                            break;
                        case GameEvent.EVT_TURN_STARTED:
                            tmp = HandleEventTurnStarted(currEvent, evt);
                            break;
                        case GameEvent.EVT_TURN_ENDED:
                            tmp = HandleEventTurnEnded(currEvent, evt);
                            break;
                        case GameEvent.EVT_KILLED:
                            tmp = HandleEventKill(currEvent, evt);
                            break;
                    }
                }
                // A handler returns an empty string when it produced no outcome text. Any
                // non-empty result replaces earlier text, so the last outcome message is the one
                // shown.
                if (!tmp.Equals(string.Empty))
                {
                    text = tmp;
                }
                // A loss stops further registered events at once. A win doesn't, so later events
                // can still run in the same pass.
                if (scenarioState <= STATE_LOST)
                {
                    break;
                }
                // A dialog started. The rest of this method, including the win and loss checks and
                // the turn advance, is left to cmdQueue.CheckEvent for this event.
                if (flagPostponeRemainingEvents)
                {
                    mReg.cmdQueue.CheckEvent(currEvent);
                    return;
                }
            }
        }
        catch
        {
        }
        // Kills and conquered pools are the only events that can change the all-dead rules. Allies
        // are checked first, so if both sides are wiped out in one step, the result is a loss.
        if (currEvent.GetEventType() == GameEvent.EVT_KILLED || currEvent.GetEventType() == GameEvent.EVT_POOL_CONQUERED)
        {
            if (scenarioState > STATE_LOST)
            {
                if (CheckAllAlliesDead())
                {
                    scenarioState = STATE_LOST;
                    text = "Your entire army is defeated.";
                }
            }
            if (scenarioState == STATE_ONGOING)
            {
                if (CheckAllOpponentsDead())
                {
                    scenarioState = STATE_WON;
                    text = "You defeated all opponents.";
                }
            }
        }
        if (scenarioState == STATE_ONGOING)
        {
            // A conquered pool can also end a scenario that requires all enemies dead. This is an
            // ACTION_SCEN_WON event with Number 1, checked even though its event type differs from
            // the current event.
            if (currEvent.GetEventType() == GameEvent.EVT_POOL_CONQUERED)
            {
                len = currScenario.registeredEvents.Count;
                for (int i = 0; i < len; i++)
                {
                    GameEvent evt = (GameEvent)currScenario.registeredEvents[i];
                    int actionType = evt.GetActionType();
                    if (actionType != GameEvent.ACTION_SCEN_WON)
                    {
                        continue;
                    }
                    if (evt.GetNumber() == 1)
                    {
                        if (CheckAllEnemiesDead())
                        {
                            scenarioState = STATE_WON;
                            text = "You defeated all enemies.";
                        }
                    }
                }
            }
        }
        // Any final outcome clears the movement, attack-range and affected-area tile overlays
        // before the result images are queued.
        if (scenarioState != STATE_ONGOING)
        {
            mReg.mat.RemoveAffectedAreaTiles();
            mReg.mat.RemoveRangeTilesMov();
            mReg.mat.RemoveRangeTilesSPMAttack();
        }
        // The victory path also covers STATE_WON_AND_AUTO_START_NEXT. Camp scenarios are not
        // marked accomplished, and every EVT_SCENARIO_WON event is handed to cmdQueue for its
        // reward and story actions.
        if (scenarioState >= STATE_WON)
        {
            mReg.game.isBattlefieldInputActive = false;
            mReg.cmdQueue.AddEffectPrioHigh(null, EffectFactory.SHOW_VICTORY_IMAGE, true, 0, 0, null, null, null, false);
            mReg.game.CheckOccupiedTreasures();
            if (!mReg.cmps.IsCampScenario(GetScenId()))
            {
                GetCampaignRecord().SetScenarioAccomplished(GetScenId());
                GetCampaignRecord().accomplishedScenarios++;
            }
            IEnumerator iter = currScenario.registeredEvents.GetEnumerator();
            while (iter.MoveNext())
            {
                GameEvent evt = (GameEvent)iter.Current;
                if (evt.GetEventType() == GameEvent.EVT_SCENARIO_WON)
                {
                    mReg.cmdQueue.HandleEventScenarioWon(evt);
                }
            }
            mReg.cmdQueue.SetCanBeFinished(true);
        }
        // Defeat keeps the last EVT_SCENARIO_LOST hint event's data as the hints shown on the
        // failure screen.
        if (scenarioState <= STATE_LOST)
        {
            mReg.game.isBattlefieldInputActive = false;
            mReg.cmdQueue.AddEffectPrioHigh(null, EffectFactory.SHOW_DEFEAT_IMAGE, true, 0, 0, null, null, null, false);
            IEnumerator iter = currScenario.registeredEvents.GetEnumerator();
            while (iter.MoveNext())
            {
                GameEvent evt = (GameEvent)iter.Current;
                if (evt.GetEventType() == GameEvent.EVT_SCENARIO_LOST && evt.GetActionType() == GameEvent.ACTION_HINTS)
                {
                    currScenario.hints = evt.GetDataArray();
                }
            }
            mReg.cmdQueue.SetCanBeFinished(true);
        }

        // Result screens are shown only when scenId is not 0. The state changes and images above
        // happen in either case.
        if (scenId != 0)
        {
            if (scenarioState <= STATE_LOST)
            {
                mReg.action.VisualizeStartMode();
                mReg.cmdQueue.DisplayMissionFailureScreen(text);
            }
            if (scenarioState >= STATE_WON)
            {
                mReg.action.VisualizeStartMode();
                mReg.cmdQueue.DisplayMissionSuccessScreen(text);
            }
        }
        // The turn advances only when the scenario stays ongoing. For example, a turn-ended event
        // at turn 3 with no outcome makes it turn 4, queues the player-turn image and hands
        // control back to the user.
        if (currEvent.GetEventType() == GameEvent.EVT_TURN_ENDED && scenarioState == STATE_ONGOING)
        {
            turn++;
            mReg.cmdQueue.AddEffectPrioHigh(null, EffectFactory.SHOW_PLAYER_TURN_IMAGE, true, 0, 0, null, null, null, false);
            // A failure in the treasure check is swallowed so the turn advance and save still
            // happen.
            try
            {
                mReg.game.CheckOccupiedTreasures();
            }
            catch
            {
            }
            mReg.game.SuspendSave();
            mReg.game.SetFlagUserTurn(true);
        }
        // The save after scenario start is made only when no forced end of turn, scenario chain or
        // pending dialog is involved.
        if (currEvent.GetEventType() == GameEvent.EVT_NEW_SCENARIO && flagAllowSave && !flagPostponeRemainingEvents)
        {
            mReg.game.SuspendSave();
        }
        // A full garbage collection runs after every handled event.
        System.GC.Collect();
    }

    /// <summary>
    /// Also drops the position-win block, so the all-dead victory checks work again.
    /// </summary>
    public void ClearRegisteredEvents()
    {
        flagScenWonAfterPositionReached = false;
        currScenario.registeredEvents.Clear();
    }

    /// <summary>
    /// Runs one registered action at scenario start. Each case sets the event as fired only when
    /// its effect actually took place, so a case whose character can't be found stays unfired. This
    /// handler never returns outcome text.
    /// </summary>
    private string HandleEventNewScenario(GameEvent currEvent, GameEvent registeredEvent)
    {
        Char chr = null;
        switch (registeredEvent.GetActionType())
        {
            case GameEvent.ACTION_TALK:
                mReg.mgrSound.FadeToDialogMusic();
                ActionTalk(registeredEvent);
                break;
            case GameEvent.ACTION_MARK_AS_HUNTED:
                ActionMarkAsPrimaryTarget(registeredEvent);
                break;
            // Named characters are looked up on the field first and then in the enemy pool, so a
            // courier target can be set before the character is activated.
            case GameEvent.ACTION_SET_COURIER_POS:
                chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                if (chr == null)
                {
                    chr = mReg.enemyPool.GetCharByName(registeredEvent.GetCharName());
                }
                if (chr != null)
                {
                    chr.SetAICourierTarget(registeredEvent.GetCoord());
                    registeredEvent.SetFired(true);
                }
                break;
            case GameEvent.ACTION_SET_WAYPOINTS:
                chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                if (chr == null)
                {
                    chr = mReg.enemyPool.GetCharByName(registeredEvent.GetCharName());
                }
                if (chr != null)
                {
                    chr.SetAIWaypoint1(registeredEvent.GetCoord());
                    chr.SetAIWaypoint2(registeredEvent.GetCoord2());
                    registeredEvent.SetFired(true);
                }
                break;
            // Coord (1,0) knocks out every elite ally for 1000 turns. Otherwise Number selects by
            // class id, with 0 meaning a class taken from a random pool member, and -1 selects by
            // name.
            case GameEvent.ACTION_DISABLE_ALLY:
                if (registeredEvent.GetCoord().Equals(1, 0))
                {
                    IEnumerator iter3 = mReg.allyPool.GetEnumerator();
                    while (iter3.MoveNext())
                    {
                        chr = (Char)iter3.Current;
                        if (chr.GetEliteLvl() > 0)
                        {
                            chr.SetTurnsStillKnockedOut(1000);
                        }
                    }
                    registeredEvent.SetFired(true);
                }
                else
                {
                    if (registeredEvent.GetNumber() != -1)
                    {
                        byte cid = (byte)registeredEvent.GetNumber();
                        if (cid == 0)
                        {
                            // For example, with 5 pool members a random index from 0 to 4 is
                            // drawn, and that member's class id is knocked out for the whole pool.
                            int rndIndex = Randomizer.getInt(0, mReg.allyPool.GetSize() - 1);
                            cid = (mReg.allyPool.GetChar(rndIndex)).GetClassId();
                        }
                        IEnumerator iter4 = mReg.allyPool.GetEnumerator();
                        while (iter4.MoveNext())
                        {
                            chr = (Char)iter4.Current;
                            if (chr.GetClassId() == cid)
                            {
                                chr.SetTurnsStillKnockedOut(1000);
                            }
                        }
                        registeredEvent.SetFired(true);
                    }
                    else
                    {
                        chr = mReg.allyPool.GetCharByName(registeredEvent.GetCharName());
                        if (chr != null)
                        {
                            chr.SetTurnsStillKnockedOut(1000);
                            registeredEvent.SetFired(true);
                        }
                    }
                }
                break;
            case GameEvent.ACTION_ACTIVATE_ALLY:
                ActionActivateAlly(registeredEvent);
                break;
            case GameEvent.ACTION_ACTIVATE_RANDOM_ALLY:
                ActionActivateRandomAlly(registeredEvent);
                break;
            case GameEvent.ACTION_ACTIVATE_ENEMY_OR_NEUTRAL:
                ActionActivateEnemy(registeredEvent);
                break;
            // Number 0 sets the neutral-versus-ally relation and Number 1 the neutral-versus-enemy
            // one. Other numbers change no relation but still refresh the neutral flags and fire
            // the event.
            case GameEvent.ACTION_DECLARE_WAR:
                if (registeredEvent.GetNumber() == 0)
                {
                    Faction.DeclareWarNeutralAlly(true);
                }
                if (registeredEvent.GetNumber() == 1)
                {
                    Faction.DeclareWarNeutralEnemy(true);
                }
                mReg.charList.RefreshNeutralFlags();
                registeredEvent.SetFired(true);
                break;
            case GameEvent.ACTION_DECLARE_PEACE:
                if (registeredEvent.GetNumber() == 0)
                {
                    Faction.DeclareWarNeutralAlly(false);
                }
                if (registeredEvent.GetNumber() == 1)
                {
                    Faction.DeclareWarNeutralEnemy(false);
                }
                mReg.charList.RefreshNeutralFlags();
                registeredEvent.SetFired(true);
                break;
            case GameEvent.ACTION_SET_POOL_FLAG:
                ActionSetPoolFlagAlly(registeredEvent);
                break;
            case GameEvent.ACTION_DEACTIVATE_CHAR:
                ActionDeactivateChar(registeredEvent);
                break;
            case GameEvent.ACTION_EQUIP_ITEM:
                ActionEquipItem(registeredEvent);
                break;
            // Number -1 always ends the user's turn. Any other Number ends it only when the random
            // roll between 0 and 1 returns 1. The event fires either way.
            case GameEvent.ACTION_FORCE_END_TURN:
                if (registeredEvent.GetNumber() == -1)
                {
                    mReg.cmdQueue.ExecuteEndOfUserTurn();
                }
                else
                {
                    if (Randomizer.getInt(0, 1) == 1)
                    {
                        mReg.cmdQueue.ExecuteEndOfUserTurn();
                    }
                }
                registeredEvent.SetFired(true);
                break;
            case GameEvent.ACTION_SET_HP:
                chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                chr.SetHP(registeredEvent.GetNumber());
                registeredEvent.SetFired(true);
                break;
            case GameEvent.ACTION_SET_CURSOR:
                registeredEvent.SetFired(true);
                mReg.game.ScrollCursorTo(registeredEvent.GetCoord());
                break;
            case GameEvent.ACTION_SPAWN_RANDOM_ALLY:
                SpawnCharacter(Faction.ALLY, registeredEvent);
                registeredEvent.SetFired(true);
                break;
            case GameEvent.ACTION_SPAWN_RANDOM_ENEMY:
                SpawnCharacter(Faction.ENEMY, registeredEvent);
                registeredEvent.SetFired(true);
                break;
            // The buff is built from the character name, the coord's X cast to byte, its Y and
            // Number, with 0 as the second argument.
            case GameEvent.ACTION_SET_BUFF:
                Buff buff = new Buff(registeredEvent.GetCharName(), 0, (byte)registeredEvent.GetCoord().GetX(), registeredEvent.GetCoord().GetY(), registeredEvent.GetNumber());
                mReg.buffList.AddBuff(buff);
                registeredEvent.SetFired(true);
                break;
            // Adding an ally outpost asks the game to rebuild the ally list next time, which enemy
            // outposts don't need.
            case GameEvent.ACTION_ADD_OUTPOST_ALLY:
                mReg.objList.Add(ObjType.OUTPOST_ALLY, string.Empty, registeredEvent.GetCoord().GetX(), registeredEvent.GetCoord().GetY());
                registeredEvent.SetFired(true);
                mReg.game.SetNextAllyListResetRequired();
                break;
            case GameEvent.ACTION_ADD_OUTPOST_ENEMY:
                mReg.objList.Add(ObjType.OUTPOST_ENEMY, string.Empty, registeredEvent.GetCoord().GetX(), registeredEvent.GetCoord().GetY());
                registeredEvent.SetFired(true);
                break;
        }
        return string.Empty;
    }

    /// <summary>
    /// Spawns a random character of the given faction at the event's coord. The event's character
    /// name must parse as an int; it is the highest index into the spawn class list that the random
    /// pick may use.
    /// </summary>
    private void SpawnCharacter(int faction, GameEvent currEvent)
    {
        int rndIndex = int.Parse(currEvent.GetCharName());
        byte[] cids = mReg.sm.GetSpawnClassIds();
        // The index bound is clamped to the list. For example, name "3" with two spawn classes
        // gives min(3, 1) = 1, so cids[0] or cids[1] is picked.
        rndIndex = Mathf.Min(rndIndex, cids.Length - 1);
        byte cid = cids[Randomizer.getInt(0, rndIndex)];
        int lvl = currEvent.GetNumber();
        int tmpEliteLvl = 0;
        // Number 0 means using the special spawn level from the ally pool average.
        if (lvl == 0)
        {
            lvl = GetSpecialSpawnLvl();
        }
        // The elite chance grows with level: the roll from 1 to 100 must be at most twice the
        // level. Level 10 gives a threshold of 20, and level 50 or more is always elite.
        if (Randomizer.getInt(1, 100) <= lvl * 2)
        {
            tmpEliteLvl = 1;
        }
        // Failures in creating or adding the character are swallowed, so no character is spawned
        // in that case.
        try
        {
            Char chr = CharFactory.Create(mReg, false, cid, lvl, string.Empty, string.Empty, currEvent.GetCoord().GetX(), currEvent.GetCoord().GetY(), faction, false, tmpEliteLvl, false, true, lvl);
            if (faction == Faction.ALLY)
            {
                mReg.game.SetNextAllyListResetRequired();
            }
            mReg.charList.Add(chr);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Runs position-based actions at the start of a turn. Each checks who stands on the event's
    /// coord and fires only when the condition is met, so unmet events are checked again every
    /// turn.
    /// </summary>
    private string HandleEventTurnStarted(GameEvent currEvent, GameEvent registeredEvent)
    {
        Char chr = null;
        switch (registeredEvent.GetActionType())
        {
            // The dialog runs only when the named character stands exactly on the event's coord.
            case GameEvent.ACTION_TALK_AFTER_POSITION_REACHED:
                chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                if (chr != null)
                {
                    if (registeredEvent.GetCoord().Equals(chr.GetXY()))
                    {
                        ActionTalk(registeredEvent);
                        return string.Empty;
                    }
                }
                break;
            // Only an ally standing on the coord becomes a pool character. Any other occupant
            // leaves the event unfired.
            case GameEvent.ACTION_SET_POOL_FLAG_AFTER_POSITION_REACHED:
                chr = mReg.charList.Get(registeredEvent.GetCoord());
                if (chr != null)
                {
                    if (chr.IsAlly())
                    {
                        registeredEvent.SetFired(true);
                        chr.SetPoolCharacter(true);
                    }
                }
                break;
            // An ally reaching the coord is promoted to elite level 1 and made a key character. A
            // failure to play the level-up sound is swallowed.
            case GameEvent.ACTION_SET_ELITE_LVL_AFTER_POSITION_REACHED:
                chr = mReg.charList.Get(registeredEvent.GetCoord());
                if (chr != null)
                {
                    if (chr.IsAlly())
                    {
                        registeredEvent.SetFired(true);
                        CharFactory.PromoteToEliteUnit(mReg, chr, 1);
                        chr.SetKeyChar(true);
                        try
                        {
                            mReg.mgrSound.PlaySound(GameConfiguration.SOUND_LEVEL_UP);
                        }
                        catch
                        {
                        }
                    }
                }
                break;
            // The position-win block is set before the position is checked, so all-dead victories
            // are disabled from the first check onward. The name must equal the occupant's first
            // name, or "One unit" accepts any ally on the coord.
            case GameEvent.ACTION_SCEN_WON_AFTER_POSITION_REACHED:
                flagScenWonAfterPositionReached = true;
                chr = mReg.charList.Get(registeredEvent.GetCoord());
                if (chr != null)
                {
                    bool condFul = false;
                    if (registeredEvent.GetCharName().Equals(chr.GetFirstName()))
                    {
                        condFul = true;
                    }
                    if (registeredEvent.GetCharName().Equals("One unit"))
                    {
                        if (chr.IsAlly())
                        {
                            condFul = true;
                        }
                    }
                    if (condFul)
                    {
                        scenarioState = STATE_WON;
                        registeredEvent.SetFired(true);
                        return chr.GetDisplayName() + " has reached position (" + chr.GetX() + "," + chr.GetY() + ").";
                    }
                }
                break;
        }
        return string.Empty;
    }

    /// <summary>
    /// Runs turn-based actions when a turn ends. Most compare their Number with the current turn.
    /// Cases that end with break instead of return fall through to a final all-opponents-dead
    /// check.
    /// </summary>
    private string HandleEventTurnEnded(GameEvent currEvent, GameEvent registeredEvent)
    {
        Char chr = null;
        switch (registeredEvent.GetActionType())
        {
            case GameEvent.ACTION_TALK:
                // Dialog and hunt marking compare the triggering event's Number with the
                // registered Number, not with the turn counter.
                if (currEvent.GetNumber() == registeredEvent.GetNumber())
                {
                    ActionTalk(registeredEvent);
                    return string.Empty;
                }
                break;
            case GameEvent.ACTION_MARK_AS_HUNTED:
                if (currEvent.GetNumber() == registeredEvent.GetNumber())
                {
                    ActionMarkAsPrimaryTarget(registeredEvent);
                    return string.Empty;
                }
                break;
            case GameEvent.ACTION_FORCE_END_TURN:
                // Ignore if Number (turn) doesn't match.
                if (registeredEvent.GetNumber() == turn)
                {
                    mReg.cmdQueue.ExecuteEndOfUserTurn();
                    registeredEvent.SetFired(true);
                }
                return string.Empty;
            // Survival win: on the given turn, the scenario is won if any ally is on the field or
            // can still be activated. Turn 1 means a story-only scenario that wins automatically.
            case GameEvent.ACTION_SCEN_WON:
                if (registeredEvent.GetNumber() == turn)
                {
                    if (mReg.charList.GetNoOfAllies() != 0 || mReg.allyPool.IsAnyCharActivailable())
                    {
                        scenarioState = STATE_WON;
                        registeredEvent.SetFired(true);
                        if (turn == 1)
                        {
                            return "Automatically (story only)";
                        }
                        return "Your army survived for " + turn + " turns.";
                    }
                }
                break;
            // The scenario is lost as soon as the named character ends a turn on the event's
            // coord.
            case GameEvent.ACTION_SCEN_LOSS_AFTER_POSITION_REACHED:
                chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                if (chr != null)
                {
                    if (registeredEvent.GetCoord().Equals(chr.GetXY()))
                    {
                        scenarioState = STATE_LOST;
                        registeredEvent.SetFired(true);
                        return chr.GetDisplayName() + " has reached position (" + chr.GetX() + "," + chr.GetY() + ").";
                    }
                }
                break;
            case GameEvent.ACTION_SCEN_WON_AFTER_POSITION_REACHED:
                flagScenWonAfterPositionReached = true;
                chr = mReg.charList.Get(registeredEvent.GetCoord());
                if (chr != null)
                {
                    bool condFul = false;
                    if (registeredEvent.GetCharName().Equals(chr.GetFirstName()))
                    {
                        condFul = true;
                    }
                    if (registeredEvent.GetCharName().Equals("One unit"))
                    {
                        if (chr.IsAlly())
                        {
                            condFul = true;
                        }
                    }
                    if (condFul)
                    {
                        scenarioState = STATE_WON;
                        registeredEvent.SetFired(true);
                        return chr.GetDisplayName() + " has reached position (" + chr.GetX() + "," + chr.GetY() + ").";
                    }
                }
                break;
            // Deadline loss: at the given turn, the scenario is lost unless the named character is
            // on the field with 0 HP or less. A character missing from the field also counts as
            // not defeated.
            case GameEvent.ACTION_SCEN_LOSS:
                if (registeredEvent.GetNumber() == turn)
                {
                    Char tmp = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                    if (tmp == null || tmp.GetHP() > 0)
                    {
                        scenarioState = STATE_LOST;
                        registeredEvent.SetFired(true);
                        return "You didn't defeat " + registeredEvent.GetCharName() + " within " + turn + " turn(s).";
                    }
                }
                break;
            case GameEvent.ACTION_ACTIVATE_ALLY:
                if (registeredEvent.GetNumber() == turn)
                {
                    ActionActivateAlly(registeredEvent);
                    return string.Empty;
                }
                break;
            case GameEvent.ACTION_ACTIVATE_ENEMY_OR_NEUTRAL:
                if (registeredEvent.GetNumber() == turn)
                {
                    ActionActivateEnemy(registeredEvent);
                    return string.Empty;
                }
                break;
            case GameEvent.ACTION_ADD_OUTPOST_ALLY:
                if (registeredEvent.GetNumber() == turn)
                {
                    mReg.objList.Add(ObjType.OUTPOST_ALLY, string.Empty, registeredEvent.GetCoord().GetX(), registeredEvent.GetCoord().GetY());
                    mReg.game.SetNextAllyListResetRequired();
                    return string.Empty;
                }
                break;
            case GameEvent.ACTION_ADD_OUTPOST_ENEMY:
                if (registeredEvent.GetNumber() == turn)
                {
                    mReg.objList.Add(ObjType.OUTPOST_ENEMY, string.Empty, registeredEvent.GetCoord().GetX(), registeredEvent.GetCoord().GetY());
                    return string.Empty;
                }
                break;
            // Relay for couriers: once the character stands on coord, its target moves on to
            // coord2. This case returns at once and skips the all-opponents check.
            case GameEvent.ACTION_SET_COURIER_POS:
                chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                if (chr == null)
                {
                    chr = mReg.enemyPool.GetCharByName(registeredEvent.GetCharName());
                }
                if (chr != null)
                {
                    if (chr.GetXY().Equals(registeredEvent.GetCoord()))
                    {
                        chr.SetAICourierTarget(registeredEvent.GetCoord2());
                        registeredEvent.SetFired(true);
                    }
                }
                return string.Empty;
        }
        // Reached only through break or an unmatched action. It lets any turn end win the scenario
        // when no opponents remain, even if the position-win block is not involved.
        if (CheckAllOpponentsDead())
        {
            scenarioState = STATE_WON;
            return "All opponents defeated.";
        }
        return string.Empty;
    }

    /// <summary>
    /// Decides outcomes from a kill. The triggering event carries the killed character's name and a
    /// Number that ACTION_SCEN_LOSS_ALL_DEFEATED treats as a faction id.
    /// </summary>
    private string HandleEventKill(GameEvent currEvent, GameEvent registeredEvent)
    {
        switch (registeredEvent.GetActionType())
        {
            // The scenario is won by killing the named target, or, when Number is 1, when the kill
            // leaves no enemies on the field or in the enemy pool.
            case GameEvent.ACTION_SCEN_WON:
                if (registeredEvent.GetCharName().Equals(currEvent.GetCharName()))
                {
                    scenarioState = STATE_WON;
                    registeredEvent.SetFired(true);
                    return "You have defeated " + currEvent.GetCharName() + ".";
                }
                if (registeredEvent.GetNumber() == 1)
                {
                    if (CheckAllEnemiesDead())
                    {
                        scenarioState = STATE_WON;
                        registeredEvent.SetFired(true);
                        return "You defeated all enemies.";
                    }
                }
                break;
            // Number names a faction. For example, a kill from faction 2, when Number is 2, loses
            // the scenario once faction 2 has no members left on the field.
            case GameEvent.ACTION_SCEN_LOSS_ALL_DEFEATED:
                if (registeredEvent.GetNumber() == currEvent.GetNumber())
                {
                    if (mReg.charList.GetNoOfFactionMembers(currEvent.GetNumber()) == 0)
                    {
                        scenarioState = STATE_LOST;
                        registeredEvent.SetFired(true);
                        return "All " + Faction.GetName(currEvent.GetNumber()) + " were defeated.";
                    }
                }
                break;

            // A loss follows from the death of a named protected character, shown by display name,
            // or when the kill's Number equals the registered Number, shown by the raw name.
            case GameEvent.ACTION_SCEN_LOSS:
                if (registeredEvent.GetCharName().Equals(currEvent.GetCharName()))
                {
                    string tmp = getDisplayNameFromEventCharName(currEvent.GetCharName());
                    scenarioState = STATE_LOST;
                    registeredEvent.SetFired(true);
                    return tmp + " is defeated.";
                }

                if (registeredEvent.GetNumber() == currEvent.GetNumber())
                {
                    scenarioState = STATE_LOST;
                    registeredEvent.SetFired(true);
                    return currEvent.GetCharName() + " is defeated.";
                }
                break;
        }
        return string.Empty;
    }

    /// <summary>
    /// Maps a character name to its display name, looking in the ally pool first and then on the
    /// field. Unknown names are returned as given, and an empty name is returned unchanged.
    /// </summary>
    private string getDisplayNameFromEventCharName(string eventCharName)
    {
        string result = eventCharName;
        if (!eventCharName.Equals(string.Empty))
        {
            Char chr = mReg.allyPool.GetCharByName(eventCharName);
            if (chr == null)
            {
                chr = mReg.charList.GetCharByName(eventCharName);
            }
            if (chr != null)
            {
                result = chr.GetDisplayName();
            }
            else
            {
                result = eventCharName;
            }
        }
        return result;
    }

    /// <summary>
    /// Carries out one EVT_SCENARIO_WON action after victory. It is reached when CheckEvent passes
    /// these events to cmdQueue. Unlike the other handlers, it never marks events as fired.
    /// </summary>
    public void HandleEventScenarioWon(GameEvent registeredEvent)
    {
        switch (registeredEvent.GetActionType())
        {
            case GameEvent.ACTION_SET_POOL_FLAG:
                ActionSetPoolFlagAlly(registeredEvent);
                break;
            case GameEvent.ACTION_SET_KEY_FLAG:
                ActionSetKeyFlagAlly(registeredEvent);
                break;
            case GameEvent.ACTION_FORCE_SET:
                ActionForceSetChar(registeredEvent);
                break;
            // Empty character name means a narrator dialog that always plays. A named dialog plays
            // only if that character is still on the field.
            case GameEvent.ACTION_TALK:
                if (registeredEvent.GetCharName().Equals(string.Empty))
                {
                    mReg.mgrSound.FadeToDialogMusic();
                    ActionTalk(registeredEvent);
                }
                else
                {
                    Char chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                    if (chr != null)
                    {
                        mReg.mgrSound.FadeToDialogMusic();
                        ActionTalk(registeredEvent);
                    }
                }
                break;
            case GameEvent.ACTION_ADD_ITEM_TO_INVENTORY:
                ActionAddItemToInventory(registeredEvent);
                break;
            case GameEvent.ACTION_ADD_SILVER:
                ActionAddSilver(registeredEvent);
                break;
            case GameEvent.ACTION_DEACTIVATE_CHAR:
                ActionDeactivateChar(registeredEvent);
                break;
            // Coord2.X other than 0 makes the mercenary conditional on survival: the named
            // character must still be on the field. Coord.X is the level, and 0 or less means the
            // spawn level; Coord.Y is passed on unchanged.
            case GameEvent.ACTION_ADD_HIRABLE_MERC:
                CampaignRecord cr = mReg.cmps.GetCampaignRecord(mReg.sm.GetCampaignId());
                if (registeredEvent.GetCoord2().GetX() != 0)
                {
                    Char tmp = mReg.charList.GetCharByName(registeredEvent.GetCharName());
                    if (tmp == null)
                    {
                        return;
                    }
                }
                int defeatedLvl = registeredEvent.GetCoord().GetX();
                if (defeatedLvl <= 0)
                {
                    defeatedLvl = mReg.sm.GetSpawnLvl();
                }
                cr.AddHirableMerc((byte)registeredEvent.GetNumber(), registeredEvent.GetCharName(), string.Empty, defeatedLvl, registeredEvent.GetCoord().GetY(), 0, false, false);
                flagNewMercenaryAvailable = true;
                break;
            // Marks the won state so the next scenario starts automatically. The state still
            // counts as a win in CheckEvent's checks.
            case GameEvent.ACTION_START_NEXT_SCENARIO:
                scenarioState = STATE_WON_AND_AUTO_START_NEXT;
                break;
        }
    }

    /// <summary>
    /// Sets aggression to 1000 on the named character, found in the ally pool first and then on the
    /// field. It fires only if the character was found.
    /// </summary>
    private void ActionMarkAsPrimaryTarget(GameEvent registeredEvent)
    {
        Char chr = mReg.allyPool.GetCharByName(registeredEvent.GetCharName());
        if (chr == null)
        {
            chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
        }
        if (chr != null)
        {
            chr.SetAgg(1000);
            registeredEvent.SetFired(true);
        }
    }

    /// <summary>
    /// Brings a named pool ally onto the field at the event's coord. Employment stats are counted
    /// only when this isn't part of a won-scenario event.
    /// </summary>
    private void ActionActivateAlly(GameEvent registeredEvent)
    {
        Char ally = mReg.allyPool.GetCharByName(registeredEvent.GetCharName());
        if (ally == null)
        {
            return;
        }
        mReg.allyPool.ForceActivate(ally, registeredEvent.GetCoord());
        if (!IsScenarioWonEvent(registeredEvent))
        {
            ally.statEmployed++;
            mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
        }
        registeredEvent.SetFired(true);
    }

    /// <summary>
    /// Activates the named ally if one is given and found, or otherwise a random eligible one.
    /// Exceptions are swallowed, so a failure leaves the event unfired.
    /// </summary>
    private void ActionActivateRandomAlly(GameEvent registeredEvent)
    {
        int len = mReg.allyPool.GetSize();
        if (len <= 0)
        {
            return;
        }
        try
        {
            Char ally = null;
            // Retrieve dedicated character.
            if (!registeredEvent.GetCharName().Equals(string.Empty))
            {
                ally = mReg.allyPool.GetCharByName(registeredEvent.GetCharName());
            }
            // Retrieve random character.
            if (ally == null)
            {
                // The scan starts at a random index and wraps around. For example, with 4 allies
                // and a start of 2, it visits 2, 3, 0, 1. It stops at the first non-elite, not
                // knocked out ally of race 2 or lower; if none qualifies, the last ally visited is
                // used.
                int rndIndex = Randomizer.getInt(0, len - 1);
                // Required because some of the characters may be inactive.
                for (int i = 0; i < len; i++)
                {
                    int ind = (rndIndex + i) % len;
                    ally = mReg.allyPool.GetChar(ind);
                    if (ally.GetEliteLvl() == 0 && ally.GetTurnsStillKnockedOut() <= 0)
                    {
                        if (ally.GetRace() <= 2)
                        {
                            break;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(randomName))
            {
                randomName = ally.GetFirstName();
            }
            mReg.allyPool.ForceActivate(ally, registeredEvent.GetCoord());
            if (!IsScenarioWonEvent(registeredEvent))
            {
                ally.statEmployed++;
                mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
            }
            registeredEvent.SetFired(true);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Activates a named enemy-pool character at the coord, first clearing that tile. An occupant
    /// that is a pool or key character goes back to its faction's pool; other occupants stay.
    /// </summary>
    private void ActionActivateEnemy(GameEvent registeredEvent)
    {
        Char enemy = mReg.enemyPool.GetCharByName(registeredEvent.GetCharName());
        if (enemy == null)
        {
            return;
        }
        Char tmp = mReg.charList.Get(registeredEvent.GetCoord());
        if (tmp != null)
        {
            if (tmp.IsPoolCharacter() || tmp.IsKeyChar())
            {
                if (tmp.IsAlly())
                {
                    mReg.allyPool.Add(tmp);
                }
                else
                {
                    mReg.enemyPool.Add(tmp);
                }
                mReg.charList.Remove(tmp);
            }
        }
        // Enemy employment is counted before activation, and only outside won-scenario events.
        if (!IsScenarioWonEvent(registeredEvent))
        {
            enemy.statEmployed++;
            mReg.sm.GetCurrentScenarioStats().statEmployedEnemies++;
        }
        mReg.enemyPool.ForceActivate(enemy, registeredEvent.GetCoord());
        registeredEvent.SetFired(true);
    }

    private void ActionDeactivateChar(GameEvent registeredEvent)
    {
        if (registeredEvent.GetCharName().Equals("@ALL"))
        {
            // Matching characters are collected first so that charList isn't enumerated while
            // Deactivate works on the pool.
            CharVector list = new CharVector();
            foreach (Char chr in mReg.charList)
            {
                if (chr.IsPoolCharacter() && chr.IsAlly())
                {
                    list.Add(chr);
                }
            }
            foreach (Char chr in list)
            {
                mReg.allyPool.Deactivate(chr);
                if (!IsScenarioWonEvent(registeredEvent))
                {
                    chr.statEmployed--;
                    mReg.sm.GetCurrentScenarioStats().statEmployedAllies--;
                }
            }
        }
        else
        {
            Char tmp = mReg.charList.GetCharByName(registeredEvent.GetCharName());
            if (tmp != null)
            {
                if (tmp.IsAlly())
                {
                    // Pool type characters return to the pool
                    if (tmp.IsPoolCharacter())
                    {
                        mReg.allyPool.Deactivate(tmp);
                        // Employment stats are undone only outside won-scenario events, mirroring
                        // the increment in the activate actions.
                        if (!IsScenarioWonEvent(registeredEvent))
                        {
                            tmp.statEmployed--;
                            mReg.sm.GetCurrentScenarioStats().statEmployedAllies--;
                        }
                    }
                    else
                    {
                        mReg.charList.Remove(tmp);
                        if (!IsScenarioWonEvent(registeredEvent))
                        {
                            tmp.statEmployed--;
                            mReg.sm.GetCurrentScenarioStats().statEmployedAllies--;
                        }
                        tmp.Discard();
                    }
                }
                else
                {
                    mReg.enemyPool.Deactivate(tmp);
                    // Enemy unit deactivation need not be counted as statistics.
                }
                registeredEvent.SetFired(true);
            }
        }
    }

    /// <summary>
    /// Puts the named character on the event's coord. A different occupant is first moved off: pool
    /// or key characters return to their pool, and any other occupant is discarded. Then a
    /// character already on the field is moved, or one is activated from the ally or enemy pool.
    /// </summary>
    private void ActionForceSetChar(GameEvent registeredEvent)
    {
        string newChrName = registeredEvent.GetCharName();
        Coord newCoord = registeredEvent.GetCoord();
        // Deactivate all chars that may be at the target position currently.
        Char tmp = mReg.charList.Get(newCoord);
        if (tmp != null)
        {
            if (!tmp.GetFirstName().Equals(newChrName))
            {
                if (tmp.IsPoolCharacter() || tmp.IsKeyChar())
                {
                    if (tmp.IsAlly())
                    {
                        mReg.allyPool.Add(tmp);
                    }
                    else
                    {
                        mReg.enemyPool.Add(tmp);
                    }
                }
                else
                {
                    // A place holder character is to be removed entirely, to make space for a story character.
                    tmp.Discard();
                }
                mReg.charList.Remove(tmp);
            }
        }
        // A character already on the field is moved if needed and made ready to act again this
        // turn.
        tmp = mReg.charList.GetCharByName(newChrName);
        if (tmp != null)
        {
            tmp.SetFinishedTurn(false);
            if (!tmp.GetXY().Equals(newCoord))
            {
                tmp.SetXY(newCoord.GetX(), newCoord.GetY());
            }
            return;
        }
        if (tmp == null)
        {
            tmp = mReg.allyPool.GetCharByName(registeredEvent.GetCharName());
            mReg.allyPool.ForceActivate(tmp, newCoord);
        }
        if (tmp == null)
        {
            tmp = mReg.enemyPool.GetCharByName(registeredEvent.GetCharName());
            mReg.enemyPool.ForceActivate(tmp, newCoord);
        }
    }

    private void ActionSetPoolFlagAlly(GameEvent registeredEvent)
    {
        Char chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
        if (chr == null)
        {
            return;
        }
        // The character becomes Faction.ALLY. Number 1 makes it a pool member that joins the party,
        // and any other number makes it leave with all its items unequipped.
        chr.SetFaction(Faction.ALLY);
        chr.SetPoolCharacter(registeredEvent.GetNumber() == 1 ? true : false);
        chr.spmMiniList.SortLvAsc(chr);
        if (registeredEvent.GetNumber() == 1)
        {
            mReg.game.DisplayMessage(chr.GetDisplayName() + " joins the party.", 1.5f);
            flagNewAllyAvailable = true;
        }
        else
        {
            mReg.game.DisplayMessage(chr.GetDisplayName() + " leaves the party.", 1.5f);
            mReg.items.UnequipAll(chr);
        }
    }

    /// <summary>
    /// Number 1 makes the character a key character and any other Number clears the flag. The field
    /// is searched before the ally pool, and a missing character only raises an error message box.
    /// </summary>
    private void ActionSetKeyFlagAlly(GameEvent registeredEvent)
    {
        Char chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
        if (chr == null)
        {
            chr = mReg.allyPool.GetCharByName(registeredEvent.GetCharName());
        }
        if (chr == null)
        {
            mReg.game.ShowMessageBox("Error", "ACTION_SET_KEY_FLAG: Couldn't find character named " + registeredEvent.GetCharName());
            return;
        }
        chr.SetKeyChar(registeredEvent.GetNumber() == 1 ? true : false);
    }

    /// <summary>
    /// Queues the dialog lines from the event's data and fires the event. Setting the postpone flag
    /// makes CheckEvent hand the rest of its work to cmdQueue.CheckEvent.
    /// </summary>
    private void ActionTalk(GameEvent registeredEvent)
    {
        mReg.cmdQueue.ActionTalk(registeredEvent.GetDataArray());
        flagPostponeRemainingEvents = true;
        registeredEvent.SetFired(true);
        mReg.game.panelHud.EnforceUpdate();
    }

    /// <summary>
    /// Equips an item on a named character, looked up on the field, then in the ally pool, then in
    /// the enemy pool. Coord.X is the item type and Coord.Y the level, and whatever sits in that
    /// type's slot is unequipped first.
    /// </summary>
    private void ActionEquipItem(GameEvent registeredEvent)
    {
        Char chr = mReg.charList.GetCharByName(registeredEvent.GetCharName());
        if (chr == null)
        {
            chr = mReg.allyPool.GetCharByName(registeredEvent.GetCharName());
        }
        if (chr == null)
        {
            chr = mReg.enemyPool.GetCharByName(registeredEvent.GetCharName());
        }
        if (chr != null)
        {
            byte type = (byte)registeredEvent.GetCoord().GetX();
            byte lvl = (byte)registeredEvent.GetCoord().GetY();
            mReg.items.UnequipItem(chr, chr.equipment[mReg.items.GetItemSlotForItemType(type)].type, chr.equipment[mReg.items.GetItemSlotForItemType(type)].lvl);
            mReg.items.EquipItem(chr, type, lvl);
            registeredEvent.SetFired(true);
            mReg.game.panelHud.EnforceUpdate();
        }
    }

    /// <summary>
    /// Adds an item to the inventory, with Coord.X as the item type and Coord.Y as its level,
    /// looked up through items.GetItem.
    /// </summary>
    private void ActionAddItemToInventory(GameEvent registeredEvent)
    {
        Item item = mReg.items.GetItem((byte)registeredEvent.GetCoord().GetX(), (byte)registeredEvent.GetCoord().GetY());
        mReg.items.AddItemToInventory(item.type, item.lvl, item.classAbility);
    }

    private void ActionAddSilver(GameEvent registeredEvent)
    {
        Char.AddSilver(registeredEvent.GetNumber());
    }

    public int GetSpawnProbabilityDegeneration()
    {
        return currScenario.spawnProbabilityDegenerationAfterDeath;
    }

    /// <summary>
    /// Returns false as soon as any spawn class belongs to the human race. An empty spawn list
    /// returns true.
    /// </summary>
    public bool HasNonHumanClassesOnly()
    {
        byte[] spawnClassIds = currScenario.spawnClassIds;
        int len = spawnClassIds.Length;
        for (int i = 0; i < len; i++)
        {
            byte classId = spawnClassIds[i];
            CharClassSpecification ccs = CharFactory.GetCharClassSpecification(mReg, classId);
            if (ccs.race == Race.HUMAN)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The activate and deactivate actions use this to leave employment stats untouched when they
    /// run as part of a victory.
    /// </summary>
    public bool IsScenarioWonEvent(GameEvent checkEvent)
    {
        if (checkEvent.GetEventType() == GameEvent.EVT_SCENARIO_WON)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A character counts as joining if it survives when some ADD_HIRABLE_MERC event names it with
    /// Coord2.X other than 0, the same test HandleEventScenarioWon applies before adding the
    /// mercenary.
    /// </summary>
    public bool IsJoinsIfSurviveUnit(string name)
    {
        int len = currScenario.registeredEvents.Count;
        try
        {
            for (int i = 0; i < len; i++)
            {
                GameEvent evt = (GameEvent)currScenario.registeredEvents[i];
                if (evt.GetActionType() == GameEvent.ACTION_ADD_HIRABLE_MERC)
                {
                    if (evt.GetCoord2().GetX() != 0)
                    {
                        if (evt.GetCharName().Equals(name))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        catch
        {
        }
        return false;
    }
}
