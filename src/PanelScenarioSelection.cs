/*
 * Shows the current campaign's map with an animated marker, scenario id and level label for each
 * available scenario, and reports the tapped scenario's id, or -1 for cancel, through the callback
 * given to Show. Show rebuilds the map sprite only when the campaign's map name changes, resizes
 * the three parallel marker and label lists to the scenario count, then positions them. When no
 * scenario is available outside the two highscore modes, a yes/no dialog shows the campaign's
 * final message; yes marks the campaign finished and reloads the list, no closes the panel.
 */
using UnityEngine;
using System;

public class PanelScenarioSelection : MonoBehaviour {
	
	GUICallbackDelegate callInputHandler;
	
	/// <summary>
	/// Marker frame loops, each playing three frames forward and back: main, bonus and repeat
	/// scenarios use frames 0-2, 3-5 and 6-8.
	/// </summary>
	static int[] FRAME_SEQ_MAIN_SCENE = { 0, 1, 2, 1 };
	static int[] FRAME_SEQ_BONUS_SCENE = { 3, 4, 5, 4 };
	static int[] FRAME_SEQ_REPEAT_SCENE = { 6, 7, 8, 7, 6 };
	
	private SystemRegistry mReg;
	private ScreenSprite spriteMap;
	private Button btnCancel;
	/// <summary>
	/// Parallel lists: index i in each belongs to scenario i in scenarios, so all three must stay
	/// the same length.
	/// </summary>
	private FlexList spriteList = new FlexList();
	private FlexList scenIdList = new FlexList();
	private FlexList lvlList = new FlexList();
	private FlexList scenarios;
	
	private bool isTutorial;
	
	/// <summary>
	/// Map file currently loaded into spriteMap; it starts empty so the first Show always creates
	/// the map.
	/// </summary>
	private string currMapImageFile = string.Empty;

	protected MouseController mouseController = new MouseController();
	
	
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		
		isTutorial = false;
		if ( mReg.sm.GetCampaignRecord().GetId().Equals( "Tut" ) )
			isTutorial = true;
		
		scenarios = mReg.sm.GetCampaignRecord().GetScenariosAvailable( 
			mReg.sm.GetCampaignRecord(), 
			mReg.game.IsHighscore() || mReg.game.IsHighscore2() );
		
		if ( ! currMapImageFile.Equals( mReg.game.Cmp().mapName )) {
			if ( spriteMap != null )
				spriteMap.Destroy();
			
			currMapImageFile = mReg.game.Cmp().mapName;
			spriteMap = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, mReg.game.Cmp().mapName);
			spriteMap.transform.parent = gameObject.transform;
			spriteMap.SetPosition(0f, 0f, 0f);
			spriteMap.name = "Map";
		}

		if (btnCancel == null) {
			btnCancel = mReg.factory.CreateButton(mReg, false);
			btnCancel.transform.parent = gameObject.transform;
			btnCancel.SetStateBlackAndWhite();					
			btnCancel.SetText("Cancel");
			btnCancel.SetPosition(0.8665f, 0.866f, -1.0f);
			btnCancel.name = "Button Cancel";
		}
		
		CreateOrDestroyMapObjects();
		InitMapObjects();

		gameObject.SetActive(true);
		
		mouseController.Reset();
		
		callInputHandler = callbackFunction;

		// In a highscore mode with no scenarios the panel stays open with only the cancel button.
		if ( scenarios.Count == 0 ) {
			if ( ! mReg.game.IsHighscore() && 
			     ! mReg.game.IsHighscore2() )
				mReg.game.dlgYesNo.Show( mReg, 
					"Campaign End", 
					mReg.sm.GetCampaignRecord().finalMessage, 
					CallbackCampaignEnd );

			return;
		}
	}
	
	
	/// <summary>
	/// Yes sets the finished flag, fetches the scenario list again and rebuilds the markers for it.
	/// </summary>
	private void CallbackCampaignEnd( int choice ) {
		if ( choice == DlgYesNo.RESPONSE_YES ) {
			mReg.sm.GetCampaignRecord().flagFinishedCampaign = true;
			scenarios = mReg.sm.GetCampaignRecord().GetScenariosAvailable( 
				mReg.sm.GetCampaignRecord(), 
				mReg.game.IsHighscore() || mReg.game.IsHighscore2() );

			CreateOrDestroyMapObjects();
			InitMapObjects();
		}
		else {
			ReturnResult( -1 );
		}
	}
	
	/// <summary>
	/// Grows the lists from their current count up to the scenario count, or destroys surplus
	/// entries from the end: 5 markers and 3 scenarios destroy indexes 4 and 3, keeping earlier
	/// indexes valid during removal.
	/// </summary>
	private void CreateOrDestroyMapObjects() { 
		int spriteListCount = spriteList.Count;
		int scenariosComingNumber = scenarios.Count;
		for (int i=spriteListCount; i<scenariosComingNumber; i++) {
			ScenarioRecord rec = (ScenarioRecord)scenarios[i];
			ScreenSprite spriteMarker = mReg.factory.CreateMapMarker(mReg, mReg.game.orthoCamera.camera);
			spriteMarker.transform.parent = gameObject.transform;
			spriteMarker.SetFrameSequence( FRAME_SEQ_MAIN_SCENE );
			spriteMarker.SetFrameSequenceSpeed( 0.3f );
			spriteList.Add( spriteMarker );
			if ( rec.type == ScenarioRecord.TYPE_BONUS )
				spriteMarker.SetFrameSequence( FRAME_SEQ_BONUS_SCENE );
			if ( rec.type == ScenarioRecord.TYPE_REPEAT )
				spriteMarker.SetFrameSequence( FRAME_SEQ_REPEAT_SCENE );
				
			FontBasic scenIdFnt = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera);
			scenIdFnt.transform.parent = gameObject.transform;
			scenIdFnt.scale = 0.85f;
			scenIdList.Add( scenIdFnt );
			
			FontBasic lvlFont = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera );
			lvlFont.transform.parent = gameObject.transform;
			lvlFont.scale = 0.75f;
			lvlList.Add( lvlFont );		
		}
		for (int i = spriteListCount-1; i>=scenariosComingNumber; i--) {
			((ScreenSprite)spriteList[i]).Destroy();
			spriteList.RemoveAt( i );
			
			((FontBasic)scenIdList[i]).Destroy();
			scenIdList.RemoveAt( i );
			
			((FontBasic)lvlList[i]).Destroy();
			lvlList.RemoveAt( i );
		}
	}
	
	private void InitMapObjects() {
		int numberOfScenarios = scenarios.Count;
		for (int i=0; i<numberOfScenarios; i++) {
			ScenarioRecord rec = (ScenarioRecord)scenarios.Get(i);					
			
			// z falls with the index (-0.01, -0.02, ...) so each marker gets its own depth, and
			// its labels sit 0.0001 further in the same direction.
			float zCoord = -(i+1)*0.01f;
			ScreenSprite spriteMarker = (ScreenSprite)spriteList[i];
			// Map coordinates divided by the game screen size give screen fractions, and
			// subtracting half the marker size centres the marker on that point.
			spriteMarker.SetPosition(
				rec.mapCoord.GetX() / mReg.screenWidthGame - 
				spriteMarker.GetWidthInScreenSpace()/2f,
				rec.mapCoord.GetY() / mReg.screenHeightGame - 
				spriteMarker.GetHeightInScreenSpace()/2f,
				zCoord);			
			
			spriteMarker.transform.parent = gameObject.transform;
			spriteMarker.SetFrameSequence( FRAME_SEQ_MAIN_SCENE );
			spriteMarker.SetFrameSequenceSpeed( 0.3f );
			// The tutorial campaign keeps the main-scenario animation for every marker.
			if ( !mReg.sm.GetCampaignId().Equals( "Tut" ) ) {
				if ( rec.type == ScenarioRecord.TYPE_BONUS )
					spriteMarker.SetFrameSequence( FRAME_SEQ_BONUS_SCENE );
				else if ( rec.type == ScenarioRecord.TYPE_REPEAT )
					spriteMarker.SetFrameSequence( FRAME_SEQ_REPEAT_SCENE );
			}
				
			FontBasic scenIdFnt = (FontBasic)scenIdList[i];
			scenIdFnt.SetText( rec.id + string.Empty );
			scenIdFnt.SetPosition( 
				spriteMarker.GetX() + 
				( spriteMarker.GetWidthInScreenSpace() - 
				scenIdFnt.GetWidthInScreenSpace( ) ) / 2.0f , 
				spriteMarker.GetY() + 0.026f,
				zCoord-0.0001f);
			
			FontBasic lvlFont = (FontBasic)lvlList[i];
			
			// display level or special level range
			string lvlStr = "Lv." + rec.level;
			// Level 0 shows the special spawn level instead.
			if ( rec.level == 0 )
				lvlStr = "Lv." + mReg.sm.GetSpecialSpawnLvl();			
			
			lvlFont.SetText( lvlStr );			
			lvlFont.SetPosition( 
				spriteMarker.GetX() + 
				( spriteMarker.GetWidthInScreenSpace() - 
				lvlFont.GetWidthInScreenSpace( ) ) / 2.0f , 
				spriteMarker.GetY() + 0.057f,
				zCoord-0.0001f);
			lvlFont.SetColorMaterial( GameConfiguration.COLOR_WHITE );
			
		}		
	}

	// touch and update controls	
	void Update () {
		
		// Cancel is checked first; markers are then tested from the highest index, which has the
		// lowest z, and the first hit returns.
		if ( mouseController.IsButtonReleased() ) {
			
			if ( btnCancel.HitTest( Input.mousePosition ) ) {
				ReturnResult( -1 );
				return;
			}

	        for (int i = spriteList.Count - 1; i >= 0; i--) {
				ScreenSprite g = (ScreenSprite) spriteList[i];
				// The tutorial uses a hit test with 0.12 margins; other campaigns use HitTest with
				// 0.07.
				if ( isTutorial ) {
	                if (g.HitTestRightAll(Input.mousePosition, 0.12f, 0.12f)) {        
						ScenarioRecord rec = (ScenarioRecord) scenarios[i];
						ReturnResult( rec.id );
						return;
					}
				}
				else {
	                if ( g.HitTest( Input.mousePosition, 0.07f ) ) {        
						ScenarioRecord rec = (ScenarioRecord) scenarios[i];
						ReturnResult( rec.id );
						return;
					}					
				}
			}
		}				
	}

	/// <summary>
	/// Hides before the callback so the receiver can show other panels.
	/// </summary>
	private void ReturnResult(int result) {
		gameObject.SetActive(false);
		callInputHandler( result );
	}	
	
}
