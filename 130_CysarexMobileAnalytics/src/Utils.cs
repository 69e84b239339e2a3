using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;


namespace Cysarex.Mobile.Analytics
{
    /// <summary>
    /// WTLogLevel
    /// This enum defines which log levels to capture and properly log
    /// during SDK internal logging
    /// </summary>
    [Flags]
    public enum WTLogLevel
    {
        /// <summary>
        /// Enable Logging for Error messages
        /// </summary>
        ERROR = 0x01,   /// Capture Error messages in the logs

        /// <summary>
        /// Enable Logging for warning messages
        /// </summary>
        WARNING = 0x02, /// Capture warning messages in the logs
        
        /// <summary>
        /// Enable Logging for informational messages
        /// Note that this can create large but informative logs.
        /// </summary>
        INFO = 0x04, /// Capture informational messages in the logs

        /// <summary>
        /// Enable Logging for debugging messages.
        /// Note that this can create large logs but may include useful debugging
        /// information.
        /// </summary>
        DEBUG = 0x08, /// Capture debugging messages in the logs
    }
}

namespace Cysarex.Mobile.Analytics.Storeage
{
    /// <summary>
    /// Contract for the SDK's file storage. Paths passed to these members are relative to the SDK's
    /// own storage root, never absolute device paths.
    /// </summary>
    public interface IWTFileSystemController
    {
        /// <summary>
        ///  Serialize an arbitrary object into a named file.
        ///  
        ///  This will serialize the object using JSON syntax
        ///  into the requested file.  
        ///  
        ///  The file will exist in the rootdir /PANTO/Appid defined outside this subsystem.
        ///  
        ///  If the filename contains directories they will be created.  The sdk owns these directories.
        ///  This is typically used to store EVF's/queues
        ///  
        ///  For a json reference see: http://www.json-buddy.com/online.htm
        ///  
        ///  @sa class IsolatedStorageController
        ///  </summary>
        /// <param name="p">a JSON derived object to serialize</param>
        /// <param name="filename">a filename anywhere in the sdk visible filesystem</param>
        void SerializeClassToFile(object p, string filename);


        /// <summary>
        ///  Deserialize an arbitrary object from a specified file.  
        ///  
        ///  This object will create an object deriving from dynamic.  You may need to case
        ///  the response to your specific type from the API.
        ///  
        ///  This function takes an optional parameter
        ///  exceptionHandler.  If specified, this function will be called when
        ///  serialization fails.  The first parameter of the 
        ///  delegate is the exception and the second is the subcomponent
        ///  that failed to serialize.  
        ///  
        ///  For details on serialization, see deserializeClassToFile
        ///  @Sa deserializeClassToFile
        ///  </summary>
        /// <param name="filename">a JSON derived object to serialize</param>
        /// <param name="exceptionHandler">If specified, this function will be called when
        ///  serialization fails.  The first parameter of the 
        ///  delegate is the exception and the second is the subcomponent
        ///  that failed to serialize.  
        /// </param>
        /// <returns>a dynamic object constructed from the filename</returns>
        object DeserializeClassFromFile(string filename, Action<Exception, string> exceptionHandler=null);
        
        /// <summary>
        /// Get recursive directory listing for a directory.  Returns list
        /// of directory entries.  This is roughly eqivalent to ls -R.
        /// </summary>
        /// <param name="rootdir">Root directory to start walking</param>
        /// <param name="recursive">If true, walk tree</param>
        /// <returns>List of directories</returns>
        List<string> LsDir(string rootdir="", string pattern="*", bool recursive = false);

        /// <summary>
        /// Creates the named directory under the SDK storage root. The empty default names the root
        /// itself.
        /// </summary>
        void MkDir(string directoryName = "");
        
        /// <summary>
        /// Get recursive directory listing for a file.  Returns list
        /// of file entries.  This is roughly eqivalent to ls -R for files.
        /// </summary>
        /// <param name="rootdir">Root directory to start walking</param>
        /// <param name="recursive">If true, walk tree</param>
        /// <returns>List of files</returns>
        List<string> LsFiles(string rootdir = "", string pattern="*", bool recursive = false);

        /// <summary>
        /// Remove a file in the local filesystem sdk visable area.  Ideally, this filesystem
        /// is specific to the AppId so that the SDK will not consume most of the device.
        /// However, it can consume a lot of the root partition if no provisions are made.  An 
        /// AppID should not be shared between different versions of the same application.
        /// </summary>
        /// <param name="filename">The filename to remove</param>
        void RmFile(string filename);
    }

    /// <summary>
    /// STead of working with rules and customs we walk the file system creating .dcsid directories with WTUIIDs
    /// In that directory, we create an "Objects" directory with a file that is the serialized object
    /// and a metadata file that contains instructions about how to fold if required.  This can vary based on context.
    /// 
    /// The object itself.  Yeah, it needs to be property based and serializable.  For a classet we need to
    /// invoke a static function on load that can "fix up" the serialization so that .NET rehydrates the original type.
    /// </summary>
    public interface IWTStoreable
    {
        /// <summary>
        /// Name that identifies this object in storage. It should stay the same across runs,
        /// because a different value is treated as a different stored object.
        /// </summary>
        string uniqueName();
        /// <summary>
        /// Flattens the object's state into string pairs for storage. Every value must be a string,
        /// so numbers and other types need a format that SetObjectData can parse back.
        /// </summary>
        Dictionary<string, string> GetObjectData();
        /// <summary>
        /// Restores state from pairs produced by GetObjectData. The dictionary may come from an
        /// older save and lack some keys, so implementations should not assume every key is
        /// present.
        /// </summary>
        void SetObjectData(Dictionary<string, string> dataDic);
    }
}
