/*
 * Stores per-level high scores and unlock flags as XML in the application's isolated storage, all
 * under one file name. Initialize makes sure the file exists and can be read. If the file is
 * missing, or loading it throws, Initialize writes a fresh ten-level record in its place.
 * LoadHighScores deserializes the file and fills in missing unlock flags. SaveHighScores replaces
 * the whole file with the record it is given.
 */
using System.IO;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;

namespace Rocketgirl
{
    /// <summary>
    /// Class representing the information we want to store in the XML file.
    /// </summary>
    public struct HighScoreData
    {
        public int[] HighScoreForLevel;
        public bool[] IsLevelUnlocked;
        /// <summary>
        /// Equals the array lengths when the constructor builds the record.
        /// </summary>
        public int Count;

        public HighScoreData(int count)
        {
            HighScoreForLevel = new int[count];
            IsLevelUnlocked = new bool[count];
            Count = count;
        }

        private static IsolatedStorageFile GetIsolatedStore()
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }

        /// <summary>
        /// Sets the size of every newly created record; a loaded record's arrays take whatever
        /// length the file holds.
        /// </summary>
        static int NUM_LEVELS = 10;
        public static string FILENAME = "mypersistentdata";



        public static void Initialize()
        {
            var isoStore = GetIsolatedStore();
            if (!isoStore.FileExists(FILENAME))
            {
                CreateHighScores();
            }
            else
            {
                // Any exception while loading, such as malformed XML, leads to the file being
                // overwritten with a zeroed record.
                try
                {
                    LoadHighScores();
                }
                catch
                {
                    CreateHighScores();
                }
            }
        }

        public static void CreateHighScores()
        {
            // A fresh record has every score at zero and every level locked.
            HighScoreData data = new HighScoreData(NUM_LEVELS);
            for (int i = 0; i < NUM_LEVELS; i++)
            {
                data.HighScoreForLevel[i] = 0;
            }
            SaveHighScores(data);
        }

        /// <summary>
        /// Save game data to persistent storage.
        /// </summary>
        public static void SaveHighScores(HighScoreData data)
        {
            var isoStore = GetIsolatedStore();
            // FileMode.Create truncates an existing file, so each save replaces the previous
            // record entirely.
            using (var stream = isoStore.OpenFile(FILENAME, FileMode.Create, FileAccess.Write))
            {
                var serializer = new XmlSerializer(typeof(HighScoreData));
                serializer.Serialize(stream, data);
            }
        }

        /// <summary>
        /// Load game data from persistent storage.
        /// </summary>
        public static HighScoreData LoadHighScores()
        {
            // Locking on the type object makes concurrent loads in this process run one at a time.
            lock (typeof(HighScoreData))
            {
                var ret = new HighScoreData(NUM_LEVELS);
                var isoStore = GetIsolatedStore();
                using (var stream = isoStore.OpenFile(FILENAME, FileMode.Open, FileAccess.Read))
                {
                    new StreamReader(stream).ReadToEnd();
                    // The stream is rewound to offset zero after being read to its end, so
                    // deserialization starts from the first byte.
                    stream.Seek(0, SeekOrigin.Begin);

                    var serializer = new XmlSerializer(typeof(HighScoreData));
                    ret = (HighScoreData)serializer.Deserialize(stream);

                    // A file written without unlock flags deserializes with a null array; it is
                    // replaced with NUM_LEVELS locked entries.
                    if (ret.IsLevelUnlocked == null)
                    {
                        ret.IsLevelUnlocked = new bool[NUM_LEVELS];
                    }
                }

                return ret;
            }
        }
    }
}
