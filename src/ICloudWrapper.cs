/*
 * Implements IMyCloud with fixed answers: the name is "iCloud", every file reports as existing,
 * the cloud never reports as linked, loads return null, uploads return -1, and the other calls do
 * nothing.
 */
using System;
using UnityEngine;

public class ICloudWrapper : IMyCloud
{
	public string GetCloudName()
	{
		return "iCloud";
	}
	
	public bool ExistsFile(string filename)
	{
		return true;
	}
	
	public bool IsLinked ()
	{
		return false;
	}
	
	public byte[] LoadFromCloudFile(String filename)
	{
		return null;
	}

	public void SaveToCloudFile(String filename, byte[] byteArray)
	{

	}

	public void Link ()
	{

	}

	public void Unlink()
	{

	}

	public void DownloadFile(String filename)
	{

	}

	public long UploadFile(String filename)
	{
		return -1;
	}
	
	public void DelteFile(String filename)
	{
		
	}
	
	public void SynchronizePull(bool silentMode)
	{
		
	}
}
