// Stand-in for the Photon client library's Hashtable (ExitGames.Client.Photon): a dictionary whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }

		public new object this[object key]
		{
			get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}

		public override string ToString()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<object, object> kv in this) parts.Add(kv.Key + "=" + kv.Value);
			return "{" + string.Join(", ", parts) + "}";
		}
	}
}
