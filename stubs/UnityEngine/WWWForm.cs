// Part of the Unity engine stand-in: WWWForm, the fields of a POST that WWW hands to an in-process server.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		internal readonly Dictionary<string, byte[]> binaryFields = new Dictionary<string, byte[]>();

		public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();

		public void AddField(string fieldName, string value) => fields[fieldName] = value;
		public void AddBinaryData(string fieldName, byte[] contents) => binaryFields[fieldName] = contents;
	}
}
