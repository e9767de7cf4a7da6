/*
 * Keeps integer properties for the current player profile, one dictionary per difficulty, and
 * stores them in a per-profile file under persistentDataPath whose first line holds a SHA-256 hash
 * of the rest. The first call that needs the profile loads the one named in PlayerPrefs, once per
 * run. createProfile and loadProfile set that key and the in-memory state directly. getProperty
 * and setProperty act only in memory on the current difficulty's dictionary, so changes last only
 * after saveProfile writes the whole file again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace game
{
    /// <summary>
    /// Профили игроков: свойства текущего профиля для каждой сложности, по файлу с хэшем на профиль.
    /// Общие ключи (имена профилей, последний выбранный профиль) - в PlayerPrefs.
    /// </summary>
    public static class CProfileManager
    {
        const string HASH_PREFIX = "hash=";
        const string DIFFICULTY_PREFIX = "difficulty=";
        const string CURRENT_PROFILE_KEY = "CurrentProfile";

        static string current_profile = null;
        static bool is_restored = false;
        static DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL;
        /// <summary>
        /// Every difficulty gets its own dictionary from the start, so properties always finds one
        /// for the current difficulty.
        /// </summary>
        static Dictionary<DIFFICULTY_NAMES, Dictionary<string, int>> profile_properties = newProperties();

        public static DIFFICULTY_NAMES Difficulty
        {
            get { restoreCurrentProfile(); return difficulty; }
            set { restoreCurrentProfile(); difficulty = value; }
        }

        static Dictionary<string, int> properties
        {
            // Switching Difficulty switches which dictionary getProperty and setProperty use.
            get { return profile_properties[difficulty]; }
        }

        static Dictionary<DIFFICULTY_NAMES, Dictionary<string, int>> newProperties()
        {
            var all = new Dictionary<DIFFICULTY_NAMES, Dictionary<string, int>>();
            foreach (DIFFICULTY_NAMES d in System.Enum.GetValues(typeof(DIFFICULTY_NAMES)))
                all[d] = new Dictionary<string, int>();
            return all;
        }

        /// <summary>
        /// При первом обращении текущим становится профиль, выбранный в прошлый запуск (если он цел)
        /// </summary>
        static void restoreCurrentProfile()
        {
            if (is_restored)
                return;
            // Marked before loading, so a missing or damaged file is not retried and the profile
            // stays unset.
            is_restored = true;
            string name = PlayerPrefs.GetString(CURRENT_PROFILE_KEY, string.Empty);
            if (name != string.Empty)
                loadProfile(name);
        }

        static string profilePath(string name)
        {
            return Path.Combine(Path.Combine(Application.persistentDataPath, "profiles"), name + ".profile");
        }

        static string hash(string text)
        {
            // Gives the lowercase hex of the SHA-256 of the text's UTF-8 bytes, 64 characters.
            using (SHA256 sha = SHA256.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public static int getProperty(string key)
        {
            restoreCurrentProfile();
            int value;
            // A key never set reads as 0.
            return properties.TryGetValue(key, out value) ? value : 0;
        }

        public static void setProperty(string key, int value)
        {
            restoreCurrentProfile();
            properties[key] = value;
        }

        public static bool isExist()
        {
            restoreCurrentProfile();
            return current_profile != null;
        }

        public static string getCurentProfileName()
        {
            restoreCurrentProfile();
            return current_profile ?? string.Empty;
        }

        public static void createProfile(string name)
        {
            // The new profile replaces any loaded one without a restore from PlayerPrefs; each
            // difficulty starts with sound_volume and music_volume at 100 and isShowHint at 1.
            is_restored = true;
            current_profile = name;
            difficulty = DIFFICULTY_NAMES.NORMAL;
            profile_properties = newProperties();
            foreach (var props in profile_properties.Values)
            {
                props["sound_volume"] = 100;
                props["music_volume"] = 100;
                props["isShowHint"] = 1;
            }
            saveProfile();
            PlayerPrefs.SetString(CURRENT_PROFILE_KEY, name);
        }

        /// <summary>
        /// Читает профиль и проверяет его хэш; make_current - сделать текущим с этой сложностью (null - с сохраненной)
        /// </summary>
        public static READ_PROFILE_RESULT loadProfile(string name, DIFFICULTY_NAMES? profile_difficulty = null, bool make_current = true)
        {
            string path = profilePath(name);
            if (!File.Exists(path))
                return READ_PROFILE_RESULT.FILE_NOT_FOUND;
            string[] lines = File.ReadAllLines(path);
            // The first line must be hash= followed by the hash of the remaining lines joined with
            // \n, which is how saveProfile writes them.
            if (lines.Length == 0 || !lines[0].StartsWith(HASH_PREFIX))
                return READ_PROFILE_RESULT.HASH_NOT_FOUND;
            string body = string.Join("\n", lines, 1, lines.Length - 1);
            if (lines[0].Substring(HASH_PREFIX.Length) != hash(body))
                return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
            // With make_current false, only the file's hash is checked and nothing in memory
            // changes.
            if (!make_current)
                return READ_PROFILE_RESULT.READ_SUCCESS;

            var loaded = newProperties();
            DIFFICULTY_NAMES saved_difficulty = DIFFICULTY_NAMES.NORMAL;
            // Lines are either difficulty=N or a difficulty, key and value split by single spaces;
            // a line that splits into other than three parts is skipped, and a non-number where
            // one is expected throws before any state changes.
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].StartsWith(DIFFICULTY_PREFIX))
                {
                    saved_difficulty = (DIFFICULTY_NAMES)int.Parse(lines[i].Substring(DIFFICULTY_PREFIX.Length));
                    continue;
                }
                // <сложность> <ключ> <значение>
                string[] parts = lines[i].Split(' ');
                if (parts.Length == 3)
                    loaded[(DIFFICULTY_NAMES)int.Parse(parts[0])][parts[1]] = int.Parse(parts[2]);
            }
            is_restored = true;
            current_profile = name;
            profile_properties = loaded;
            // An explicit profile_difficulty wins over the one saved in the file.
            difficulty = profile_difficulty ?? saved_difficulty;
            PlayerPrefs.SetString(CURRENT_PROFILE_KEY, name);
            return READ_PROFILE_RESULT.READ_SUCCESS;
        }

        public static void saveProfile()
        {
            restoreCurrentProfile();
            // With no current profile there is no file to write to, so nothing is written.
            if (!isExist())
                return;
            // Example body: difficulty=D, then one line per stored value such as D sound_volume
            // 100, where D is the difficulty's number; the hash of this body goes on the first
            // line.
            var body = new StringBuilder(DIFFICULTY_PREFIX + (int)difficulty);
            foreach (var props in profile_properties)
                foreach (var p in props.Value)
                    body.Append("\n" + (int)props.Key + " " + p.Key + " " + p.Value);
            string path = profilePath(current_profile);
            // The profiles folder is created on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, HASH_PREFIX + hash(body.ToString()) + "\n" + body);
        }

        /// <summary>
        /// Удаляет сохраненный профиль; текущим он остается, пока вызывающий не выберет другой
        /// </summary>
        public static void deleteProfile(string name)
        {
            File.Delete(profilePath(name));
            if (PlayerPrefs.GetString(CURRENT_PROFILE_KEY, string.Empty) == name)
                PlayerPrefs.DeleteKey(CURRENT_PROFILE_KEY);
        }

        // общие ключи, не зависящие от профиля
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
