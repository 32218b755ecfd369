/*
 * Connects the game's save system to Dropbox through a Boxit client. It links and unlinks the
 * account, uploads and downloads save files in the app folder, and reports failures to the player
 * through message boxes on mReg.game. A pull starts with SynchronizePull, which requests the root
 * listing. DelegateGetMetaDataSuccess then counts the cloud files whose names match the five
 * Dropbox save names into pendingDownloads, and requests each one only if the remote copy is
 * newer. Each download callback, including failures routed through the same handler, counts that
 * field down, and reaching zero tells panelLoadSave that the pull is complete. The download,
 * upload and pull methods return at once without a request when the client is not linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Boxit;

public class BoxitWrapper : IMyCloud
{
	/// <summary>
	/// Gives access to the game object, whose load/save panel and message boxes receive the results
	/// of cloud requests.
	/// </summary>
	private SystemRegistry	mReg;
	private Boxit.BoxitClient boxitClient;

	/// <summary>
	/// These five names match what GameSavesList.GetFilename builds for cloud ids 1 to 5 under
	/// Dropbox, for example the prefix followed by "3.sav" for id 3; the pull compares listing
	/// paths against them after stripping the leading slash.
	/// </summary>
	private string CLOUD_FILENAME_1 = GameSavesList.CLOUD_FILENAME_DROPBOX_PREFIX + "1.sav";
	private string CLOUD_FILENAME_2 = GameSavesList.CLOUD_FILENAME_DROPBOX_PREFIX + "2.sav";
	private string CLOUD_FILENAME_3 = GameSavesList.CLOUD_FILENAME_DROPBOX_PREFIX + "3.sav";
	private string CLOUD_FILENAME_4 = GameSavesList.CLOUD_FILENAME_DROPBOX_PREFIX + "4.sav";
	private string CLOUD_FILENAME_5 = GameSavesList.CLOUD_FILENAME_DROPBOX_PREFIX + "5.sav";

	/// <summary>
	/// -1 means no pull is being counted. A pull sets it to the number of matching cloud saves plus
	/// one, and each download, successful or failed, counts it down. At 0 the pull-complete
	/// callback fires and the counter goes back to -1.
	/// </summary>
	private int pendingDownloads = -1;



	//--------------------------------------------------------------------------------
	// Constructor
	//
	public BoxitWrapper(SystemRegistry reg, Boxit.BoxitClient theBoxitClient)
	{
		mReg = reg;
		boxitClient = theBoxitClient;
	}


	public string GetCloudName()
	{
		return "Dropbox";
	}



	//--------------------------------------------------------------------------------
	// IsLinked
	//
	public bool IsLinked()
	{
		return boxitClient.IsLinked;
	}



	//--------------------------------------------------------------------------------
	// Link
	//
	public void Link()
	{
		// Both callbacks forward to private handlers, so success refreshes the load/save panel and
		// failure shows the error; nothing here waits for the result.
		boxitClient.Link(delegate(long requestID, Boxit.oAuthToken token)
		                 {
			this.DelegateLinkSuccess(requestID, token);
		}, delegate(long requestID, string error)
		                 {
			this.DelegateLinkFailure(requestID, error);
		});
	}


	//--------------------------------------------------------------------------------
	// Unlink
	//
	public void Unlink()
	{
		boxitClient.Unlink();
	}


	//--------------------------------------------------------------------------------
	// DelegateLinkSuccess
	//
	private void DelegateLinkSuccess(long requestID, Boxit.oAuthToken token)
	{
		mReg.game.panelLoadSave.Refresh();
	}



	//--------------------------------------------------------------------------------
	// DelegateLinkFailure
	//
	private void DelegateLinkFailure(long requestID, string error)
	{
		// The error text is cut to at most 80 characters, including the trailing "...", so the
		// message box stays short.
		mReg.game.ShowMessageBox(string.Empty, "Link failed:" + Truncate(error, 80, "..."));
	}



	//--------------------------------------------------------------------------------
	// Truncate
	//
	public static string Truncate(string text, int maxLength, string suffix)
	{
		// Returns text unchanged when maxLength is 0 or less, when the suffix alone fills
		// maxLength, when text is null, or when text already fits; otherwise it keeps maxLength
		// minus the suffix length characters, trims trailing whitespace and appends the suffix.
		string truncatedString = text;
		
		if(maxLength > 0){
			int length = maxLength - suffix.Length;
			
			if(length <= 0){
				return truncatedString;
			}
			
			if(	text != null && 
			   	text.Length > maxLength )
			{
				// Example: a 100-character text with maxLength 80 and suffix "..." keeps the first
				// 77 characters, trims trailing spaces and adds "...", giving at most 80
				// characters.
				truncatedString = text.Substring(0, length).TrimEnd() + suffix;
			}
		}
		
		return truncatedString;
	}



	//--------------------------------------------------------------------------------
	// DownloadFile
	//
	public void DownloadFile(string filename)
	{
		if(!boxitClient.IsLinked){
			return;
		}
				
		// Downloads to a local path equal to the remote name, with the sync flag set; results go
		// to the same handlers the pull counter uses, so a download started here also counts down
		// a running pull.
		boxitClient.DownloadFile(Boxit.ROOT.AppFolder, filename, filename
		                         , new Boxit.SuccessDelegate<string>(this.DelegateDownloadFileSuccess)
		                         , new Boxit.FailureDelegate(this.DelegateDownloadFileFailure)
		                         , null  // warningCallback
		                         , null  // progressCallback
		                         , true	 // sync
		                         , null	 // nativeView (iOS)
		                         );

	}

	
	
	//--------------------------------------------------------------------------------
	// DownloadFileIfRemoteNewer
	//
	public void DownloadFileIfRemoteNewer(string filename)
	{
		if(!boxitClient.IsLinked){
			return;
		}
		
		// Used by the pull for each matching save; both download handlers decrement
		// pendingDownloads.
		boxitClient.DownloadFileIfRemoteNewer(Boxit.ROOT.AppFolder, filename, filename
		                                      , new Boxit.SuccessDelegate<string>(this.DelegateDownloadFileSuccess)
		                                      , new Boxit.FailureDelegate(this.DelegateDownloadFileFailure)
		                                      , null	// progressCallback
		                                      );

	}
	
	
	
	//--------------------------------------------------------------------------------
	// DelegateDownloadFileSuccess
	//
	private void DelegateDownloadFileSuccess(long requestID, string fullLocalFilePath)
	{
		// Failed downloads are counted down here as well, so the counter still reaches 0
		// and the pull-complete callback fires.
		if(pendingDownloads > 0){
			pendingDownloads--;
		}
		
		// Reaching 0 resets the counter to -1 before calling the panel, so a later callback
		// outside a pull does nothing; any exception thrown by the panel callback is swallowed.
		if(pendingDownloads == 0){
			pendingDownloads = -1;
			
			try{
				mReg.game.panelLoadSave.CallbackSynchronizePullComplete();
			}catch(Exception){
			}
		}
	}
	
	
	
	//--------------------------------------------------------------------------------
	// DelegateDownloadFileFailure
	//
	private void DelegateDownloadFileFailure(long requestID, string error)
	{
		Debug.Log("Download file error: " + error);
		// Passing a null path reuses the counting logic; the path is not read there.
		DelegateDownloadFileSuccess(requestID, null);
	}
	
	//--------------------------------------------------------------------------------
	// UploadFile
	//
	// return:
	//				>0	=	upload started
	//				0	=	no upload started
	//
	public long UploadFile(string filename)
	{
		// Returns 0 without a request when not linked; otherwise returns whatever the client
		// returns for the started upload.
		if(!boxitClient.IsLinked){
			return 0;
		}
		
		return boxitClient.UploadFile(Boxit.ROOT.AppFolder, filename, filename
		                              , new Boxit.SuccessDelegate<Boxit.MetaData>(this.DelegateUploadFileSuccess)
		                              , new Boxit.FailureDelegate(this.DelegateUploadFileFailure)
		                              , null	// progressCallback
		                              , true	// sync
		                              , null	// parentRevision
		                              , null	// fileSource
		                              );
	}
	
	
	
	//--------------------------------------------------------------------------------
	// DelegateUploadFileSuccess
	//
	public void DelegateUploadFileSuccess(long requestID, Boxit.MetaData metaData)
	{
	}
	
	
	
	//--------------------------------------------------------------------------------
	// DelegateUploadFileFailure
	//
	private void DelegateUploadFileFailure(long requestID, string error)
	{
		// Only upload failures reach the player; the success handler does nothing with the
		// returned metadata.
		mReg.game.ShowMessageBox(string.Empty, "Upload Failed: The save game was stored on the device only. ^Make sure you are connected to a network. ^^" + error);
	}
	
	
	//--------------------------------------------------------------------------------
	// SynchronizePull
	//
	public void SynchronizePull(bool silentMode)
	{
		if(!boxitClient.IsLinked){
			return;
		}
		
		// get meta-data from root in cloud
		if(silentMode){
			// In silent mode no failure callback is passed, so a failed listing shows nothing;
			// otherwise DelegateGetMetaDataFailure clears messages and shows a box. Both requests
			// read the app folder root with a file limit of 10 and hidden files included.
			boxitClient.GetMetaData(Boxit.ROOT.AppFolder
			                        , "/"
			                        , new Boxit.SuccessDelegate<Boxit.MetaData>(this.DelegateGetMetaDataSuccess)
			                        , null	// failureCallback
			                        , 10	// fileLimit
			                        , null	// hash
			                        , true	// includeHidden
			                        , false	// iOS native GUI
			                        , null	// parentRevision
			                        , null	// more
									);
		}else{
			boxitClient.GetMetaData(Boxit.ROOT.AppFolder
			                        , "/"
			                        , new Boxit.SuccessDelegate<Boxit.MetaData>(this.DelegateGetMetaDataSuccess)
			                        , new Boxit.FailureDelegate(this.DelegateGetMetaDataFailure)
			                        , 10	// fileLimit
			                        , null	// hash
			                        , true	// includeHidden
			                        , false	// iOS native GUI
			                        , null	// parentRevision
			                        , null	// more
									);
		}
	}



	//--------------------------------------------------------------------------------
	// DelegateGetMetaDataSuccess
	//
	public void DelegateGetMetaDataSuccess(long requestID, Boxit.MetaData metaData)
	{
		try{
			// The listing is walked twice, first to count matches and then to start downloads, so
			// the counter is complete before any download callback can decrement it. Any
			// exception, for example from a null listing, ends the handler silently.
			int size = metaData.Contents.Count;
			
			// first calculate pending downloads
			for(int i=0; i < size; i++){
				
				string path = metaData.Contents[i].Path;
				// Listing paths start with '/', which the stored names do not, so it is stripped
				// before comparing.
				path = path.TrimStart('/');
				
				if(path.Equals(CLOUD_FILENAME_1) ||
				   path.Equals(CLOUD_FILENAME_2) ||
				   path.Equals(CLOUD_FILENAME_3) ||
				   path.Equals(CLOUD_FILENAME_4) ||
				   path.Equals(CLOUD_FILENAME_5) ){
					
					// Starting from -1, the first match brings the counter to 0; with three
					// matches it ends the loop at 2.
					pendingDownloads++;
				}
			}
			// When at least one save matched, this adds one, so three matches leave 3 pending;
			// with no match the counter stays -1 and no pull-complete callback is triggered from
			// here.
			if(pendingDownloads >= 0){
				pendingDownloads++;	// add one for the ToC file
			}

			
			// download files if remote change time is newer than local
			for(int i=0; i < size; i++){
				
				string path = metaData.Contents[i].Path;
				path = path.TrimStart('/');
				
				if(path.Equals(CLOUD_FILENAME_1) ||
				   path.Equals(CLOUD_FILENAME_2) ||
				   path.Equals(CLOUD_FILENAME_3) ||
				   path.Equals(CLOUD_FILENAME_4) ||
				   path.Equals(CLOUD_FILENAME_5) ){
					
					// Requests only names counted in the first pass, so each request lines up with
					// one unit of the counter.
					DownloadFileIfRemoteNewer(path);
				}
			}
		}catch(Exception){
		}
	}



	//--------------------------------------------------------------------------------
	// DelegateGetMetaDataFailure
	//
	public void DelegateGetMetaDataFailure(long requestID, string error)
	{
		// Clears queued messages before showing the error.
		mReg.game.messageDisplayer.RemoveAllMessages();
		mReg.game.ShowMessageBox(string.Empty, "List of cloud files could not be retrieved.^Make sure you are connected to a network.");
	}



	//--------------------------------------------------------------------------------
	// LoadFromCloudFile
	//
	public byte[] LoadFromCloudFile(string filename)
	{
		return null;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// SaveToCloudFile
	//
	public void SaveToCloudFile(string filename, byte[] byteArray)
	{
	}

	
	
	//--------------------------------------------------------------------------------
	// DelteFile
	//
	public void DelteFile(string filename)
	{
		// Results go to empty handlers, so neither success nor failure of the delete is reported.
		boxitClient.Delete(Boxit.ROOT.AppFolder, filename, 
		                   new Boxit.SuccessDelegate<Boxit.MetaData>(this.DelegateDeleteFileSuccess)
		                   , new Boxit.FailureDelegate(this.DelegateDeleteFileFailure)
		                   , null // nativeView (iOS)
		                   );
	}
	
	
	
	//--------------------------------------------------------------------------------
	// DelegateDeleteFileSuccess
	//
	public void DelegateDeleteFileSuccess(long requestID, Boxit.MetaData metaData)
	{
	}
	
	
	
	//--------------------------------------------------------------------------------
	// DelegateDeleteFileFailure
	//
	public void DelegateDeleteFileFailure(long requestID, string error)
	{
	}
	
	//--------------------------------------------------------------------------------
	// ExistsFile
	//
	public bool ExistsFile(string filename)
	{
		return true;
	}
}
