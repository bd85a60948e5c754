/*
 * Combines two stores, each built through its parameterless constructor, into one IFileSystem that
 * writes to both and reads from the first when it can. Every save and delete goes to both, the
 * second one under the prefix given to the constructor. A file counts as present if either store
 * has it, but the pair is ready only when both are. Update callbacks from either store are
 * forwarded to the single callback set by ConfigCallback.
 */
namespace Dandara.Save
{
	public class FileSystemMirrored<FirstTrySystemType, SecondTrySystemType> : IFileSystem
		where FirstTrySystemType : IFileSystem, new()
		where SecondTrySystemType : IFileSystem, new()
	{
		private FirstTrySystemType _firstTrySystem;
		private SecondTrySystemType _secondTrySystem;
		private DelFileSystemUpdated _systemUpdated;

		private string _secondTryPrefix = string.Empty;

		public FileSystemMirrored(string secondTryPrefix)
		{
			_firstTrySystem = new FirstTrySystemType();
			_secondTrySystem = new SecondTrySystemType();
			_secondTryPrefix = secondTryPrefix;
		}

		public void ConfigCallback(DelFileSystemUpdated systemUpdated)
		{
			_systemUpdated = systemUpdated;
			_firstTrySystem.ConfigCallback(SystemUpdated);
			_secondTrySystem.ConfigCallback(SystemUpdated);
		}

		public void ReSync()
		{
			_firstTrySystem.ReSync();
			_secondTrySystem.ReSync();
		}

		public bool CanMultipleReSync()
		{
			return _firstTrySystem.CanMultipleReSync() || _secondTrySystem.CanMultipleReSync();
		}

		public bool IsReady()
		{
			return _firstTrySystem.IsReady() && _secondTrySystem.IsReady();
		}

		public bool HasFile(string fileName)
		{
			return _firstTrySystem.HasFile(fileName) || _secondTrySystem.HasFile(_secondTryPrefix + fileName);
		}

		public void Delete(string fileName)
		{
			_firstTrySystem.Delete(fileName);
			_secondTrySystem.Delete(_secondTryPrefix + fileName);
		}

		public void Save(string fileName, byte[] data)
		{
			_firstTrySystem.Save(fileName, data);
			_secondTrySystem.Save(_secondTryPrefix + fileName, data);
		}

		public byte[] Load(string fileName)
		{
			// The prefixed copy in the second store is read only when the first store lacks the
			// file or returns null.
			byte[] data = null;
			if (_firstTrySystem.HasFile(fileName))
			{
				data = _firstTrySystem.Load(fileName);
			}

			if (data == null && _secondTrySystem.HasFile(_secondTryPrefix + fileName))
			{
				data = _secondTrySystem.Load(_secondTryPrefix + fileName);
			}

			return data;
		}


		public void Dispose()
		{
			_firstTrySystem.Dispose();
			_secondTrySystem.Dispose();
		}

		private void SystemUpdated()
		{
			if (_systemUpdated != null)
				_systemUpdated();
		}
	}
}
