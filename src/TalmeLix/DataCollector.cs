/*
 * Keeps named int, bool, string and float values in four dictionaries held in one serializable
 * struct, and reads and writes that struct as Savegame.xml in the title's storage location. Get
 * hands out one lazily created instance. LoadContent must run before any getter or setter, because
 * it creates the dictionaries; it then replaces them with the file's contents if the file exists.
 * Values reach the file only through SaveData.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace TalmeLix
{
    public class DataCollector
    {
        private static DataCollector Self;
        /// <summary>
        /// Each stored value lives in one of these four maps, keyed by name, and the same name may
        /// appear in more than one map.
        /// </summary>
        [Serializable]
        public struct SaveableData
        {
            public SerializableDictionary<String, int> IntData;
            public SerializableDictionary<String, bool> BoolData;
            public SerializableDictionary<String, String> StringData;
            public SerializableDictionary<String, float> FloatData;
        }
        private SaveableData Data;
        private DataCollector()
        {
        }
        public static DataCollector Get()
        {
            if (Self == null)
            {
                Self = new DataCollector();
            }
            return Self;
        }
        public void LoadContent()
        {
            // Starts from empty maps, so when there is no save file every getter finds its keys
            // missing.
            Data = new SaveableData();
            Data.IntData = new SerializableDictionary<String, int>();
            Data.BoolData = new SerializableDictionary<String, bool>();
            Data.StringData = new SerializableDictionary<String, String>();
            Data.FloatData = new SerializableDictionary<String, float>();
            LoadData();
        }
        /// <summary>
        /// Returns 0 for a missing name without storing it; the other single-argument getters
        /// likewise return false, an empty string or 0.
        /// </summary>
        public int GetInt(String name)
        {
            try
            {
                return Data.IntData[name];
            }
            catch (KeyNotFoundException)
            {
                return 0;
            }
        }
        public bool GetBool(String name)
        {
            try
            {
                return Data.BoolData[name];
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }
        public String GetString(String name)
        {
            try
            {
                return Data.StringData[name];
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
        }
        public float GetFloat(String name)
        {
            try
            {
                return Data.FloatData[name];
            }
            catch (KeyNotFoundException)
            {
                return 0;
            }
        }
        /// <summary>
        /// Unlike GetInt(name), this stores a missing name with the default, so later calls return
        /// it and the next SaveData writes it out.
        /// </summary>
        public int GetInt(String name, int defaultValue)
        {
            if (Data.IntData.ContainsKey(name))
            {
                return Data.IntData[name];
            }
            else
            {
                Data.IntData[name] = defaultValue;
                return defaultValue;
            }
        }
        public bool GetBool(String name, bool defaultValue)
        {
            if (Data.BoolData.ContainsKey(name))
            {
                return Data.BoolData[name];
            }
            else
            {
                Data.BoolData[name] = defaultValue;
                return defaultValue;
            }
        }
        public String GetString(String name, String defaultValue)
        {
            if (Data.StringData.ContainsKey(name))
            {
                return Data.StringData[name];
            }
            else
            {
                Data.StringData[name] = defaultValue;
                return defaultValue;
            }
        }
        public float GetFloat(String name, float defaultValue)
        {
            if (Data.FloatData.ContainsKey(name))
            {
                return Data.FloatData[name];
            }
            else
            {
                Data.FloatData[name] = defaultValue;
                return defaultValue;
            }
        }
        public void SetValue(String name, int value)
        {
            Data.IntData[name] = value;
        }
        public void SetValue(String name, bool value)
        {
            Data.BoolData[name] = value;
        }
        public void SetValue(String name, String value)
        {
            Data.StringData[name] = value;
        }
        public void SetValue(String name, float value)
        {
            Data.FloatData[name] = value;
        }
        /// <summary>
        /// Adds 1 only to a name that is already stored; a missing name stays missing rather than
        /// starting from 0.
        /// </summary>
        public void Increment(String name)
        {
            try
            {
                Data.IntData[name] = Data.IntData[name] + 1;
            }
            catch (KeyNotFoundException)
            {
                //do nothing
            }
        }
        /// <summary>
        /// Deletes the save file and reloads, which leaves all four maps empty because there is no
        /// file left to read.
        /// </summary>
        public void ResetData()
        {
            String saveDirectory = Path.Combine(StorageContainer.TitleLocation, "Savegame.xml");
            if (File.Exists(saveDirectory))
            {
                File.Delete(saveDirectory); 
            }
            LoadContent();
        }
        public bool SaveData()
        {
            // The old file is deleted first because FileMode.OpenOrCreate does not truncate, so
            // writing over a longer file would leave its tail behind. If the delete fails, the
            // method returns false and nothing is written.
            String saveDirectory = Path.Combine(StorageContainer.TitleLocation, "Savegame.xml");
            if (File.Exists(saveDirectory))
            {
                try
                {
                    File.Delete(saveDirectory);
                }
                catch
                {
                    return false;
                }
            }
            // Open and serialize are outside any catch, so an error here throws rather than
            // returning false; the file is closed either way.
            FileStream file = File.Open(saveDirectory, FileMode.OpenOrCreate);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SaveableData));
                serializer.Serialize(file, Data);
            }
            finally
            {
                file.Close();
            }
            return true;
        }
        /// <summary>
        /// Returns false and leaves Data unchanged when there is no file. Otherwise the whole
        /// struct is replaced by the file's contents, and a read or parse error propagates after
        /// the file is closed.
        /// </summary>
        public bool LoadData()
        {
            String saveDirectory = Path.Combine(StorageContainer.TitleLocation, "Savegame.xml");
            if (!File.Exists(saveDirectory))
            {
                return false;
            }
            FileStream file = File.Open(saveDirectory, FileMode.Open, FileAccess.Read);
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(SaveableData));
                Data = (SaveableData)deserializer.Deserialize(file);
            }
            finally
            {
                file.Close();
            }
            return true;
        }
    }
}
