/// <summary>
/// Turns a numeric effect id into a ready-to-play battle effect object, such as a rising text, a
/// rising image, an in-place frame animation, a missile or a zooming banner. Create tests the id
/// against one branch after another. In the matching branch it asks reg.factory for the object,
/// sets its tile, frames and timing, and returns it. The three object parameters are read per id
/// with unboxing casts, so each caller must box the exact type that branch expects. Every branch
/// but the kill reward passes sound id 0 when flagSound is false, and the two status branches also
/// change the target's conditions. GetWpnRelatedEffectId picks the attack id for an attacker.
/// </summary>
public abstract class EffectFactory {
    /// <summary>
    /// Frame step time shared by the six blood-splash attacks: vampire, blunt, animal, spear, slash
    /// and knife slash. Every other sequence sets its own value.
    /// </summary>
    private const float STANDARD_ATTACK_SPPED = 0.04F;
    /// <summary>
    /// Passing NONE to Create still yields an object, an empty scrolling text, rather than null.
    /// </summary>
    public const int NONE = -1;
    /// <summary>
    /// Ids 0 to 11 are basic feedback effects, mostly text or an image rising from a tile. Ids 7
    /// and 8 also change the conditions of the character standing on that tile.
    /// </summary>
    public const int BAS_FAILURE = 0;
    public const int BAS_LEVEL_UP = 1;
    public const int BAS_HP_LOSS = 3;
    public const int BAS_ATTRIBUTE_CHANGE = 4;
    public const int BAS_GET_KILL_REWARD = 5;
    public const int BAS_IMMUNE = 6;
    public const int BAS_ADD_STATUS_EFFECT = 7;
    public const int BAS_REMOVE_STATUS_EFFECT_NEGATIVE = 8;
    public const int BAS_BERSERKER = 9;
    public const int BAS_ATTRIBUTE_CHANGE_QUICK = 10;
    public const int BAS_FLOATING_TEXT = 11;
    // attack animation
    public const int ATK_ARROW = 100;
    public const int ATK_BLUNT_WPN = 101;
    public const int ATK_SPEAR = 102;
    public const int ATK_SLASH = 103;
    public const int ATK_THUNDER = 104;
    public const int ATK_FIRE = 105;
    public const int ATK_STAFF = 106;
    public const int ATK_EXPLODE = 107;
    public const int ATK_ANIMAL = 108;
    public const int ATK_FIRE_HOLY = 109;
    public const int ATK_FIRE_MISSILE = 110;
    public const int ATK_MAGIC_MISSILE = 111;
    public const int ATK_MAGIC_ARROW = 112;
    public const int ATK_KNIFE_THROW = 113;
    public const int ATK_KNIFE_SLASH = 114;
    public const int ATK_VAMPIRE = 115;
    // spell
    public const int SPM_SHIELD = 200;
    public const int SPM_HEAL = 201;
    public const int SPM_HEAL_GREEN = 202;
    public const int SPM_BEWITCH = 203;
    public const int SPM_BEWITCH_RED = 204;
    public const int SPM_TELEPORT = 205;
    public const int SPM_SKULL = 206;
    public const int SPM_CURE = 207;
    public const int SPM_WEAKEN = 208;
    public const int SPM_CHARGE = 209;
    public const int SPM_PRAY = 210;
    public const int SPM_STEALTH = 211;
    public const int SPM_DRAIN_LIFE = 212;
    public const int SPM_LIFE_SAVER = 213;
    public const int SPM_POISON = 214;
    public const int SPM_SILENCE = 215;
    public const int SPM_HOLY_SHIELD = 216;
    public const int SPM_WEB = 217;
    public const int SPM_MAGIC_SHIELD = 218;
    public const int SPM_SPEAR_WALL = 219;
    // messages
    public const int SHOW_VICTORY_IMAGE = 300;
    public const int SHOW_DEFEAT_IMAGE = 301;
    public const int SHOW_PLAYER_TURN_IMAGE = 302;
    // frame columns of the missile sheets (ef_arrow, ef_staff_missile, ef_magic_missile2, ef_fireball, ef_holy_fire)
    private const int EFFECT_MISSILE_ARROW = 6;
    private const int EFFECT_MISSILE_STAFF = 6;
    private const int EFFECT_MISSILE_FIRE = 6;
    // frame of the staff missile sheet per caster kind
    private const int EFFECT_MISSILE_STAFF_SUB_MAGE = 0;
    private const int EFFECT_MISSILE_STAFF_SUB_WARLOCK = 1;
    private const int EFFECT_MISSILE_STAFF_SUB_WIZARD = 2;
    private const int EFFECT_MISSILE_STAFF_SUB_CLERIC = 3;

    /// <summary>
    /// posX and posY are always the target tile. Texts and images start there and rise toward the
    /// row above, frame sequences play on it, and missiles fly to it from the Coord given in
    /// param1. originator is passed to every factory call, and SPM_PRAY also reads its class
    /// directly, so it must not be null for that id.
    /// </summary>
    public static Effect Create(SystemRegistry reg, Char originator, int effectId, bool flagSound, int posX, int posY, System.Object param1, System.Object param2, System.Object param3) {
        // Shows no text, but the object still stays busy for its one-second rise, since
        // EffectScrollingText.Update counts seconds, so callers have something to wait on.
        if (effectId == NONE) {
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, string.Empty, 2, 0);
            effect.Init(reg);
            // SetXYAndSpeed reads the tile grid and the width of the text, so it has to come after
            // the text is set up.
            effect.SetXYAndSpeed(posX, posY, 1F);
            return effect;
        }
        
        // The four fixed-word texts (Failed, Life Saver, Immune, Berserk) all use colour 2 and a
        // one-second rise. Only Failed and Immune can play a sound, and it is the failure sound in
        // both.
        if (effectId == BAS_FAILURE) {
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, "Failed", 2, flagSound ? GameConfiguration.SOUND_FAILURE : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 1F);
            return effect;
        }
        
        if (effectId == SPM_LIFE_SAVER) {
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, "Life Saver", 2, flagSound ? (byte)0 : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 1F);
            return effect;
        }
        
        if (effectId == BAS_IMMUNE) {
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, "Immune", 2, flagSound ? GameConfiguration.SOUND_FAILURE : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 1F);
            return effect;
        }
        
        // The casts below need param1 boxed as a string, param2 as an int and param3 as a byte. A
        // boxed int unboxed as a byte throws InvalidCastException.
        if (effectId == BAS_FLOATING_TEXT) {
            // param1 -> text
            // param2 -> color
            // param3 -> sound id
            string txt = (string) param1;
            int color = (int) param2;
            byte soundId = (byte) param3;
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, txt, color, flagSound ? soundId : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 1F);
            // This second call resets the start point and the timer, so the text finishes rising
            // after 0.7 seconds, not 1.
            effect.SetXYAndSpeed(posX, posY, 0.7F);
            return effect;
        }
        
        if (effectId == BAS_BERSERKER) {
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, "Berserk", 2, flagSound ? (byte)0 : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 1F);
            return effect;
        }
        
        if (effectId == BAS_LEVEL_UP) {
            byte soundId = 0;
            // param1 must be a Char. Only an ally levelling up gets the level-up sound; for anyone
            // else the sound id stays 0 even with flagSound on.
            if (((Char) param1).IsAlly()) {
                soundId = GameConfiguration.SOUND_LEVEL_UP;
            }
            EffectScrollingImage effect = reg.factory.CreateEffectScrollingImage(reg, originator, "ef_level_up.png", 1, 1, flagSound ? soundId : (byte)0);
            effect.SetFrameSequence(new int[] {0});
            effect.SetXYAndSpeed(posX, posY, 2F);
            return effect;
        }
        
        if (effectId == BAS_HP_LOSS) {
            // param1 - hp loss
            // param2 - isMagicalDamage
            int hpLoss = (int) param1;
            bool isMagicalDamage = (bool) param2;
            Char chr01 = null;
            chr01 = reg.charList.Get(posX, posY);
            // A zero loss on a character at the target tile that has EVADE shows the word Evade. A
            // zero loss on anyone else, or on an empty tile, still goes to the HP-loss number.
            if (hpLoss == 0 && chr01 != null && chr01.HasClassAbility(ClassAbility.EVADE)) {
                EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, "Evade", 0, flagSound ? (byte)0 : (byte)0);
                effect.Init(reg); 
                effect.SetXYAndSpeed(posX, posY, 1F);
                return effect; 
            } else {
                EffectHPLoss hpLossEffect = reg.factory.CreateEffectHPLoss(reg, originator, isMagicalDamage, hpLoss);
                hpLossEffect.Init(reg);
                // Each null check guards the next call in the chain. When the acting character's
                // used spell is magic missile, the HP-loss effect gets 0.5 instead of 0.7.
                if (reg.ce.GetActionChar() != null && reg.ce.GetActionChar().GetSPMUsed() != null && reg.ce.GetActionChar().GetSPMUsed().GetId() == SPMType.ID_MAGIC_MISSILE) {
                    hpLossEffect.SetXYAndSpeed(posX, posY, 0.5F);
                } else {
                    hpLossEffect.SetXYAndSpeed(posX, posY, 0.7F);
                }
                return hpLossEffect;
            }

        }
        
        if (effectId == BAS_ATTRIBUTE_CHANGE) {
            // param1 -> attribute/message prefix name (for example Atk, AP, Move, Jump)
            // param2 -> attribute/message value
            string attribute = (string) param1;
            int attribValue = (int) param2;
            // Example: ("Atk", 3) gives "Atk+3" in colour 1. ("Atk", -2) gives "Atk-2" in colour
            // 2, because the negative number already carries its minus sign. A value of 0 gives
            // "Atk+0" in colour 1.
            string txt = attribute + "+" + attribValue;
            int color = 1; // blue
            if (attribValue < 0) {
                txt = attribute + attribValue;
                color = 2; // red
            }
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, txt, color, flagSound ? (byte)0 : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 1.1F);
            return effect;
        }
        
        // Builds the same text and colour as BAS_ATTRIBUTE_CHANGE, but the rise ends after 0.8
        // seconds instead of 1.1.
        if (effectId == BAS_ATTRIBUTE_CHANGE_QUICK) {
            // param1 -> attribute/message prefix name (for example Atk, AP, Move, Jump)
            // param2 -> attribute/message value
            string attribute = (string) param1;
            int attribValue = (int) param2;
            string txt = attribute + "+" + attribValue;
            int color = 1; // blue
            if (attribValue < 0) {
                txt = attribute + attribValue;
                color = 2; // red
            }
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, txt, color, flagSound ? (byte)0 : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 0.8F);
            return effect;
        }
        
        
        if (effectId == BAS_GET_KILL_REWARD) {
            // param1 -> message i.e. "+CP" or "+Gold"
            // param2 -> value i.e. 12
            // param3 -> isAllyTeam flag
            string txt = (string) param1;
            int reward = (int) param2;
            bool isAlly = (bool) param3;
            // This sound ignores flagSound: an ally kill plays the item-drop sound and any other
            // kill the cash-register sound. param2 goes into the slot that other branches use for
            // the colour, and the text shown is param1 alone.
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, txt, reward, isAlly ? GameConfiguration.SOUND_ITEM_DROP : GameConfiguration.SOUND_CASH_REGISTER);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 1F);
            return effect;
        }

        if (effectId == BAS_ADD_STATUS_EFFECT) {
            // param1 -> status effect id
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, string.Empty, 2, flagSound ? (byte)0 : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 0.1F);


            // The condition is added as soon as Create runs, not when the effect ends, and an
            // empty tile skips it. param1 must be a boxed byte or the unboxing cast throws.
            Char chr03 = reg.charList.Get(posX, posY);
            if (chr03 != null) {
                chr03.AddCondition((byte) param1);
            }
            return effect;
        }
        
        if (effectId == BAS_REMOVE_STATUS_EFFECT_NEGATIVE) {
            EffectScrollingText effect = reg.factory.CreateEffectScrollingText(reg, originator, string.Empty, 2, flagSound ? (byte)0 : (byte)0);
            effect.Init(reg);
            effect.SetXYAndSpeed(posX, posY, 0.1F);


            // Clears every negative condition of the character on the tile at creation time.
            // Nothing happens on an empty tile.
            Char chr03 = reg.charList.Get(posX, posY);
            if (chr03 != null) {
                chr03.RemoveAllNegativeConditions();
            }
            return effect;
        }
        
       

        // For missiles, param1 is the launch tile as a Coord, param2 the texture file name and
        // param3 the sound id. Arrow, magic arrow and knife throw share one
        // sprite sheet and differ only in the frame shown.
        if (effectId == ATK_ARROW) {
            Coord origin = (Coord) param1;
            string textureFileName = (string) param2;
            byte soundId = (byte) param3;
            float speed = 0.08F;
            // Arrow, magic arrow and knife throw show frames 0, 1 and 2 of the shared sheet.
            EffectMissile effect = reg.factory.CreateEffectMissile(reg, originator, EFFECT_MISSILE_ARROW, origin, new Coord(posX, posY), speed, textureFileName, flagSound ? soundId : (byte)0, false);
            effect.SetFrameSequence(new int[] {0});
            return effect;
        }
        
        
        if (effectId == ATK_MAGIC_ARROW) {
            Coord origin = (Coord) param1;
            string textureFileName = (string) param2;
            byte soundId = (byte) param3;
            float speed = 0.08F;
            EffectMissile effect = reg.factory.CreateEffectMissile(reg, originator, EFFECT_MISSILE_ARROW, origin, new Coord(posX, posY), speed, textureFileName, flagSound ? soundId : (byte)0, false);
            effect.SetFrameSequence(new int[] {1});
            return effect;
        } 
        
        if (effectId == ATK_KNIFE_THROW) {
            Coord origin = (Coord) param1;
            string textureFileName = (string) param2;
            byte soundId = (byte) param3;
            float speed = 0.08F;
            EffectMissile effect = reg.factory.CreateEffectMissile(reg, originator, EFFECT_MISSILE_ARROW, origin, new Coord(posX, posY), speed, textureFileName, flagSound ? soundId : (byte)0, false);
            effect.SetFrameSequence(new int[] {2});
            return effect;
        }
        
        // The six melee branches play the same 0-1-2-3-2-1 ping-pong on the 4-frame blood sheet
        // and differ only in how they pick the sound.
        if (effectId == ATK_VAMPIRE) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_blood_splash.png", 4, 1, flagSound  ? GameConfiguration.SOUND_VAMPIRE : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 2, 1});
            effect.SetFrameSequenceSpeed(STANDARD_ATTACK_SPPED);
            return effect;
        }
        
        if (effectId == ATK_BLUNT_WPN) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_blood_splash.png", 4, 1, flagSound  ? (byte)20 : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 2, 1});
            effect.SetFrameSequenceSpeed(STANDARD_ATTACK_SPPED);
            return effect;
        }
        
        // param1 is the attacker's tile and is read only to look up its class. No character there,
        // or a class not listed below, keeps the starting sound value.
        if (effectId == ATK_ANIMAL) {
            Coord origin = (Coord) param1;
            byte soundId = 8;
            Char origChr = reg.charList.Get(origin.GetX(), origin.GetY());
            if (origChr != null) {
                if (origChr.GetClassId() == ClassId.CLASS_GIANT || 
                    origChr.GetClassId() == ClassId.CLASS_WOLF || 
                    origChr.GetClassId() == ClassId.CLASS_GORGON) {
                    soundId = 26;
                } else if (origChr.GetClassId() == ClassId.CLASS_BEAR || origChr.GetClassId() == ClassId.CLASS_BEAR_BLACK) {
                    soundId = 15;
                } else if (origChr.GetClassId() == ClassId.CLASS_BOAR) {
                    soundId = 6;
                } else if (origChr.GetClassId() == ClassId.CLASS_SPIDER || origChr.GetClassId() == ClassId.CLASS_SPIDER_BLACK) {
                    soundId = 30;
                } else if (origChr.GetClassId() == ClassId.CLASS_FIRE_ELEMENTAL) {
                    soundId = 38;
                }
            }
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_blood_splash.png", 4, 1, flagSound ? soundId : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 2, 1});
            effect.SetFrameSequenceSpeed(STANDARD_ATTACK_SPPED);
            return effect;
        }
        
        if (effectId == ATK_SPEAR) {
            byte soundId = GameConfiguration.SOUND_SPEAR;
            // Any roll other than 2 or 3 keeps the first spear sound.
            int rand = Randomizer.getInt(1, 3);
            if (rand == 2) {
                soundId = GameConfiguration.SOUND_SPEAR2;
            } else if (rand == 3) {
                soundId = GameConfiguration.SOUND_SPEAR3;
            }
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_blood_splash.png", 4, 1, flagSound  ? soundId : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 2, 1});
            effect.SetFrameSequenceSpeed(STANDARD_ATTACK_SPPED);
            return effect;
        }
        
        if (effectId == ATK_SLASH) {
            byte soundId = GameConfiguration.SOUND_SLASH;
            // A roll of 3 plays the second slash sound; any other value keeps SOUND_SLASH.
            int rand = Randomizer.getInt(3, 4);
            if (rand == 3) {
                soundId = GameConfiguration.SOUND_SLASH2;
            }
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_blood_splash.png", 4, 1, flagSound  ? soundId : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 2, 1});
            effect.SetFrameSequenceSpeed(STANDARD_ATTACK_SPPED);
            return effect;
        }
        
        
        if (effectId == ATK_KNIFE_SLASH) {
            // A roll of 1 keeps the first knife sound; any other value picks the second.
            int rand = Randomizer.getInt(1, 2);
            byte soundId = GameConfiguration.SOUND_KNIFE_SLASH1;
            if (rand == 1) {
                soundId = GameConfiguration.SOUND_KNIFE_SLASH1;
            } else {
                soundId = GameConfiguration.SOUND_KNIFE_SLASH2;
            }
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_blood_splash.png", 4, 1, flagSound  ? soundId : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 2, 1});
            effect.SetFrameSequenceSpeed(STANDARD_ATTACK_SPPED);
            return effect;
        }
        
        if (effectId == ATK_STAFF) {
            Coord origin = (Coord) param1;
            string textureFileName = (string) param2;
            byte soundId = (byte) param3;
            float speed = 0.095F;
            int wpnSubType = 0; // default
            // The caster's class picks the frame of the staff sheet: mage and shadow priest get 0,
            // witch 1, undead mage and lich 2, priest and druid 3, and any other class 0. An empty
            // launch tile also ends up with 0 through the initial value.
            Char origChr = reg.charList.Get(origin);
            if (origChr != null) {
                switch (origChr.GetClassId()) {
                case ClassId.CLASS_MAGE:
                case ClassId.CLASS_SHADOW_PRIEST:
                    wpnSubType = EFFECT_MISSILE_STAFF_SUB_MAGE;
                    break;
                case ClassId.CLASS_WITCH:
                    wpnSubType = EFFECT_MISSILE_STAFF_SUB_WARLOCK;
                    break;
                case ClassId.CLASS_UNDEAD_MAGE:
                case ClassId.CLASS_LICH:
                    wpnSubType = EFFECT_MISSILE_STAFF_SUB_WIZARD;
                    break;
                case ClassId.CLASS_PRIEST:
                case ClassId.CLASS_DRUID:
                    wpnSubType = EFFECT_MISSILE_STAFF_SUB_CLERIC;
                    break;
                default:
                    wpnSubType = EFFECT_MISSILE_STAFF_SUB_MAGE;
                    break;
                }
            }
            EffectMissile effect = reg.factory.CreateEffectMissile(reg, originator, EFFECT_MISSILE_STAFF, origin, new Coord(posX, posY), speed, textureFileName, flagSound ? soundId : (byte)0, false);
            effect.SetFrameSequence(new int[] {wpnSubType});
            effect.SetFrameSequenceSpeed(0.4F);
            return effect;
        }
        
        if (effectId == ATK_EXPLODE) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_fireball.png", 6, 1, flagSound ? GameConfiguration.SOUND_EXPLODE : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5});
            effect.SetFrameSequenceSpeed(0.08F);
            return effect;
        } 
        
        // Plays the six lightning frames twice and then frames 1 and 2, fourteen steps at 0.05
        // each.
        if (effectId == ATK_THUNDER) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_lightning.png", 6, 1, flagSound ? GameConfiguration.SOUND_THUNDER : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 0, 1, 2, 3, 4, 5, 1, 2});
            effect.SetFrameSequenceSpeed(0.05F);
            return effect;
        }
        
        // Goes forward through all six fireball frames, then back down to frame 2. ATK_FIRE_HOLY
        // repeats this pattern on the holy-fire sheet.
        if (effectId == ATK_FIRE) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_fireball.png", 6, 1, flagSound ? GameConfiguration.SOUND_EXPLODE : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 4, 3, 2});
            effect.SetFrameSequenceSpeed(0.07F);
            return effect;
        } 
        
        if (effectId == ATK_FIRE_MISSILE) {
            Coord origin = (Coord) param1;
            string textureFileName = (string) param2;
            byte soundId = (byte) param3;
            float speed = 0.08F;
            EffectMissile effect = reg.factory.CreateEffectMissile(reg, originator, EFFECT_MISSILE_FIRE, origin, new Coord(posX, posY), speed, textureFileName, flagSound ? soundId : (byte)0, false);
            effect.SetFrameSequence(new int[] {0});
            effect.SetFrameSequenceSpeed(0.01F);
            return effect;
        }
        
        if (effectId == ATK_MAGIC_MISSILE) {
            Coord origin = (Coord) param1;
            string textureFileName = (string) param2;
            byte soundId = (byte) param3;
            Coord dest = new Coord(posX, posY);
            // Example: a 4-tile shot gives 0.4 / 4 = 0.1 and a 2-tile shot gives 0.2. A distance
            // of 0 gives an infinite float rather than an exception.
            float speed = 0.4F / origin.GetDistance(dest);
            // Passes the staff column count for this sheet and is the only missile call with true
            // as the last flag.
            EffectMissile effect = reg.factory.CreateEffectMissile(reg, originator, EFFECT_MISSILE_STAFF, origin, dest, speed, textureFileName, flagSound ? soundId : (byte)0, true);
            effect.SetFrameSequence(new int[] {0,1,2,3});
            effect.SetFrameSequenceSpeed(0.02F);
            return effect;
        } 
        
        if (effectId == ATK_FIRE_HOLY) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_holy_fire.png", 6, 1, flagSound ? GameConfiguration.SOUND_EXPLODE : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 4, 3, 2});
            effect.SetFrameSequenceSpeed(0.07F);
            return effect;
        }
        
        // Builds up over the six frames, then holds the last frame for the rest of the sequence at
        // 0.027 per step. SPM_SPEAR_WALL copies this on its own sheet.
        if (effectId == SPM_SHIELD) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_shield.png", 6, 1, flagSound ? GameConfiguration.SOUND_SHIELD : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5});
            effect.SetFrameSequenceSpeed(0.027F);
            return effect;
        }
        
        if (effectId == SPM_SPEAR_WALL) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_spear_wall.png", 6, 1, flagSound ? GameConfiguration.SOUND_SHIELD : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5});
            effect.SetFrameSequenceSpeed(0.027F);
            return effect;
        }
        
        // Shows frame 5 five times, then steps back to frame 3, at a slower 0.115 per step.
        // SPM_MAGIC_SHIELD is identical apart from its sheet.
        if (effectId == SPM_HOLY_SHIELD) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_holy_shield.png", 6, 1, flagSound ? GameConfiguration.SOUND_SHIELD2 : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 5, 5, 5, 5, 4, 3});
            effect.SetFrameSequenceSpeed(0.115F);
            return effect;
        }
        
        if (effectId == SPM_MAGIC_SHIELD) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_magic_shield.png", 6, 1, flagSound ? GameConfiguration.SOUND_SHIELD2 : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 5, 5, 5, 5, 4, 3});
            effect.SetFrameSequenceSpeed(0.115F);
            return effect;
        }
        
        // Shows frames 1 to 4 twice each on the way up, holds frame 5, then doubles the frames
        // again on the way down to 1, 25 steps at 0.02 each.
        if (effectId == SPM_WEB) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_web.png", 6, 1, flagSound ? GameConfiguration.SOUND_SPIDER : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 5, 5, 5, 5, 5, 5, 5, 4, 4, 3, 3, 2, 2, 1});
            effect.SetFrameSequenceSpeed(0.02F);
            return effect;
        }
        
        // The transparent one-frame tile shows nothing, so only the sound and the timing are
        // noticed. A boar originator gets the boar sound instead of the meditate sound.
        if (effectId == SPM_PRAY) {
            byte soundId = GameConfiguration.SOUND_MEDITATE;
            if (originator.GetClassId() == ClassId.CLASS_BOAR) {
                soundId = GameConfiguration.SOUND_BOAR;
            }
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "bg_tile_transparent.png", 1, 1, flagSound ? soundId : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0});
            effect.SetFrameSequenceSpeed(0.06F);
            return effect;
        }
        
        if (effectId == SPM_STEALTH) {
            EffectFrameSequence effect = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_stealth.png", 4, 1, flagSound ? GameConfiguration.SOUND_VANISH : (byte)0);
            effect.SetXY(posX, posY);
            effect.SetFrameSequence(new int[] {0, 1, 2, 3});
            effect.SetFrameSequenceSpeed(0.07F);
            return effect;
        }
        
        // Shows only the last frame of the heal sheet as a rising image. SPM_HEAL_GREEN plays the
        // same sheet as a looping animation in place.
        if (effectId == SPM_HEAL) {
            EffectScrollingImage heal = reg.factory.CreateEffectScrollingImage(reg, originator, "ef_heal.png", 6, 1, flagSound ? GameConfiguration.SOUND_HEAL : (byte)0);
            heal.SetFrameSequence(new int[] {5});
            heal.SetXYAndSpeed(posX, posY, 1.2F);
            return heal;
        }
        
        if (effectId == SPM_POISON) {
            EffectScrollingImage heal = reg.factory.CreateEffectScrollingImage(reg, originator, "ef_poison.png", 1, 1, flagSound ? GameConfiguration.SOUND_POISON : (byte)0);
            heal.SetFrameSequence(new int[] {0});
            heal.SetXYAndSpeed(posX, posY, 1.2F);
            return heal;
        } 
        
        // Borrows frame 20 of the 4-column, 6-row cursors sheet instead of using an effect sheet
        // of its own.
        if (effectId == SPM_SILENCE) {
            EffectScrollingImage heal = reg.factory.CreateEffectScrollingImage(reg, originator, "cursors.png", 4, 6, flagSound ? GameConfiguration.SOUND_SKULL : (byte)0);
            heal.SetFrameSequence(new int[] {20});
            heal.SetXYAndSpeed(posX, posY, 1.2F);
            return heal;
        } 
        
        
        // Starts and ends on frame 4 and shows frames 0 to 3 twice each on the way up.
        // SPM_BEWITCH_RED uses this same sequence on the bewitch sheet.
        if (effectId == SPM_HEAL_GREEN) {
            EffectFrameSequence anim = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_heal.png", 6, 1, flagSound ? (byte)0 : (byte)0);
            anim.SetXY(posX, posY);
            anim.SetFrameSequence(new int[] {4, 4, 0, 0, 1, 1, 2, 2, 3, 3, 2, 1, 0, 4});
            anim.SetFrameSequenceSpeed(0.06F);
            return anim;
        } 
        
        // Three ping-pong passes over the four curse frames, ending on frame 0.
        if (effectId == SPM_WEAKEN) {
            EffectFrameSequence anim = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_curse.png", 4, 1, flagSound ? GameConfiguration.SOUND_BEWITCH : (byte)0);
            anim.SetXY(posX, posY);
            anim.SetFrameSequence(new int[] {0, 1, 2, 3, 2, 1, 0, 1, 2, 3, 2, 1, 0, 1, 2, 3, 2, 1, 0});
            anim.SetFrameSequenceSpeed(0.08F);
            return anim;
        }
        
        // Uses the factory overload that takes no column and row counts and sets no frame
        // sequence, unlike every other scrolling image here.
        if (effectId == SPM_CURE) {
            EffectScrollingImage heal = reg.factory.CreateEffectScrollingImage(reg, originator, "ef_heal.png", flagSound ? GameConfiguration.SOUND_HEAL : (byte)0);
            heal.SetXYAndSpeed(posX, posY, 1.1F);
            return heal;
        } 
        
        if (effectId == SPM_TELEPORT) {
            EffectFrameSequence anim = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_teleport.png", 6, 1, flagSound ? GameConfiguration.SOUND_TELEPORT : (byte)0);
            anim.SetXY(posX, posY);
            anim.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5});
            anim.SetFrameSequenceSpeed(0.05F);
            return anim;
        }
        
        if (effectId == SPM_BEWITCH) {
            EffectScrollingImage bewitch = reg.factory.CreateEffectScrollingImage(reg, originator, "ef_bewitch.png", 6, 1, flagSound ? GameConfiguration.SOUND_BEWITCH : (byte)0);
            bewitch.SetFrameSequence(new int[] {5});
            bewitch.SetXYAndSpeed(posX, posY, 1.2F);
            return bewitch;
        } 
        
        if (effectId == SPM_BEWITCH_RED) {
            EffectFrameSequence anim = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_bewitch.png", 6, 1, flagSound ? (byte)0 : (byte)0);
            anim.SetXY(posX, posY);
            anim.SetFrameSequence(new int[] {4, 4, 0, 0, 1, 1, 2, 2, 3, 3, 2, 1, 0, 4});
            anim.SetFrameSequenceSpeed(0.06F);
            return anim;
        }
        
        // The only scrolling image with more than one frame in its sequence. It rises while making
        // three ping-pong passes over the six skull frames at 0.03 per step.
        if (effectId == SPM_SKULL) {
            EffectScrollingImage skull = reg.factory.CreateEffectScrollingImage(reg, originator, "ef_drain_life_skull.png", 6, 1, flagSound ? GameConfiguration.SOUND_SKULL : (byte)0);
            skull.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 4, 3, 2, 1, 0, 1, 2, 3, 4, 5, 4, 3, 2, 1, 0, 1, 2, 3, 4, 5, 4, 3, 2, 1});
            skull.SetXYAndSpeed(posX, posY, 1.4F);
            skull.SetFrameSequenceSpeed(0.03F);
            return skull;
        } 
        
        // Two full ping-pong passes over the six frames, then frames 0 to 4, ending on frame 4.
        if (effectId == SPM_DRAIN_LIFE) {
            EffectFrameSequence anim = reg.factory.CreateEffectFrameSequence(reg, originator, "ef_drain_life.png", 6, 1, flagSound ? (byte)0 : (byte)0);
            anim.SetXY(posX, posY);
            anim.SetFrameSequence(new int[] {0, 1, 2, 3, 4, 5, 4, 3, 2, 1, 0, 1, 2, 3, 4, 5, 4, 3, 2, 1, 0, 1, 2, 3, 4});
            anim.SetFrameSequenceSpeed(0.03F);
            return anim;
        }
   
        // The three banners are rows 0, 1 and 3 of the one-column, four-row message sheet, each
        // placed at the sprite's own centre. They differ only in the values given to
        // SetEffectSettings.
        if (effectId == SHOW_VICTORY_IMAGE) {
            EffectSpriteZoom effect = reg.factory.CreateEffectSpriteZoom(reg, originator, "msg_victory_defeat.png", 1, 4, flagSound ? (byte)0 : (byte)0);
            effect.SetFrameSequence(new int[] {0});
            effect.SetPosition(effect.GetCenterX(), effect.GetCenterY(), 0);
            effect.SetEffectSettings(140F, -200F, 3.1F);
            return effect;
        }
        
        if (effectId == SHOW_DEFEAT_IMAGE) {
            EffectSpriteZoom effect = reg.factory.CreateEffectSpriteZoom(reg, originator, "msg_victory_defeat.png", 1, 4, flagSound ? (byte)0 : (byte)0);
            effect.SetFrameSequence(new int[] {1});
            effect.SetPosition(effect.GetCenterX(), effect.GetCenterY(), 0);
            effect.SetEffectSettings(140F, -200F, 2.7F);
            return effect;
        }
        
        if (effectId == SHOW_PLAYER_TURN_IMAGE) {
            EffectSpriteZoom effect = reg.factory.CreateEffectSpriteZoom(reg, originator, "msg_victory_defeat.png", 1, 4, flagSound ? (byte)0 : (byte)0);
            effect.SetFrameSequence(new int[] {3});
            effect.SetPosition(effect.GetCenterX(), effect.GetCenterY(), 0);
            effect.SetEffectSettings(180F, -200F, 1.4F);
            return effect;
        }
        
        // Any id without a branch, SPM_CHARGE among them, ends here, so callers must handle a null
        // result.
        return null;
    }
    
    
    /// <summary>
    /// The checks run in a fixed order. Beasts and fire elementals get the animal splash, and
    /// bandits and assassins get the knife slash whatever they hold; only then does the weapon
    /// catalog decide, and any other catalog gives blunt. Example: a bandit with a bow gets
    /// ATK_KNIFE_SLASH, not ATK_ARROW.
    /// </summary>
    public static int GetWpnRelatedEffectId(Char chrAttacker) {
        if (chrAttacker.GetRace() == Race.BEAST) {
            return ATK_ANIMAL;
        }
        if (chrAttacker.GetClassId() == ClassId.CLASS_FIRE_ELEMENTAL) {
            return ATK_ANIMAL;
        }
        if (chrAttacker.GetClassId() == ClassId.CLASS_BANDIT ||
            chrAttacker.GetClassId() == ClassId.CLASS_ASSASSIN) {
            return ATK_KNIFE_SLASH;
        }
        switch (chrAttacker.GetWpnCatalogId()) {
        case Item.CATALOG_ID_SWORDS: return ATK_SLASH;
        case Item.CATALOG_ID_BOWS: return ATK_ARROW;
        case Item.CATALOG_ID_STAFFS: return ATK_STAFF;
        case Item.CATALOG_ID_SPEARS: return ATK_SPEAR;
        default: return ATK_BLUNT_WPN;
        }
    }
}
