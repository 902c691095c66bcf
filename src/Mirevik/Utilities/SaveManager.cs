/*
 * Reads and writes save files under one of three Unity roots: the persistent data path,
 * Assets/Resources or StreamingAssets. Every public method first resolves a directory and file
 * path through GetPathNames, and the methods that write also create the directory if it is
 * missing. Objects are stored with BinaryFormatter, TinyJSON text or plain strings. Failures are
 * logged with Debug and reported as false or null, not thrown, except in SaveJSON. TryLoadJSON
 * also merges the local JSON file with text held by FirebaseManager and keeps whichever copy is
 * newer.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Mirevik.Utilities
{
    public class SaveManager
    {
        /// <summary>
        /// Default subfolder and extension used by every public method, so "slot1" resolves to
        /// &lt;root&gt;/Save/slot1.txt unless other values are passed.
        /// </summary>
        const string saveFolderName = "Save";
        const string saveFileExtension = ".txt";

        /// <summary>
        /// Picks the root folder in GetPathNames: Application.persistentDataPath,
        /// Application.dataPath/Resources, or Application.streamingAssetsPath.
        /// </summary>
        public enum SaveType
        {
            PersistantData,
            Resources,
            Streaming
        }

        /// <summary>
        /// All members are static, so an instance carries no state.
        /// </summary>
        public SaveManager()
        {

        }

        /// <summary>
        /// Binary-serializes saveInfo into memory, then writes it twice: the raw bytes to filePath
        /// and a Base64 copy beside it. Returns false if no path can be resolved or if serializing
        /// or writing throws. T must be serializable by BinaryFormatter.
        /// </summary>
        public static bool Save<T>(T saveInfo, string Savename, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData)
        {
            string directoryPath;
            string filePath;

            if (!GetPathNames(Savename, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
                return false;
            }

            // Only the directory is created here, never the file itself.
            if (!Directory.Exists(directoryPath))
            {
                Debug.Log("[Save Manager]CreatingDirectoryFolder");
                Directory.CreateDirectory(directoryPath);
            }

            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream mem = new MemoryStream())

            {

                try
                {
                    bf.Serialize(mem, saveInfo);
                    // After Serialize the stream position equals the number of bytes written, so
                    // the array is sized exactly, and the stream is rewound before reading it
                    // back.
                    byte[] byteArr = new byte[mem.Position];
                    mem.Seek(0, SeekOrigin.Begin);
                    mem.Read(byteArr, 0, byteArr.Length);
                    File.WriteAllBytes(filePath, byteArr);
                    // The Base64 copy always appends the const saveFileExtension, whatever
                    // extension was passed. For example, "slot1" with the default gives slot1.txt
                    // and slot1.txt.txt, while extension ".dat" gives slot1.dat and slot1.dat.txt.
                    string saveTxt = System.Convert.ToBase64String(byteArr);
                    File.WriteAllText(filePath+saveFileExtension, saveTxt);
                }
                catch (Exception e)

                {
                    Debug.LogError("[Save Manager]Failed to Create Save File \n" + e);
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Writes a SaveData as TinyJSON text to the local file and also hands the same string to
        /// FirebaseManager. No exception is caught here, so a failed write reaches the caller
        /// before the cloud call is made.
        /// </summary>
        public static bool SaveJSON( SaveData saveInfo, string Savename, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData)
        {
            string directoryPath;
            string filePath;

            if (!GetPathNames(Savename, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
                return false;
            }

            if (!Directory.Exists(directoryPath))
            {
                Debug.Log("[Save Manager]CreatingDirectoryFolder");
                Directory.CreateDirectory(directoryPath);
            } 

            // BeforeSerialize runs before the dump so that whatever it prepares is included in the
            // JSON.
            saveInfo.BeforeSerialize();

            string tiny = TinyJSON.JSON.Dump(saveInfo);
            File.WriteAllText(filePath, tiny);

            Debug.Log( "*** Saving: "+filePath + "|" + tiny );

            // The cloud copy is sent after the local write succeeds. The method returns true
            // without waiting for any result from this call.
            FirebaseManager.Instance.SaveData( tiny );
            return true;
        }

        /// <summary>
        /// Writes a raw string to the resolved path, replacing any existing file. Returns false and
        /// logs if the write throws.
        /// </summary>
        public static bool SaveToText(string saveInfo, string Savename, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData)
        {
            string directoryPath;
            string filePath;

            if (!GetPathNames(Savename, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
                return false;
            }

            if (!Directory.Exists(directoryPath))
            {
                Debug.Log("[Save Manager]CreatingDirectoryFolder");
                Directory.CreateDirectory(directoryPath);
            }

            try
            {
                File.WriteAllText(filePath, saveInfo);
            }
            catch (Exception e)

            {
                Debug.Log("[Save Manager]Failed to Create Save File \n" + e);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Reads back a file written by Save&lt;T&gt; through BinaryFormatter. Returns null when
        /// the path cannot be resolved, the file is missing, or deserializing or casting to T
        /// fails, so callers cannot tell these cases apart.
        /// </summary>
        public static T Load<T>(string name, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData) where T : class
        {
            string directoryPath;
            string filePath;
            if (!GetPathNames(name, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
                return null;
            }

            // A missing file is not logged, unlike in TryLoad.
            if (!File.Exists(filePath))
            {
                return null;
            }

            BinaryFormatter bf = new BinaryFormatter();
            byte[] saveBytes = File.ReadAllBytes(filePath);
            T deserializedClass = null;
            using (MemoryStream mem = new MemoryStream())

            {
                try
                {
                    mem.Write(saveBytes, 0, saveBytes.Length);
                    mem.Seek(0, SeekOrigin.Begin);
                    // The cast sits inside the try, so a file holding some other type is logged
                    // and yields null instead of throwing.
                    deserializedClass = (T)bf.Deserialize(mem);
                }
                catch (Exception e)

                {
                    Debug.Log("[Save Manager]Failed to Load Save File \n" + e);
                }

            }

            if (deserializedClass != null)
            {
                return deserializedClass;
            }
            else
            {
                return null;
            }

        }


        /// <summary>
        /// Only checks the file that the given arguments resolve to. It does not look at the Base64
        /// copy that Save adds.
        /// </summary>
        public static bool FileExists(string name, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData)
        {
            string directoryPath;
            string filePath;
            if (!GetPathNames(name, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
                return false;
            }


            return File.Exists(filePath);
        }

        /// <summary>
        /// Deletes the file that name, folder, extension and root type resolve to. Returns false
        /// when the file is missing or File.Delete throws.
        /// </summary>
        public static bool TryDelete(string name, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData)
        {
            string directoryPath;
            string filePath;
            if (!GetPathNames(name, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
                return false;
            }

            if(!File.Exists(filePath))
            {
                Debug.Log("[SaveManager] No File To Delete");
                return false;
            }

            try
            {
                File.Delete(filePath);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to delete file!?:\n" + e);
                return false;
            }
        }
        /// <summary>
        /// Takes a full path as given and skips GetPathNames, so none of the folder or extension
        /// defaults apply.
        /// </summary>
        public static bool TryDelete(string filePath)
        {
           

            if (!File.Exists(filePath))
            {
                Debug.Log("[SaveManager] No File To Delete");
                return false;
            }

            try
            {
                File.Delete(filePath);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to delete file!?:\n" + e);
                return false;
            }
        }



        /// <summary>
        /// Works like Load&lt;T&gt; but reports success through the return value, and always
        /// assigns returnedClass, to null on failure.
        /// </summary>
        public static bool TryLoad<T>(string name, out T returnedClass, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData) where T : class
        {
            T deserializedClass = null;
            byte[] saveBytes = null;
            BinaryFormatter bf = null;

            string directoryPath;
            string filePath;
            // Unlike Load, this does not return on failure. filePath is then empty, File.Exists on
            // an empty string is false, and the method ends with false after logging "No local
            // save data found".
            if (!GetPathNames(name, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
            }

            // Every failure path leaves deserializedClass null, and the null check below turns
            // that into a false result.
            if (!File.Exists(filePath))
            {
                Debug.LogError("[SaveManager] No local save data found");
            }
            else
            {
                bf = new BinaryFormatter();
                saveBytes = File.ReadAllBytes(filePath);
                using (MemoryStream mem = new MemoryStream())
                {


                    try
                    {
                        mem.Write(saveBytes, 0, saveBytes.Length);
                        mem.Seek(0, SeekOrigin.Begin);
                        deserializedClass = (T)bf.Deserialize(mem);
                    }
                    catch (Exception e)

                    {
                        Debug.LogError("[Save Manager]Failed to Load Save File \n" + e);
                    }

                }
            }

            if (deserializedClass != null)
            {
                returnedClass = deserializedClass;
                return true;
            }
            else
            {
                returnedClass = null;
                return false;
            }
        }


        /// <summary>
        /// Builds a SaveData from the local JSON file and from the text in
        /// FirebaseManager.Instance.LoadedData, then chooses one. A higher lastSaveVersion wins. If
        /// versions are equal, the later lastSaveTime wins. If both are also equal, or the cloud
        /// copy is missing or unparsable, the local copy is used. The cloud copy is used alone only
        /// when no local copy parsed. Returns false only when neither parsed.
        /// </summary>
        public static bool TryLoadJSON(string name, out SaveData returnedClass, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData) 
        {
            SaveData local = null;
            string localTextVal = null;

            string directoryPath;
            string filePath;
            if (!GetPathNames(name, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
            }
            if (!File.Exists(filePath))
            {
                Debug.LogError("[SaveManager] No local save data found");
            }
            else
            {
                // An empty or whitespace-free empty file skips parsing and counts as no local
                // data.
                localTextVal = File.ReadAllText(filePath);
                if (!string.IsNullOrEmpty(localTextVal))
                {
                    try
                    {
                        local = new SaveData();
                        // Make assigns local through out, replacing the instance created just
                        // before. A parse failure resets local to null, so a corrupt file is
                        // treated as missing.
                        TinyJSON.JSON.Load(localTextVal).Make<SaveData>(out local);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to load save data...");
                        Debug.Log(e.StackTrace);
                        local = null;
                    }
                }
            }

            Debug.Log("#if UNITY_ANDROID && !UNITY_EDITOR");

            SaveData cloud = null;
            string cloudTextVal = string.Empty;

            // This takes whatever text the FirebaseManager instance already holds. An empty value
            // means no cloud copy, and nothing is fetched here.
            cloudTextVal = FirebaseManager.Instance.LoadedData;
            if (!string.IsNullOrEmpty(FirebaseManager.Instance.LoadedData))
            {
                Debug.Log("~~~ DataCloud is " + localTextVal);
            }

            if (!string.IsNullOrEmpty(cloudTextVal))
            {
                Debug.Log(string.IsNullOrEmpty(cloudTextVal));

                try
                {
                    TinyJSON.JSON.Load(cloudTextVal).Make<SaveData>(out cloud);
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to load save data from cloud...");
                    Debug.Log(e.StackTrace);
                    cloud = null;
                }
            }

            // Worked example: local version 3 and cloud version 2 gives local. Equal versions with
            // a cloud lastSaveTime later than local gives cloud. Equal versions and equal times
            // fall through to the local return below.
            if (local != null && cloud != null)
            {
                Debug.LogWarning(string.Format("*** Local Date {0}, Version {1} - Cloud Date {2}, Version {3}", local.lastSaveTime, local.lastSaveVersion, cloud.lastSaveTime, cloud.lastSaveVersion));

                if (cloud != null)
                {
                    if (cloud.lastSaveVersion > local.lastSaveVersion)
                    {
                        Debug.LogWarning("*** Using Cloud");
                        returnedClass = cloud;
                        return true;
                    }
                    else if (cloud.lastSaveVersion < local.lastSaveVersion)
                    {
                        Debug.LogWarning("*** Using Local");
                        returnedClass = local;
                        return true;
                    }
                    else // version numbers are equal, check timestamps
                    if (cloud.lastSaveTime > local.lastSaveTime)
                    {
                        Debug.LogWarning("*** Using Cloud");
                        returnedClass = cloud;
                        return true;
                    }
                    else if (cloud.lastSaveTime < local.lastSaveTime)
                    {
                        Debug.LogWarning("*** Using Local");
                        returnedClass = local;
                        return true;
                    }
                }
            }
            else if (local == null)
            {
                if (local == null && cloud != null)
                {
                    Debug.LogWarning("*** No Local, Using Cloud");
                    returnedClass = cloud;
                    return true;
                }
            }

            // Reached when a local copy parsed but the cloud did not, or when both copies are
            // identical in version and time.
            if (local != null)
            {
                returnedClass = local;
                return true;
            }



            returnedClass = null;
            return false;
        }


        /// <summary>
        /// Reads the resolved path through Unity's WWW, which also handles StreamingAssets
        /// locations that are not plain files on some platforms.
        /// </summary>
        public static bool TryLoadText(string name, out string returnedString, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directoryType = SaveType.PersistantData)
        {
            string directoryPath;
            string filePath;
            if (!GetPathNames(name, out directoryPath, out filePath, folderName, extension, directoryType))
            {
                Debug.LogError("[SaveManager] No directory type defined!");
                returnedString = string.Empty;
                return false;
            }

            // The empty loop blocks the calling thread until the request finishes.
            WWW textLoader = new WWW(filePath);
            while(!textLoader.isDone)
            { }

            returnedString = textLoader.text;
            // The text is returned even on failure. Success means only that WWW reported no error.
            return string.IsNullOrEmpty(textLoader.error);

        }


       

        /// <summary>
        /// Maps the root type to a directory and full file path through the matching Get*Directory
        /// and Get*Path pair. Returns false with both outputs empty only for a value outside the
        /// three named members, for example an int cast to SaveType.
        /// </summary>
        static bool GetPathNames(string fileName, out string directoryPath, out string filePath, string folderName = saveFolderName, string extension = saveFileExtension, SaveType directory = SaveType.PersistantData)
        {
           
            switch (directory)
            {

                case SaveType.PersistantData:
                    directoryPath = GetSaveDirectory(folderName);
                    filePath = GetSavePath(fileName, folderName, extension);
                    break;
                case SaveType.Resources:
                    directoryPath = GetResourceDirectory(folderName);
                    filePath = GetResourcePath(fileName, folderName, extension);
                    break;
                case SaveType.Streaming:
                    directoryPath = GetStreamingDirectory(folderName);
                    filePath = GetStreamingPath(fileName, folderName, extension);
                    break;
                default:
                    Debug.LogError("[SaveManager] No save type defined!");
                    directoryPath = string.Empty;
                    filePath = string.Empty;
                    return false;
            }

            return true;
        }
        /// <summary>
        /// The extension is appended as given, so it needs its own leading dot. For example, name
        /// "slot1" with extension "txt" gives "slot1txt".
        /// </summary>
        static string GetSavePath(string name, string folderName, string extension)
        {
             return Path.Combine(GetSaveDirectory(folderName), name + extension);
        }

        /// <summary>
        /// A null or empty folderName puts files directly in the persistent data root instead of a
        /// subfolder.
        /// </summary>
        static string GetSaveDirectory(string folderName)
        {
            if (!string.IsNullOrEmpty(folderName))
            {
                return Path.Combine(Application.persistentDataPath, folderName);
            }

            return Application.persistentDataPath;
        }

        static string GetResourcePath(string name, string folderName, string extension)
        {
            return Path.Combine(GetResourceDirectory(folderName), name + extension);
        }

        /// <summary>
        /// Always rooted at Application.dataPath/Resources, with folderName added only when it is
        /// non-empty.
        /// </summary>
        static string GetResourceDirectory(string folderName)
        {
            string resourceDirectory;
            resourceDirectory = Path.Combine(Application.dataPath, "Resources");

            if (!string.IsNullOrEmpty(folderName))
            {
                resourceDirectory = Path.Combine(resourceDirectory, folderName);
            }

            return resourceDirectory;
        }

        static string GetStreamingPath(string name, string folderName, string extension)
        {
            return Path.Combine(GetStreamingDirectory(folderName), name + extension);
        }

        /// <summary>
        /// Same rule as GetSaveDirectory, rooted at Application.streamingAssetsPath.
        /// </summary>
        static string GetStreamingDirectory(string folderName)
        {
            if (!string.IsNullOrEmpty(folderName))
            {
                return Path.Combine(Application.streamingAssetsPath, folderName);
            }

            return Application.streamingAssetsPath;
        }

       
    }


}
