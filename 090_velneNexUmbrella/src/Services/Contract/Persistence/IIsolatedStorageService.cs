/*
 * File and directory operations on isolated storage, shaped like
 * System.IO.IsolatedStorage.IsolatedStorageFile, plus the store's quota and free space.
 */
using System;
using System.IO;

namespace velneNex.Umbrella.Services.Contract.Persistence
{
	public interface IIsolatedStorageService
	{
		Int64 AvailableFreeSpace { get; }
		Int64 Quota { get; }

		// Methods
		void CopyFile(String sourceFileName, String destinationFileName);
		/// <summary>
		/// The two-argument overload above leaves out the overwrite choice.
		/// </summary>
		void CopyFile(String sourceFileName, String destinationFileName, Boolean overwrite);
		void CreateDirectory(String dir);
		Stream CreateFile(String path);
		void DeleteDirectory(String dir);
		void DeleteFile(String file);
		Boolean DirectoryExists(String path);
		Boolean FileExists(String path);
		DateTimeOffset GetCreationTime(String path);
		String[] GetDirectoryNames();
		String[] GetDirectoryNames(String searchPattern);
		String[] GetFileNames();
		String[] GetFileNames(String searchPattern);
		DateTimeOffset GetLastAccessTime(String path);
		DateTimeOffset GetLastWriteTime(String path);
		Boolean IncreaseQuotaTo(Int64 newQuotaSize);
		void MoveDirectory(String sourceDirectoryName, String destinationDirectoryName);
		void MoveFile(String sourceFileName, String destinationFileName);

		/// <summary>
		/// Each overload adds a parameter to the FileMode: first FileAccess, then FileShare.
		/// </summary>
		Stream OpenFile(String path, FileMode mode);
		Stream OpenFile(String path, FileMode mode, FileAccess access);
		Stream OpenFile(String path, FileMode mode, FileAccess access, FileShare share);
	}
}
