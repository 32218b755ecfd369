/*
 * Places one map object on the grid: a sprite built by the registry's factory for the object's
 * type byte, set on a tile and given a looping frame animation chosen by that type. The
 * constructor and ConfigureObj resolve a random-faction outpost to a concrete one, destroy any
 * previous sprite, build the new one and then set its frames. ConfigureFrameSequence can be rerun
 * alone after SetType to change the look, and the position getters read through to the sprite.
 */
using UnityEngine;

public class Obj {
  protected SystemRegistry mReg;
  
  /// <summary>
  /// Selects both the sprite and its frames; it changes when a random-faction outpost is resolved
  /// or SetType is called.
  /// </summary>
  private byte type;
  private string info;
  
  /// <summary>
  /// Replaced on each ConfigureObj and destroyed by Discard.
  /// </summary>
  private GridSprite goObject;
    
  /*
   * constructor
   */
  public Obj(SystemRegistry reg, byte type, string info, int posGridX, int posGridY) {
    this.mReg = reg;
    this.type = type;  
    this.info = info;
    // Runs in the constructor so goObject exists before any getter is used.
    ConfigureObj(posGridX, posGridY);
  }
  
  /*
   * (re-)configure
   */
  public void ConfigureObj(int posGridX, int posGridY) {
    // select type by random number
    int ran = Randomizer.getInt(1, 3);
    // OUTPOST_RANDOM_FACTION is replaced by OUTPOST_ALLY, OUTPOST_ENEMY or OUTPOST_NEUTRAL before
    // the sprite is created, so the factory never receives it.
    if (this.type == ObjType.OUTPOST_RANDOM_FACTION) {
      // 1 maps to ally, 2 to enemy and any other draw to neutral; once resolved, the type no
      // longer matches OUTPOST_RANDOM_FACTION, so a later ConfigureObj keeps the same faction.
      if (ran == 1) {
        this.type = ObjType.OUTPOST_ALLY;
      } else if (ran == 2) {
        this.type = ObjType.OUTPOST_ENEMY;
      } else {
        this.type = ObjType.OUTPOST_NEUTRAL;
      }
    }
    // create game object by type
    Discard();
    // The previous sprite was destroyed just before; the factory builds a fresh one from the
    // resolved type, which then gets its position and frames.
    this.goObject = mReg.factory.CreateObject(mReg, this.type);
    
    // set xy
    this.goObject.SetXY(posGridX, posGridY);
    
    // set frame sequence
    ConfigureFrameSequence();
  }
  
  private void ConfigureFrameSequence() {
    int[] frameSequence = null;
    // 0.3 is the default speed; types not listed keep it along with a null sequence.
    float frameSequenceSpeed = 0.3f;
    switch (this.type) {
    case ObjType.TREASURE:
      frameSequence = new int[] { 5, 6, 7, 6, 5, 5, 5 };
      break;
    case ObjType.OUTPOST_ALLY:
      // new int[1] is the one-frame sequence {0}.
      frameSequence = new int[1];
      frameSequenceSpeed = 0.25f;
      break;
    case ObjType.OUTPOST_ENEMY:   
      // Enemy outposts use frame 15 when the scenario has non-human classes only, else frame 1.
      if (mReg.sm.HasNonHumanClassesOnly()) {
        frameSequence = new int[] { 15 };
      } else {
        frameSequence = new int[] { 1 };
      }
      frameSequenceSpeed = 0.25f;
      break;
    case ObjType.OUTPOST_NEUTRAL:  
      frameSequence = new int[] { 26 };
      frameSequenceSpeed = 0.25f;
      break;
    case ObjType.PILLAR_ALLY:
      frameSequence = new int[] {17, 18, 19, 18};
      break;
    case ObjType.PILLAR_ENEMY:
      frameSequence = new int[] {20, 21, 22, 21};
      break;
    case ObjType.PILLAR_NEUTRAL:
      frameSequence = new int[] {23, 24, 25, 24};
      break;
    case ObjType.TARGET_MARKER_ALLY:
      frameSequence = new int[] {8, 9};
      break;
    case ObjType.TARGET_MARKER_ENEMY:
      frameSequence = new int[] {10, 11};
      break;
    case ObjType.TORCH:
      frameSequence = new int[] {12, 13, 14};
      frameSequenceSpeed = 0.14f;
      break;
    case ObjType.FIRE_POT:
      frameSequence = new int[] {2, 3, 4};
      frameSequenceSpeed = 0.12f;
      break;
    case ObjType.ORB_SKELETON:
      frameSequence = new int[] {30};
      break;
    case ObjType.WATER_ANIMATION:
      frameSequence = new int[] {27, 28, 29,  31,31,31,31};
      frameSequenceSpeed = 0.3f;
      break;
    case ObjType.WELL:
      frameSequence = new int[] {16};
      break;
    case ObjType.HOUSE_1:
      frameSequence = new int[1];
      break;
    case ObjType.HOUSE_2:
      frameSequence = new int[] {1} ;
      break;
    case ObjType.HUT_1:
      frameSequence = new int[] {2} ;
      break;
    case ObjType.HUT_2:
      frameSequence = new int[] {3} ;
      break;
    case ObjType.BARN:
      frameSequence = new int[] {6} ;
      break;
    case ObjType.CHURCH:
      frameSequence = new int[] {4} ;
      break;
    case ObjType.MAGE_TOWER:
      frameSequence = new int[] {5} ;
      break;
    case ObjType.HOUSE_UNDERGROUND:
      frameSequence = new int[] {7} ;
      break;
    }
    
    // start at random frame
    this.goObject.SetRandomStartFrame();
    this.goObject.SetFrameSequence(frameSequence);
    this.goObject.SetFrameSequenceSpeed(frameSequenceSpeed);   
  }
  
  /// <summary>
  /// faction is not read; the frames follow this.type, so SetType with the new outpost or pillar
  /// type has to come first.
  /// </summary>
  public void ConfigureOutpostOrPillarForNewFaction(int faction) {
    ConfigureFrameSequence();
  }
  

  /****************
   * getter/setter
   ***************/
  public byte GetType() {
    return this.type;
  }
  
  public void SetType(byte type) {
    this.type = type;
  }
  
  public string GetInfo() {
    return info;
  }
    
  /*
   * set name/description
   */
  public void SetInfo(string info) {
    this.info = info;
  }
  
  public int GetX() {
    return this.goObject.GetX();
  }
  
  public int GetY() {
    return this.goObject.GetY();
  }
  
  public Coord GetXY() {
    return this.goObject.GetXY();
  }
  
  public void Discard() {
    // Exceptions from destroying the sprite are ignored, and goObject keeps its reference
    // afterwards.
    if (this.goObject != null) {
      try {
        this.goObject.Destroy();
      } catch{}
    }
  }
}
