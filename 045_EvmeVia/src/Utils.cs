/*
 * Keeps a queue of message lines and a numeric sender id in the application's isolated storage
 * under a "Renvario" folder, and reports whether a network is available. The folder's absence is
 * what marks a first run. GetMessagesFromStorageFile creates the folder and an empty message file
 * when they are missing, and SaveMessagesToStorageFile then overwrites that file. GetSenderId
 * returns the stored id or generates a new one. All methods share one static storage handle.
 */
using Microsoft.Phone.Net.NetworkInformation;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.IO;

namespace EvmeVia
{
    class Utils
    {
        /// <summary>
        /// Obtained once, when the class is first used, and shared by every method below.
        /// </summary>
        static IsolatedStorageFile _myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
        private const string _messageFileName = "Renvario\\message.log";
        private const string _senderIdFileName = "Renvario\\senderid.log";

        /// <summary>
        /// Stays true only until the folder is created by CreateStorageFileFolder or
        /// GetMessagesFromStorageFile.
        /// </summary>
        public static bool IsFirstRun()
        {
            return !_myIsolatedStorage.DirectoryExists("Renvario");
        }

        public static Queue<string> GetMessagesFromStorageFile()
        {
            Queue<string> theMessages = new Queue<string>();
            if (!_myIsolatedStorage.DirectoryExists("Renvario"))
            {
                CreateStorageFileFolder();
            }
            // On a missing file, this creates an empty one so later opens succeed, and returns an
            // empty queue.
            if (!_myIsolatedStorage.FileExists(_messageFileName))
            {
                using (StreamWriter _myStreamWriter = new StreamWriter(new IsolatedStorageFileStream(_messageFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, _myIsolatedStorage)))
                {
                    _myStreamWriter.Close();
                }
                return theMessages;
            }
            else
            {
                IsolatedStorageFileStream _mySelectedFile = _myIsolatedStorage.OpenFile(_messageFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                using (StreamReader _myStreamReader = new StreamReader(_mySelectedFile))
                {
                    string theMsg;
                    // Each line becomes one queue entry in file order, so a message that contains
                    // a line break comes back as several entries.
                    while ((theMsg = _myStreamReader.ReadLine()) != null)
                    {
                        theMessages.Enqueue(theMsg);
                    }
                    _mySelectedFile.Close();
                }
                return theMessages;
            }
        }


        public static void SaveMessagesToStorageFile(Queue<string> messages)
        {
            // Without the folder or with a null queue this does nothing; otherwise Create
            // truncates the file, so it ends up holding exactly the queue's current contents,
            // front first.
            if (_myIsolatedStorage.DirectoryExists("Renvario") && messages != null)
            {
                IsolatedStorageFileStream _mySelectedFile = _myIsolatedStorage.OpenFile(_messageFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                using (StreamWriter _myStreamWriter = new StreamWriter(_mySelectedFile))
                {
                    foreach (string theMsg in messages)
                    {
                        _myStreamWriter.WriteLine(theMsg);
                    }
                    _myStreamWriter.Close();
                }
            }
        }

        public static void CreateStorageFileFolder()
        {
            if (!_myIsolatedStorage.DirectoryExists("Renvario"))
            {
                _myIsolatedStorage.CreateDirectory("Renvario");
            }
        }

        public static string GetSenderId()
        {
            if (_myIsolatedStorage.FileExists(_senderIdFileName))
            {
                IsolatedStorageFileStream _mySelectedFile = _myIsolatedStorage.OpenFile(_senderIdFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                string _senderIdStr = "";
                using (StreamReader _myStreamReader = new StreamReader(_mySelectedFile))
                {
                    _senderIdStr = _myStreamReader.ReadLine();
                    _mySelectedFile.Close();
                }

                // A missing or empty first line falls through to GenerateSenderId, which
                // overwrites the file.
                if (!string.IsNullOrEmpty(_senderIdStr))
                {
                    return _senderIdStr;
                }
            }
            return GenerateSenderId();
        }

        private static string GenerateSenderId()
        {
            string _senderIdStr = Guid.NewGuid().ToString().Replace("-", "");
            // Keeps the last 16 hex digits of the 32-digit GUID, which fit exactly into 64 bits.
            _senderIdStr = _senderIdStr.Substring(_senderIdStr.Length - 16);
            // Parses those digits as a signed Int64 and writes it in decimal; "000000000000000a"
            // gives 10, giving "10", while digits with the top bit set parse as negative and
            // Math.Abs removes the sign.
            _senderIdStr = (Math.Abs(Convert.ToInt64(_senderIdStr, 16))).ToString();

            // The id is only stored once the Renvario folder exists. Before that, every call
            // produces a new id.
            if (_myIsolatedStorage.DirectoryExists("Renvario"))
            {
                using (StreamWriter _myStreamWriter = new StreamWriter(new IsolatedStorageFileStream(_senderIdFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, _myIsolatedStorage)))
                {
                    _myStreamWriter.WriteLine(_senderIdStr);
                    _myStreamWriter.Close();
                }
            }
            return _senderIdStr;
        }

        public static bool IsNetworkAvailable()
        {
            // Reads the phone platform's DeviceNetworkInformation at the moment of the call; the
            // value is not cached.
            return DeviceNetworkInformation.IsNetworkAvailable;
        }
    }
}
