// Stand-in for the Boxit cloud client. The remote app folder is a local folder,
// persistentDataPath/cloud; each call does its work there at once and reports through
// its success or failure delegate. Link is a sign-in service and is not rebuilt: it links without
// asking, and the link is kept as a marker file, as a client keeps its token.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Boxit
{
	public enum ROOT { AppFolder }

	public delegate void SuccessDelegate<T>(long requestID, T result);
	public delegate void FailureDelegate(long requestID, string error);
	public delegate void WarningDelegate(long requestID, string warning);
	public delegate void ProgressDelegate(long requestID, float progress);

	public class oAuthToken {}

	public class MetaData
	{
		public string Path;
		public List<MetaData> Contents = new List<MetaData>();
	}

	public class BoxitClient : MonoBehaviour
	{
		private long lastRequestID;

		string Remote(string path)
		{
			string folder = Local("cloud");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, path.TrimStart('/'));
		}

		string Local(string path) { return Path.Combine(Application.persistentDataPath, path); }

		string TokenFile { get { return Local("boxit.token"); } }

		public bool IsLinked { get { return File.Exists(TokenFile); } }

		public void Link(SuccessDelegate<oAuthToken> successCallback, FailureDelegate failureCallback)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(TokenFile, string.Empty);
			successCallback(++lastRequestID, new oAuthToken());
		}

		public void Unlink() { File.Delete(TokenFile); }

		/// <summary>Runs a file operation and reports its outcome through the delegates.</summary>
		long Run<T>(Func<T> operation, SuccessDelegate<T> successCallback, FailureDelegate failureCallback)
		{
			long id = ++lastRequestID;
			T result;
			try {
				result = operation();
			}
			catch (Exception e) {
				if (failureCallback != null)
					failureCallback(id, e.Message);
				return id;
			}
			if (successCallback != null)
				successCallback(id, result);
			return id;
		}

		public long UploadFile(ROOT root, string localPath, string remotePath, SuccessDelegate<MetaData> successCallback, FailureDelegate failureCallback,
			ProgressDelegate progressCallback = null, bool sync = true, string parentRevision = null, object fileSource = null)
		{
			return Run(delegate {
				File.Copy(Local(localPath), Remote(remotePath), true);
				return Describe(remotePath);
			}, successCallback, failureCallback);
		}

		public long DownloadFile(ROOT root, string remotePath, string localPath, SuccessDelegate<string> successCallback, FailureDelegate failureCallback,
			WarningDelegate warningCallback = null, ProgressDelegate progressCallback = null, bool sync = true, object nativeView = null)
		{
			return Run(delegate {
				File.Copy(Remote(remotePath), Local(localPath), true);
				return Local(localPath);
			}, successCallback, failureCallback);
		}

		/// <summary>Copies the remote file back only when it is newer than the local copy.</summary>
		public long DownloadFileIfRemoteNewer(ROOT root, string remotePath, string localPath, SuccessDelegate<string> successCallback, FailureDelegate failureCallback,
			ProgressDelegate progressCallback = null)
		{
			return Run(delegate {
				if (!File.Exists(Local(localPath)) || File.GetLastWriteTimeUtc(Remote(remotePath)) > File.GetLastWriteTimeUtc(Local(localPath)))
					File.Copy(Remote(remotePath), Local(localPath), true);
				return Local(localPath);
			}, successCallback, failureCallback);
		}

		public long GetMetaData(ROOT root, string path, SuccessDelegate<MetaData> successCallback, FailureDelegate failureCallback, int fileLimit = 10000,
			string hash = null, bool includeHidden = false, bool nativeGUI = false, string parentRevision = null, object more = null)
		{
			return Run(delegate {
				MetaData folder = new MetaData();
				folder.Path = path;
				foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Remote(path + "/x"))))
					folder.Contents.Add(Describe(Path.GetFileName(file)));
				return folder;
			}, successCallback, failureCallback);
		}

		public long Delete(ROOT root, string path, SuccessDelegate<MetaData> successCallback, FailureDelegate failureCallback, object nativeView = null)
		{
			return Run(delegate {
				MetaData m = Describe(path);
				File.Delete(Remote(path));
				return m;
			}, successCallback, failureCallback);
		}

		MetaData Describe(string path)
		{
			MetaData m = new MetaData();
			m.Path = "/" + path.TrimStart('/');
			return m;
		}
	}
}
