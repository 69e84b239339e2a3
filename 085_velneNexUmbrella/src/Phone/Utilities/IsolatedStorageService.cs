/*
 * Implements IIsolatedStorageService by forwarding each call to the application's user store from
 * IsolatedStorageFile.GetUserStoreForApplication. The store is kept in a static field filled
 * through Lazy.Get on first use, so all instances of this class share one store handle. Every
 * member is an explicit interface implementation, reachable only through an
 * IIsolatedStorageService reference. MoveFile is the one method that does more than forward: it
 * creates the destination directory before moving.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using velneNex.Umbrella.Services.Contract.Persistence;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Phone.Utilities
{
	public class IsolatedStorageService : IIsolatedStorageService
	{
		/// <summary>
		/// Static, so one store serves the whole application; nothing here disposes it.
		/// </summary>
		static IsolatedStorageFile _store;
		private static IsolatedStorageFile Store
		{
			get { return Lazy.Get( ref _store, () => IsolatedStorageFile.GetUserStoreForApplication() ); }
		}

		/// <summary>
		/// Bytes left in the store.
		/// </summary>
		long IIsolatedStorageService.AvailableFreeSpace
		{
			get { return Store.AvailableFreeSpace; }
		}

		/// <summary>
		/// Total store size in bytes.
		/// </summary>
		long IIsolatedStorageService.Quota
		{
			get { return Store.Quota; }
		}

		void IIsolatedStorageService.CopyFile( string sourceFileName, string destinationFileName )
		{
			Store.CopyFile( sourceFileName, destinationFileName );
		}

		void IIsolatedStorageService.CopyFile( string sourceFileName, string destinationFileName, bool overwrite )
		{
			Store.CopyFile( sourceFileName, destinationFileName, overwrite );
		}

		void IIsolatedStorageService.CreateDirectory( string dir )
		{
			Store.CreateDirectory( dir );
		}

		/// <summary>
		/// The returned stream belongs to the caller, who must dispose it.
		/// </summary>
		Stream IIsolatedStorageService.CreateFile( string path )
		{
			return Store.CreateFile( path );
		}

		void IIsolatedStorageService.DeleteDirectory( string dir )
		{
			Store.DeleteDirectory( dir );
		}

		void IIsolatedStorageService.DeleteFile( string file )
		{
			Store.DeleteFile( file );
		}

		bool IIsolatedStorageService.DirectoryExists( string path )
		{
			return Store.DirectoryExists( path );
		}

		bool IIsolatedStorageService.FileExists( string path )
		{
			return Store.FileExists( path );
		}

		DateTimeOffset IIsolatedStorageService.GetCreationTime( string path )
		{
			return Store.GetCreationTime( path );
		}

		string[] IIsolatedStorageService.GetDirectoryNames()
		{
			return Store.GetDirectoryNames();
		}

		string[] IIsolatedStorageService.GetDirectoryNames( string searchPattern )
		{
			return Store.GetDirectoryNames( searchPattern );
		}

		string[] IIsolatedStorageService.GetFileNames()
		{
			return Store.GetFileNames();
		}

		string[] IIsolatedStorageService.GetFileNames( string searchPattern )
		{
			return Store.GetFileNames( searchPattern );
		}

		DateTimeOffset IIsolatedStorageService.GetLastAccessTime( string path )
		{
			return Store.GetLastAccessTime( path );
		}

		DateTimeOffset IIsolatedStorageService.GetLastWriteTime( string path )
		{
			return Store.GetLastWriteTime( path );
		}

		/// <summary>
		/// Returns the store's answer, true only when the quota was raised.
		/// </summary>
		bool IIsolatedStorageService.IncreaseQuotaTo( long newQuotaSize )
		{
			return Store.IncreaseQuotaTo( newQuotaSize );
		}

		void IIsolatedStorageService.MoveDirectory( string sourceDirectoryName, string destinationDirectoryName )
		{
			Store.MoveDirectory( sourceDirectoryName, destinationDirectoryName );
		}

		void IIsolatedStorageService.MoveFile( string sourceFileName, string destinationFileName )
		{
			// IsolatedStorageFile.MoveFile fails when the destination directory is missing;
			// creating a directory that already exists does nothing.
			Store.CreateDirectory( Path.GetDirectoryName( destinationFileName ) );
			Store.MoveFile( sourceFileName, destinationFileName );
		}

		Stream IIsolatedStorageService.OpenFile( string path, FileMode mode )
		{
			return Store.OpenFile( path, mode );
		}

		Stream IIsolatedStorageService.OpenFile( string path, FileMode mode, FileAccess access )
		{
			return Store.OpenFile( path, mode, access );
		}

		/// <summary>
		/// The share mode lets FileLogger keep a log readable while it writes to it.
		/// </summary>
		Stream IIsolatedStorageService.OpenFile( string path, FileMode mode, FileAccess access, FileShare share )
		{
			return Store.OpenFile( path, mode, access, share );
		}
	}
}
