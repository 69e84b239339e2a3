// Stands in for the native Nokia.SpamFilter.Win32Prt.CWin32Prt: the spam filter's Win32 file calls. Files are real
// files; a phone path is taken from where the program runs (the host runs in the app's data folder), so
// \Data\SharedData\OEM\Public\SpamFilter is Data/SharedData/OEM/Public/SpamFilter there and C:/Data/... is C:/Data/....
// The record files: a number list (black, white, allow list) holds a number a line; the settings file a NAME=VALUE
// line per setting; the last update file its time; a blocked-call record is fixed-size (the number in 32 UTF-16
// characters, then the call type, year, month, day, hour, minute, second and millisecond as 32-bit integers), a
// blocked-message record the same with the text in 512 characters after the number. One file of each type is open
// at a time (OpenFile .. CloseFile). IsChinaVariant answers from the SIM that PHONE_SIM gives (MCC 460 is China;
// no SIM: unknown).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Nokia.SpamFilter.Win32Prt
{
    public static class CWin32Prt
    {
        private const int NumberChars = 32;
        private const int ContentChars = 512;

        private sealed class Handle
        {
            public byte[] Data;
            public int Position;
            public FileStream Out;
        }

        private static readonly Dictionary<TxtFileType, Handle> handles = new Dictionary<TxtFileType, Handle>();

        internal static string Local(string path)
        {
            string local = path.Replace('\\', '/');
            return path.StartsWith("\\") ? local.TrimStart('/') : local;
        }

        public static bool? IsChinaVariant()
        {
            string sim = Environment.GetEnvironmentVariable("PHONE_SIM");
            if (string.IsNullOrEmpty(sim)) return null;
            return sim.Split(',')[0].Trim() == "460";
        }

        #region Files

        public static FileOperationResult ReadFile(string path) { return Do(() => File.ReadAllText(Local(path))); }
        public static FileOperationResult WriteFile(string path, string content) { return Do(() => { File.WriteAllText(Local(path), content); return null; }); }
        public static FileOperationResult RemoveFile(string path) { return Do(() => { File.Delete(Local(path)); return null; }); }
        public static FileOperationResult MoveFile(string from, string to) { return Do(() => { File.Move(Local(from), Local(to)); return null; }); }
        public static FileOperationResult CopyFile(string from, string to) { return Do(() => { File.Copy(Local(from), Local(to), true); return null; }); }
        public static FileOperationResult CreateFolder(string path) { return Do(() => { Directory.CreateDirectory(Local(path)); return null; }); }

        public static FileOperationResult DeleteAllFilesInFolder(string path)
        {
            return Do(() =>
            {
                foreach (string file in Directory.GetFiles(Local(path))) File.Delete(file);
                return null;
            });
        }

        public static TxtFileOperationResult IsFileExist(string path)
        {
            return new TxtFileOperationResult { Success = File.Exists(Local(path)) };
        }

        public static FileAttributeResult GetFileInfomation(string path)
        {
            string local = Local(path);
            FileSystemInfo info = File.Exists(local) ? new FileInfo(local) : Directory.Exists(local) ? new DirectoryInfo(local) : null;
            if (info == null) return new FileAttributeResult();
            DateTime t = info.CreationTime;
            return new FileAttributeResult
            {
                Success = true, Year = t.Year, Month = t.Month, Day = t.Day, Hour = t.Hour, Minute = t.Minute, Second = t.Second,
                Millisecond = t.Millisecond, FileSize = info is FileInfo ? ((FileInfo)info).Length : 0
            };
        }

        public static string GetLastErrorMessage(int error)
        {
            switch (error)
            {
                case 2: return "The system cannot find the file specified.";
                case 3: return "The system cannot find the path specified.";
                case 5: return "Access is denied.";
                default: return "Cannot create a file when that file already exists.";
            }
        }

        private static FileOperationResult Do(Func<string> action)
        {
            try
            {
                return new FileOperationResult { Success = true, Content = action() };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                int error = e is FileNotFoundException ? 2 : e is DirectoryNotFoundException ? 3 : e is UnauthorizedAccessException ? 5 : 183;
                return new FileOperationResult { LastError = error };
            }
        }

        #endregion

        #region Record files

        public static int GetBlockedCallRecordSize() { return NumberChars * 2 + 8 * 4; }
        public static int GetBlockedMessageRecordSize() { return (NumberChars + ContentChars) * 2 + 8 * 4; }

        /// <summary>Opens the file of the type for reading, or for writing (appending, or a new file).</summary>
        public static TxtFileOperationResult OpenFile(string path, TxtFileType type, bool read, bool overwrite)
        {
            CloseFile(type);
            try
            {
                Handle handle = read ? new Handle { Data = File.ReadAllBytes(Local(path)) }
                    : new Handle { Out = new FileStream(Local(path), overwrite ? FileMode.Create : FileMode.Append) };
                lock (handles) handles[type] = handle;
                return new TxtFileOperationResult { Success = true };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new TxtFileOperationResult();
            }
        }

        public static TxtFileOperationResult CloseFile(TxtFileType type)
        {
            Handle handle;
            lock (handles)
            {
                if (!handles.Remove(type, out handle)) return new TxtFileOperationResult();
            }
            if (handle.Out != null) handle.Out.Dispose();
            return new TxtFileOperationResult { Success = true };
        }

        public static NumberListFileResult ReadAllNumberRecords(TxtFileType type)
        {
            string[] lines = Lines(type);
            return lines == null ? new NumberListFileResult() : new NumberListFileResult { Success = true, callNumber = string.Join(";", lines) };
        }

        public static TxtFileOperationResult WriteOneNumberRecord(string number, TxtFileType type)
        {
            return Write(type, Encoding.UTF8.GetBytes(number + "\n"));
        }

        public static SettingsFileResult ReadSettingRecord()
        {
            SettingsFileResult result = new SettingsFileResult();
            string[] lines = Lines(TxtFileType.TXTFILE_SETTINGS);
            if (lines == null) return result;
            foreach (string line in lines)
            {
                int equals = line.IndexOf('=');
                FieldInfo field = equals > 0 ? typeof(SettingsFileData).GetField(line.Substring(0, equals)) : null;
                if (field != null) field.SetValue(result, field.FieldType == typeof(bool) ? (object)bool.Parse(line.Substring(equals + 1)) : line.Substring(equals + 1));
            }
            result.Success = true;
            return result;
        }

        public static TxtFileOperationResult WriteSettingRecord(SettingsFileData settings)
        {
            string text = string.Concat(typeof(SettingsFileData).GetFields().Select(f => f.Name + "=" + f.GetValue(settings) + "\n"));
            return Write(TxtFileType.TXTFILE_SETTINGS, Encoding.UTF8.GetBytes(text));
        }

        public static LastUpdateFileResult ReadLastUpdateFile()
        {
            string[] lines = Lines(TxtFileType.TXTFILE_LASTUPDATE);
            return lines == null ? new LastUpdateFileResult() : new LastUpdateFileResult { Success = true, LatestKeywordUpdateTime = lines.FirstOrDefault() };
        }

        public static TxtFileOperationResult WriteLastUpdateFile(LastUpdateFileData data)
        {
            return Write(TxtFileType.TXTFILE_LASTUPDATE, Encoding.UTF8.GetBytes(data.LatestKeywordUpdateTime + "\n"));
        }

        public static BlockCallFileResult ReadOneBlockCallRecord()
        {
            BlockCallFileResult result = new BlockCallFileResult();
            result.Success = ReadRecord(TxtFileType.TXTFILE_BLOCKEDCALL, result, null, out result.TXTEOF);
            return result;
        }

        public static BlockMessageFileResult ReadOneBlockMessageRecord()
        {
            BlockMessageFileResult result = new BlockMessageFileResult();
            result.Success = ReadRecord(TxtFileType.TXTFILE_BLOCKEDMESSAGE, result, result, out result.TXTEOF);
            return result;
        }

        public static TxtFileOperationResult WriteOneBlockCallRecord(BlockCallFileData record)
        {
            return Write(TxtFileType.TXTFILE_BLOCKEDCALL, Record(record, null));
        }

        public static TxtFileOperationResult WriteOneBlockMessageRecord(BlockMessageFileData record)
        {
            return Write(TxtFileType.TXTFILE_BLOCKEDMESSAGE, Record(record, record.messageContent ?? string.Empty));
        }

        private static byte[] Record(BlockCallFileData record, string content)
        {
            MemoryStream bytes = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(bytes, Encoding.Unicode))
            {
                writer.Write(Fixed(record.callNumber, NumberChars));
                if (content != null) writer.Write(Fixed(content, ContentChars));
                foreach (int value in new[] { record.CallType, record.Year, record.Month, record.Day, record.Hour, record.Minute, record.Second, record.Millisecond })
                {
                    writer.Write(value);
                }
            }
            return bytes.ToArray();
        }

        private static char[] Fixed(string text, int length)
        {
            return (text ?? string.Empty).PadRight(length, '\0').Substring(0, length).ToCharArray();
        }

        private static bool ReadRecord(TxtFileType type, BlockCallFileData record, BlockMessageFileData message, out bool eof)
        {
            Handle handle = Get(type);
            int size = message != null ? GetBlockedMessageRecordSize() : GetBlockedCallRecordSize();
            eof = handle != null && handle.Data != null && handle.Position + size > handle.Data.Length;
            if (handle == null || handle.Data == null || eof) return false;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(handle.Data, handle.Position, size), Encoding.Unicode))
            {
                handle.Position += size;
                record.callNumber = new string(reader.ReadChars(NumberChars)).TrimEnd('\0');
                if (message != null) message.messageContent = new string(reader.ReadChars(ContentChars)).TrimEnd('\0');
                record.CallType = reader.ReadInt32();
                record.Year = reader.ReadInt32();
                record.Month = reader.ReadInt32();
                record.Day = reader.ReadInt32();
                record.Hour = reader.ReadInt32();
                record.Minute = reader.ReadInt32();
                record.Second = reader.ReadInt32();
                record.Millisecond = reader.ReadInt32();
            }
            return true;
        }

        private static Handle Get(TxtFileType type)
        {
            Handle handle;
            lock (handles) handles.TryGetValue(type, out handle);
            return handle;
        }

        private static string[] Lines(TxtFileType type)
        {
            Handle handle = Get(type);
            if (handle == null || handle.Data == null) return null;
            return Encoding.UTF8.GetString(handle.Data).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static TxtFileOperationResult Write(TxtFileType type, byte[] data)
        {
            Handle handle = Get(type);
            if (handle == null || handle.Out == null) return new TxtFileOperationResult();
            handle.Out.Write(data, 0, data.Length);
            handle.Out.Flush();
            return new TxtFileOperationResult { Success = true };
        }

        #endregion

        #region Counters

        public static TileFileOperationResult WriteTileCountFile(string path, int blockedCallCount, int blockedMessageCount)
        {
            FileOperationResult written = WriteFile(path, blockedCallCount + ";" + blockedMessageCount);
            return new TileFileOperationResult { Success = written.Success, BlockedCallCount = blockedCallCount, BlockedMessageCount = blockedMessageCount };
        }

        public static TileFileOperationResult ReadTileCountFile(string path)
        {
            FileOperationResult read = ReadFile(path);
            string[] counts = read.Success ? read.Content.Split(';') : new string[0];
            int calls = 0, messages = 0;
            bool success = counts.Length == 2 && int.TryParse(counts[0], out calls) && int.TryParse(counts[1], out messages);
            return new TileFileOperationResult { Success = success, BlockedCallCount = calls, BlockedMessageCount = messages };
        }

        public static int ReadTempContactsCount(string path)
        {
            FileOperationResult read = ReadFile(path);
            int count;
            return read.Success && int.TryParse(read.Content, out count) ? count : 0;
        }

        public static int IncreaseTempContactsCount(string path) { return SetTempContactsCount(path, ReadTempContactsCount(path) + 1); }
        public static int DecreaseTempContactsCount(string path) { return SetTempContactsCount(path, Math.Max(0, ReadTempContactsCount(path) - 1)); }
        public static int ZeroTempContactsCount(string path) { return SetTempContactsCount(path, 0); }

        private static int SetTempContactsCount(string path, int count)
        {
            WriteFile(path, count.ToString());
            return count;
        }

        #endregion
    }
}
