namespace Dandara.Save
{
	/// <summary>
	/// Called by a file system whenever its contents or readiness changed.
	/// </summary>
	public delegate void DelFileSystemUpdated();

	/// <summary>
	/// A place where save files are kept, by name, as bytes. It may need time to be ready
	/// (IsReady) and may be synced again with its storage (ReSync).
	/// </summary>
	public interface IFileSystem
	{
		void ConfigCallback(DelFileSystemUpdated systemUpdated);
		void ReSync();
		bool CanMultipleReSync();
		bool IsReady();
		bool HasFile(string fileName);
		void Delete(string fileName);
		void Save(string fileName, byte[] data);
		byte[] Load(string fileName);
		void Dispose();
	}
}
