// Stand-in for the Firebase Realtime Database (the cloud-save server): the server is a folder on this machine,
// env var GAME_CLOUD_DIR (default <persistentDataPath>/cloud); each path is a subfolder holding value.json.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        static readonly FirebaseDatabase defaultInstance = new FirebaseDatabase();

        public static FirebaseDatabase DefaultInstance { get { return defaultInstance; } }

        public DatabaseReference RootReference { get { return new DatabaseReference(string.Empty); } }
    }

    public sealed class DatabaseReference
    {
        readonly string path;

        internal DatabaseReference(string path)
        {
            this.path = path;
        }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(path.Length == 0 ? pathString : path + "/" + pathString);
        }

        // A read of this path: a snapshot of the stored text, read at once.
        public Task<DataSnapshot> GetValueAsync()
        {
            string file = FilePath();
            return Task.FromResult(new DataSnapshot(File.Exists(file) ? File.ReadAllText(file) : null));
        }

        public Task SetRawJsonValueAsync(string json)
        {
            try
            {
                string file = FilePath();
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, json);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        string FilePath()
        {
            string root = Environment.GetEnvironmentVariable("GAME_CLOUD_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Application.persistentDataPath, "cloud");
            }
            return Path.Combine(root, Path.Combine(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)), "value.json");
        }
    }

    public sealed class DataSnapshot
    {
        readonly string json;

        internal DataSnapshot(string json)
        {
            this.json = json;
        }

        // The stored text, or null when nothing is stored.
        public string GetRawJsonValue()
        {
            return json;
        }
    }
}
