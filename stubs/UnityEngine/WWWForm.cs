// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;

namespace UnityEngine {
	public class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<(string name, byte[] data, string fileName)> files = new List<(string, byte[], string)>();

		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i) {
			AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null) {
			files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat"));
		}

		internal HttpContent Content() {
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields);
			var multi = new MultipartFormDataContent();
			foreach (var f in fields)
				multi.Add(new StringContent(f.Value), f.Key);
			foreach (var f in files)
				multi.Add(new ByteArrayContent(f.data), f.name, f.fileName);
			return multi;
		}
	}
}
