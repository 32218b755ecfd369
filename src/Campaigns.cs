/*
 * Loads every campaign from the binary resource scenarios/cmps once, inside the constructor, and
 * keeps them as CampaignRecord objects in file order. In the stream, each campaign record is
 * followed by its scenario records, which are added to that campaign before it joins the list.
 * Lookups then scan the list by id.
 */
using System;
using System.IO;
using Boxit;
using UnityEngine;

public class Campaigns {

	protected FlexList vCampaigns;
	
	protected SystemRegistry mReg;
		
	public Campaigns(SystemRegistry reg) 
	{
		this.mReg = reg;
		vCampaigns = new FlexList();	
		// Loading runs here, so a failed load makes the constructor throw.
		DetermineStoredCampaigns();				
		
	}
	
	public FlexList GetCampaigns()
	{
		return vCampaigns;
	}
	
	/// <summary>
	/// Linear, case-sensitive match on the id. Returns null when no campaign has it, and the first
	/// match when ids repeat.
	/// </summary>
	public CampaignRecord GetCampaignRecord(String campaignId)
	{
		int listSize = vCampaigns.Count;
		CampaignRecord cr;
		for (int i = 0; i < listSize; ++i)
		{
			cr = (CampaignRecord)vCampaigns[i];
			if (cr.GetId().Equals(campaignId))
				return cr;
		}
		return null;
	}
	
	#region DATA STRUCTURES
	// ----------- DATA STRUCTURE: DETERMINE SCENARIOS  -----------
	
	/**
	 * Loads the campaigns available.
	 */
	private void DetermineStoredCampaigns() 
	{
		try 
		{ 
			// If the asset is missing, ta is null and the next line throws, and the catch below
			// turns that into the general load error.
			TextAsset ta = Resources.Load("scenarios/cmps") as TextAsset;
			Stream s = new MemoryStream(ta.bytes);
		
			using (BinaryReader bin = new BinaryReader(s))
			{			
				bin.BaseStream.Seek(0, SeekOrigin.Begin);
										
				// PART 1: CAMPAIGN RECORDS
				int size = Platform.ReadJavaInt(bin);
				// Each campaign holds: name, id, an int, map name, unit and scenario level
				// targets, final message, then a scenario count and that many scenario entries.
				// The fields must be read in exactly this order.
				for (int i = 0; i < size; i++) 
				{																							
					// CAMPAIGN RECORD
					string name = Platform.ReadJavaString(bin);
					string id = Platform.ReadJavaString(bin);
					// The value is not passed on, but it must still be read so the fields after it
					// line up.
					int ossig = Platform.ReadJavaInt(bin);
					string mapName = Platform.ReadJavaString(bin);
					int maxLevelUnits = Platform.ReadJavaInt(bin);
					int maxLevelScenarios = Platform.ReadJavaInt(bin);
					string finalMessage = Platform.ReadJavaString(bin);
					// create campaign record
					CampaignRecord cr = new CampaignRecord(name, id, mapName, 
																								maxLevelUnits, maxLevelScenarios,
																								finalMessage);

					// SCENARIO RECORDS
					
					int size2 = Platform.ReadJavaInt(bin);
					for (int j = 0; j < size2; ++j)
					{
						int sid = Platform.ReadJavaInt (bin);
						int availableAfterId = Platform.ReadJavaInt (bin);
						string title = Platform.ReadJavaString (bin);
						int level = Platform.ReadJavaInt (bin);
						int type = Platform.ReadJavaInt (bin);
						int x = Platform.ReadJavaInt (bin);
						int y = Platform.ReadJavaInt (bin);
						cr.AddScenario(sid, availableAfterId, title, level, type, x, y);
					}
					vCampaigns.Add(cr);
				}
				// Unloading the TextAsset frees its memory once all the bytes have been read.
				bin.Close();
				// load asset gets ram back
				Resources.UnloadAsset(ta);
			}
		} 
		catch 
		{
			// ----- OOOPS!!! -----
			throw new Exception(" Problem loading the campaign file: "+ Application.dataPath);
		}		
	}
	
	public Boolean IsCampScenario(int scenId)
	{
		// True only for the id GameConfiguration.DEF_SCENARIO_CAMP.
		return (scenId == GameConfiguration.DEF_SCENARIO_CAMP);
	}				
	#endregion DATA STRUCTURES
}
