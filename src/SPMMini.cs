using System;

public class SPMMini
{
	/// <summary>
	/// SetReg must be called before GetSPM or GetMP, or the factory is handed null.
	/// </summary>
	private static SystemRegistry sReg;		// needed to create the skills on demand
	public int spmId;									// skill catalog id
	public int reqLvl;								// char lvl required to learn the ability    (write lvl) 
	
	public SPMMini (int spmId, int reqLvl)
	{
		this.spmId = spmId;
		this.reqLvl = reqLvl;
	}
	
	public SPM GetSPM()
	{
		return SPMFactory.Create(sReg, spmId);
	}
	
	public int GetMP(Char chr)
	{
		// A new skill is built on every call.
		return SPMFactory.Create(sReg, spmId).GetMP(chr);
	}
	
	public static void SetReg(SystemRegistry reg)
	{
		sReg = reg;
	}
}
