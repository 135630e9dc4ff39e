// Stand-in for Firebase.Database (stubs/Firebase): the realtime database is a JSON tree kept in memory
// (Dictionary<string, object> nodes; leaves long, double, string, bool). When the environment variable
// FIREBASE_DB names a file, the tree is loaded from it at start and written back after every change.
// The tasks handed out are already complete.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static FirebaseDatabase sDefault;
        public static FirebaseDatabase DefaultInstance { get { return sDefault ?? (sDefault = new FirebaseDatabase(Environment.GetEnvironmentVariable("FIREBASE_DB"))); } }

        internal readonly object Lock = new object();
        internal Dictionary<string, object> Root = new Dictionary<string, object>();
        readonly string mFile;

        FirebaseDatabase(string file)
        {
            mFile = string.IsNullOrEmpty(file) ? null : file;
            if (mFile != null && File.Exists(mFile))
            {
                Dictionary<string, object> root = JsonTree.Parse(File.ReadAllText(mFile)) as Dictionary<string, object>;
                if (root != null) Root = root;
            }
        }

        public DatabaseReference RootReference { get { return new DatabaseReference(this, new string[0]); } }

        internal static string[] Split(string path)
        {
            return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal object Get(string[] path)
        {
            object node = Root;
            foreach (string key in path)
            {
                Dictionary<string, object> d = node as Dictionary<string, object>;
                if (d == null || !d.TryGetValue(key, out node)) return null;
            }
            return node;
        }

        /// <summary>Sets (or, for null, removes) the value at path; empty parents disappear as in Firebase.</summary>
        internal void Set(string[] path, object value)
        {
            value = JsonTree.Normalize(value);
            if (path.Length == 0) { Root = value as Dictionary<string, object> ?? new Dictionary<string, object>(); return; }
            Dictionary<string, object> node = Root;
            List<Dictionary<string, object>> chain = new List<Dictionary<string, object>> { node };
            for (int i = 0; i < path.Length - 1; i++)
            {
                object next;
                Dictionary<string, object> d = node.TryGetValue(path[i], out next) ? next as Dictionary<string, object> : null;
                if (d == null)
                {
                    if (value == null) return;
                    d = new Dictionary<string, object>();
                    node[path[i]] = d;
                }
                node = d;
                chain.Add(node);
            }
            if (value == null) node.Remove(path[path.Length - 1]);
            else node[path[path.Length - 1]] = value;
            for (int i = chain.Count - 1; i > 0; i--)
                if (chain[i].Count == 0) chain[i - 1].Remove(path[i - 1]);
        }

        internal void Save()
        {
            if (mFile != null) File.WriteAllText(mFile, JsonTree.ToJson(Root));
        }
    }

    public class DatabaseReference
    {
        readonly FirebaseDatabase mDb;
        readonly string[] mPath;

        internal DatabaseReference(FirebaseDatabase db, string[] path) { mDb = db; mPath = path; }

        /// <summary>The last part of the path; null for the root.</summary>
        public string Key { get { return mPath.Length == 0 ? null : mPath[mPath.Length - 1]; } }

        public DatabaseReference Child(string pathString)
        {
            List<string> p = new List<string>(mPath);
            p.AddRange(FirebaseDatabase.Split(pathString));
            return new DatabaseReference(mDb, p.ToArray());
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            lock (mDb.Lock)
                return Task.FromResult(new DataSnapshot(Key, JsonTree.Normalize(mDb.Get(mPath))));
        }

        public Task SetValueAsync(object value)
        {
            lock (mDb.Lock) { mDb.Set(mPath, value); mDb.Save(); }
            return Task.CompletedTask;
        }

        public Task RemoveValueAsync() { return SetValueAsync(null); }

        /// <summary>Each key is a path below this reference ("a/b/c") that gets its value; null removes.</summary>
        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            lock (mDb.Lock)
            {
                foreach (KeyValuePair<string, object> kv in update)
                {
                    List<string> p = new List<string>(mPath);
                    p.AddRange(FirebaseDatabase.Split(kv.Key));
                    mDb.Set(p.ToArray(), kv.Value);
                }
                mDb.Save();
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>A copy of the data at a location when it was read.</summary>
    public class DataSnapshot
    {
        public string Key { get; private set; }
        /// <summary>Dictionary&lt;string, object&gt; for a node, the leaf's value, or null when nothing is there.</summary>
        public object Value { get; private set; }

        internal DataSnapshot(string key, object value) { Key = key; Value = value; }

        public DataSnapshot Child(string path)
        {
            object node = Value;
            string key = Key;
            foreach (string k in FirebaseDatabase.Split(path))
            {
                Dictionary<string, object> d = node as Dictionary<string, object>;
                key = k;
                if (d == null || !d.TryGetValue(k, out node)) node = null;
            }
            return new DataSnapshot(key, node);
        }
    }
}
