// Stand-in for the Firebase Realtime Database (headless, in process): one tree of records, no network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Database
{
	public sealed class FirebaseDatabase
	{
		static FirebaseDatabase defaultInstance;

		internal readonly object gate = new object();
		internal readonly DataNode root = new DataNode();

		public static FirebaseDatabase DefaultInstance
		{
			get
			{
				if (defaultInstance == null)
				{
					defaultInstance = new FirebaseDatabase();
				}
				return defaultInstance;
			}
		}

		public DatabaseReference RootReference
		{
			get { return new DatabaseReference(this, new List<string>()); }
		}

		public DatabaseReference GetReference(string path)
		{
			return RootReference.Child(path);
		}

		internal static void Reset()
		{
			defaultInstance = null;
		}
	}

	/// <summary>
	/// A place in the tree. Writes and reads complete at once.
	/// </summary>
	public sealed class DatabaseReference
	{
		readonly FirebaseDatabase db;
		readonly List<string> path;

		internal DatabaseReference(FirebaseDatabase db, List<string> path)
		{
			this.db = db;
			this.path = path;
		}

		/// <summary>
		/// The last part of the path; null at the root.
		/// </summary>
		public string Key
		{
			get { return path.Count == 0 ? null : path[path.Count - 1]; }
		}

		/// <summary>
		/// pathString may hold several parts split by '/'.
		/// </summary>
		public DatabaseReference Child(string pathString)
		{
			List<string> p = new List<string>(path);
			foreach (string part in pathString.Split('/'))
			{
				if (part.Length > 0)
				{
					p.Add(part);
				}
			}
			return new DatabaseReference(db, p);
		}

		/// <summary>
		/// A child under a new generated key (nothing is written yet).
		/// </summary>
		public DatabaseReference Push()
		{
			return Child(FirebaseApp.NewKey());
		}

		/// <summary>
		/// Replaces what is here. A dictionary becomes a branch of children; strings, bools and
		/// numbers become a value (whole numbers as long, others as double); null removes it.
		/// </summary>
		public Task SetValueAsync(object value)
		{
			lock (db.gate)
			{
				DataNode node = DataNode.From(value);
				if (path.Count == 0)
				{
					db.root.value = node == null ? null : node.value;
					db.root.children = node == null ? new SortedDictionary<string, DataNode>(StringComparer.Ordinal) : node.children;
					return Task.CompletedTask;
				}
				DataNode parent = db.root;
				List<DataNode> trail = new List<DataNode>();
				for (int i = 0; i < path.Count - 1; i++)
				{
					trail.Add(parent);
					DataNode next;
					if (!parent.children.TryGetValue(path[i], out next))
					{
						if (node == null)
						{
							return Task.CompletedTask;
						}
						next = new DataNode();
						parent.children[path[i]] = next;
					}
					// A value in the way becomes a branch.
					parent.value = null;
					parent = next;
				}
				if (node == null)
				{
					parent.children.Remove(path[path.Count - 1]);
					// Branches left empty go with it.
					for (int i = trail.Count - 1; i >= 0 && parent.IsEmpty; i--)
					{
						trail[i].children.Remove(path[i]);
						parent = trail[i];
					}
				}
				else
				{
					parent.value = null;
					parent.children[path[path.Count - 1]] = node;
				}
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// A copy of what is here now; later writes do not change it.
		/// </summary>
		public Task<DataSnapshot> GetValueAsync()
		{
			lock (db.gate)
			{
				DataNode node = db.root;
				foreach (string part in path)
				{
					if (node == null || !node.children.TryGetValue(part, out node))
					{
						node = null;
						break;
					}
				}
				if (node != null && node.IsEmpty)
				{
					node = null;
				}
				return Task.FromResult(new DataSnapshot(Key, node == null ? null : node.Copy()));
			}
		}
	}

	/// <summary>
	/// What a read found at one place.
	/// </summary>
	public sealed class DataSnapshot
	{
		readonly DataNode node;

		internal DataSnapshot(string key, DataNode node)
		{
			Key = key;
			this.node = node;
		}

		public string Key { get; private set; }

		public bool Exists
		{
			get { return node != null; }
		}

		/// <summary>
		/// The value, or for a branch a dictionary of its children's values; null when nothing is here.
		/// </summary>
		public object Value
		{
			get { return node == null ? null : node.ToValue(); }
		}

		/// <summary>
		/// The children in key order.
		/// </summary>
		public IEnumerable<DataSnapshot> Children
		{
			get
			{
				List<DataSnapshot> list = new List<DataSnapshot>();
				if (node != null)
				{
					foreach (KeyValuePair<string, DataNode> pair in node.children)
					{
						list.Add(new DataSnapshot(pair.Key, pair.Value));
					}
				}
				return list;
			}
		}

		public DataSnapshot Child(string path)
		{
			DataNode n = node;
			string key = Key;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				key = part;
				if (n == null || !n.children.TryGetValue(part, out n))
				{
					n = null;
				}
			}
			return new DataSnapshot(key, n);
		}
	}

	internal sealed class DataNode
	{
		public object value;
		public SortedDictionary<string, DataNode> children = new SortedDictionary<string, DataNode>(StringComparer.Ordinal);

		public bool IsEmpty
		{
			get { return value == null && children.Count == 0; }
		}

		/// <summary>
		/// A node for a written value, null when it holds nothing.
		/// </summary>
		public static DataNode From(object v)
		{
			if (v == null)
			{
				return null;
			}
			DataNode n = new DataNode();
			IDictionary dict = v as IDictionary;
			if (dict != null)
			{
				foreach (DictionaryEntry entry in dict)
				{
					DataNode child = From(entry.Value);
					if (child != null)
					{
						n.children[Convert.ToString(entry.Key)] = child;
					}
				}
				return n.IsEmpty ? null : n;
			}
			if (v is string || v is bool)
			{
				n.value = v;
			}
			else if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong)
			{
				n.value = Convert.ToInt64(v);
			}
			else if (v is float || v is double || v is decimal)
			{
				n.value = Convert.ToDouble(v);
			}
			else
			{
				throw new ArgumentException("The database takes strings, bools, numbers and dictionaries, not " + v.GetType().Name);
			}
			return n;
		}

		public DataNode Copy()
		{
			DataNode n = new DataNode();
			n.value = value;
			foreach (KeyValuePair<string, DataNode> pair in children)
			{
				n.children[pair.Key] = pair.Value.Copy();
			}
			return n;
		}

		public object ToValue()
		{
			if (children.Count == 0)
			{
				return value;
			}
			Dictionary<string, object> d = new Dictionary<string, object>();
			foreach (KeyValuePair<string, DataNode> pair in children)
			{
				d[pair.Key] = pair.Value.ToValue();
			}
			return d;
		}
	}
}
