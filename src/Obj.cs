using UnityEngine;

public class Obj {
  protected SystemRegistry mReg;
  
  private byte type;
  private string info;
  
  private GridSprite goObject;
    
  /*
   * constructor
   */
  public Obj(SystemRegistry reg, byte type, string info, int posGridX, int posGridY) {
    this.mReg = reg;
    this.type = type;  
    this.info = info;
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
    this.goObject = mReg.factory.CreateObject(mReg, this.type);
    
    // set xy
    this.goObject.SetXY(posGridX, posGridY);
    
    // set frame sequence
    ConfigureFrameSequence();
  }
  
  private void ConfigureFrameSequence() {
    int[] frameSequence = null;
    float frameSequenceSpeed = 0.3f;
    switch (this.type) {
    case 0:
      frameSequence = new int[] { 5, 6, 7, 6, 5, 5, 5 };
      break;
    case 1:
      // A single frame with index 0 shows a static image.
      frameSequence = new int[1];
      frameSequenceSpeed = 0.25f;
      break;
    case 2:   
      // Shows frame 15 instead of frame 1 when the scenario has only non-human classes.
      if (mReg.sm.HasNonHumanClassesOnly()) {
        frameSequence = new int[] { 15 };
      } else {
        frameSequence = new int[] { 1 };
      }
      frameSequenceSpeed = 0.25f;
      break;
    case 3:  
      frameSequence = new int[] { 26 };
      frameSequenceSpeed = 0.25f;
      break;
    case 4:
      frameSequence = new int[] {17, 18, 19, 18};
      break;
    case 5:
      frameSequence = new int[] {20, 21, 22, 21};
      break;
    case 6:
      frameSequence = new int[] {23, 24, 25, 24};
      break;
    case 7:
      frameSequence = new int[] {8, 9};
      break;
    case 8:
      frameSequence = new int[] {10, 11};
      break;
    case 15:
      frameSequence = new int[] {12, 13, 14};
      frameSequenceSpeed = 0.14f;
      break;
    case 16:
      frameSequence = new int[] {2, 3, 4};
      frameSequenceSpeed = 0.12f;
      break;
    case 14:
      frameSequence = new int[] {30};
      break;
    case 18:
      // The last frame repeats four times, so the cycle pauses on frame 31 before looping.
      frameSequence = new int[] {27, 28, 29,  31,31,31,31};
      frameSequenceSpeed = 0.3f;
      break;
    case 17:
      frameSequence = new int[] {16};
      break;
    case 20:
      frameSequence = new int[1];
      break;
    case 21:
      frameSequence = new int[] {1} ;
      break;
    case 22:
      frameSequence = new int[] {2} ;
      break;
    case 23:
      frameSequence = new int[] {3} ;
      break;
    case 24:
      frameSequence = new int[] {6} ;
      break;
    case 25:
      frameSequence = new int[] {4} ;
      break;
    case 26:
      frameSequence = new int[] {5} ;
      break;
    case 27:
      frameSequence = new int[] {7} ;
      // Any type not listed leaves the sequence null, and null is passed to SetFrameSequence.
      break;
    }
    
    // start at random frame
    this.goObject.SetRandomStartFrame();
    this.goObject.SetFrameSequence(frameSequence);
    this.goObject.SetFrameSequenceSpeed(frameSequenceSpeed);   
  }
  
  public void ConfigureOutpostOrPillarForNewFaction(int faction) {
    // The faction argument is not used; the frame sequence is rebuilt from the current type only.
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
    if (this.goObject != null) {
      try {
        // Errors while destroying the sprite are ignored, so calling Discard again, or on an
        // already destroyed object, does not throw.
        this.goObject.Destroy();
      } catch{}
    }
  }
}
