/// <summary>
/// Cloud file storage: loading and saving byte arrays by file name, linking, upload, download, pull
/// synchronization, existence checks and deletion.
/// </summary>
public interface IMyCloud
{
	byte[] LoadFromCloudFile(string filename);

	void SaveToCloudFile(string filename, byte[] byteArray);

	void Link();

	bool IsLinked();

	void DownloadFile(string filename);

	long UploadFile(string filename);

	void SynchronizePull(bool silentMode);

	string GetCloudName();

	void DelteFile(string filename);

	bool ExistsFile(string filename);
}
