// Stands in for the phone's voice-activation engine's own store: its state is the lines `Name=value` of the file
// that PHONE_VOICE names, e.g. SpeechLanguage=en-US, Country=US, ModelLanguage=en-US, CortanaActive=1, Enabled=0,
// EngineActive=1, UserModel=0, Recordings=0,1 (kept recordings), Confidence=80,60 (the confidence the verifier
// gives each take in turn, the last one repeating). Without the file the engine has no language (no voice
// activation on this device). The engine reads the file when it starts or is initialized; changes are written back
// into the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VoiceActivationRuntime
{
    internal static class VoiceState
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private static string File_;

        static VoiceState()
        {
            Load();
        }

        /// <summary>The takes verified since the state was read.</summary>
        public static int Verified { get; set; }

        public static void Load()
        {
            lock (Values)
            {
                File_ = Environment.GetEnvironmentVariable("PHONE_VOICE");
                Values.Clear();
                Verified = 0;
                if (!string.IsNullOrEmpty(File_) && File.Exists(File_))
                {
                    foreach (string line in File.ReadAllLines(File_))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) Values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
        }

        public static string Get(string name)
        {
            lock (Values)
            {
                string value;
                return Values.TryGetValue(name, out value) ? value : string.Empty;
            }
        }

        public static bool Flag(string name)
        {
            return Get(name) == "1";
        }

        public static List<int> Numbers(string name)
        {
            return Get(name).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToList();
        }

        public static void Set(string name, string value)
        {
            lock (Values)
            {
                Values[name] = value;
                if (!string.IsNullOrEmpty(File_))
                    File.WriteAllLines(File_, Values.Select(v => v.Key + "=" + v.Value));
            }
        }

        public static void SetNumbers(string name, IEnumerable<int> numbers)
        {
            Set(name, string.Join(",", numbers.Select(n => n.ToString(CultureInfo.InvariantCulture))));
        }
    }
}
