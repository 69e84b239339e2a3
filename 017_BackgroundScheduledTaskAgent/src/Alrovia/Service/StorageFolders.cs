/*
 * Hands out StorageFileManager instances for a fixed folder tree: application\<locale> with
 * cdnresource, audios and rules under it, audios\<tone> and rules\<tone>, static and dynamic under
 * audios\<tone>, and a top-level service folder. Every getter access creates any missing directory
 * level, from the outermost to the innermost, and appends a backslash. It then returns a new
 * manager, so nothing is cached and no written-file list is shared between accesses. Locale and
 * Tone are static settings that can only be written. They must be set before the getters that use
 * them, or those getters throw ArgumentException.
 */
using System;
using Alrovia.Foundation.IO;

namespace Alrovia.Service
{
    #region StorageFolders
    public static class StorageFolders
    {
        /// <summary>
        /// Folder name segments, joined with backslashes by the getters, e.g.
        /// application\&lt;locale&gt;\audios\&lt;tone&gt;\static\.
        /// </summary>
        const string _APPLICATION = "application";         //the top directory to store application resource
        const string _CDNRESOURCE = "cdnresource";         //store cdnresource resource
        const string _AUDIOS      = "audios";              //store audios files
        const string _RULES       = "rules";               //store rules files for audios
        const string _STATIC      = "static";              //static audios
        const string _DYNAMIC     = "dynamic";             //dynamic audios
        const string _SERVICE     = "service";            // App Service stroage folder

        // the Locale value
        static string _locale;
        /// <summary>
        /// Write-only; the value is not checked when set, only when a locale-dependent getter runs.
        /// </summary>
        public static string Locale
        {
            set { _locale = value; }
        }

        //the Tone value
        static string _tone;
        /// <summary>
        /// Write-only like Locale, and checked only by the tone-dependent getters.
        /// </summary>
        public static string Tone
        {
            set { _tone = value; }
        }

        /// <summary>
        /// Shared by all getters for directory existence checks and creation.
        /// </summary>
        static IsolatedStorageFileEx _isolatedStorageFileEx = new IsolatedStorageFileEx();

        /// <summary>
        /// Needs neither Locale nor Tone; gives the manager for "application\".
        /// </summary>
        public static StorageFileManager Application
        {
            get
            {
                return new StorageFileManager(AppendSlash(CreateDirectory(_APPLICATION)));
            }
        }

        public static StorageFileManager CurrentLocale
        {
            get
            {
                // Validation runs before any directory is created, so an unset locale throws
                // without touching storage.
                IsLocaleValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                // dir1 already ends with a backslash, so this builds "application\<locale>".
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                return new StorageFileManager(dir2);
            }
        }

        public static StorageFileManager CDNResource
        {
            get
            {
                IsLocaleValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                // Gives "application\<locale>\cdnresource\".
                string dir3 = AppendSlash(CreateDirectory(dir2 + _CDNRESOURCE));
                return new StorageFileManager(dir3);
            }
        }

        public static StorageFileManager Audios
        {
            get
            {
                IsLocaleValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                // Gives "application\<locale>\audios\".
                string dir3 = AppendSlash(CreateDirectory(dir2 + _AUDIOS));
                return new StorageFileManager(dir3);
            }
        }

        public static StorageFileManager AudioRules
        {
            get
            {
                IsLocaleValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                // Gives "application\<locale>\rules\".
                string dir3 = AppendSlash(CreateDirectory(dir2 + _RULES));
                return new StorageFileManager(dir3);
            }
        }

        ///<summary>
        ///Get crrent Locale audio storage folder
        ///dir = "\\Application\_locale\Audios\_tone\\"
        ///</summary>
        public static StorageFileManager CurrentAudioTone
        {
            get
            {
                IsLocaleValueValid();
                // Both settings are checked before any folder is created.
                IsToneValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                string dir3 = AppendSlash(CreateDirectory(dir2 + _AUDIOS));
                // Gives "application\<locale>\audios\<tone>\".
                string dir4 = AppendSlash(CreateDirectory(dir3 + _tone));

                return new StorageFileManager(dir4);
            }
        }

        public static StorageFileManager CurrentAudioRuleTone
        {
            get
            {
                IsLocaleValueValid();
                IsToneValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                string dir3 = AppendSlash(CreateDirectory(dir2 + _RULES));
                // Same layout as CurrentAudioTone, but under rules:
                // "application\<locale>\rules\<tone>\".
                string dir4 = AppendSlash(CreateDirectory(dir3 + _tone));

                return new StorageFileManager(dir4);
            }
        }

        ///<summary>
        ///Get crrent Locale audio storage folder with static suffix
        ///dir = "\\Application\_locale\Audios\_tone\\static\\"
        ///</summary>
        public static StorageFileManager StaticAudios
        {
            get
            {
                IsLocaleValueValid();
                IsToneValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                string dir3 = AppendSlash(CreateDirectory(dir2 + _AUDIOS));
                string dir4 = AppendSlash(CreateDirectory(dir3 + _tone));
                // Adds the static level beneath the tone folder.
                string dir5 = AppendSlash(CreateDirectory(dir4 + _STATIC));

                return new StorageFileManager(dir5);
            }
        }

        ///<summary>
        ///Get crrent Locale audio storage folder with dynamic suffix
        ///dir = "\\Application\_locale\Audios\_tone\\dynamic\\"
        ///</summary>
        public static StorageFileManager DynamicAudios
        {
            get
            {
                IsLocaleValueValid();
                IsToneValueValid();

                string dir1 = AppendSlash(CreateDirectory(_APPLICATION));
                string dir2 = AppendSlash(CreateDirectory(dir1 + _locale));
                string dir3 = AppendSlash(CreateDirectory(dir2 + _AUDIOS));
                string dir4 = AppendSlash(CreateDirectory(dir3 + _tone));
                // Adds the dynamic level beneath the tone folder.
                string dir5 = AppendSlash(CreateDirectory(dir4 + _DYNAMIC));

                return new StorageFileManager(dir5);
            }
        }

        public static StorageFileManager Service
        {
            get
            {
                // Does not depend on Locale or Tone, so it works before either is set.
                return new StorageFileManager(AppendSlash(CreateDirectory(_SERVICE)));
            }
        }

        /// <summary>
        /// Creates one given path if it is missing and returns it unchanged, so calls can be nested
        /// inside AppendSlash.
        /// </summary>
        private static string CreateDirectory(string dir)
        {
            if (!_isolatedStorageFileEx.DirectoryExists(dir))
            {
                _isolatedStorageFileEx.CreateDirectory(dir);
            }
            return dir;
        }

        private static String AppendSlash(string dir)
        {
            // Appends unconditionally, even if dir already ends with a backslash.
            return dir + @"\";
        }

        private static void IsLocaleValueValid()
        {
            // Throws ArgumentException for a null or empty locale and returns normally otherwise.
            if (_locale == null || _locale.Length == 0)
            {
                throw new ArgumentException("Locale is not Valid.");
            }
        }

        private static void IsToneValueValid()
        {
            // Throws ArgumentException for a null or empty tone.
            if (_tone == null || _tone.Length == 0)
            {
                throw new ArgumentException("Tone is not Valid.");
            }
        }
    }
    #endregion
}
