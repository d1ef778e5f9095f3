/*
 * Keeps one lazily created parser per DataType in a static map, so every GetInstance call with the
 * same type shares the same loaded JSON object, and each Load replaces that object wholesale.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GreatBattle
{
	public class JsonParser
	{
		public enum DataType
		{
			Square,
			Enemy,
			Event,
			Eneset,
			Heroset,
		};

		private Dictionary<string, object> _json = new Dictionary<string, object>();
		
		private static Dictionary<DataType, JsonParser> _instances = new Dictionary<DataType, JsonParser>();

		private JsonParser()
		{
		}

		public static JsonParser GetInstance(DataType type)
		{
			if (_instances.ContainsKey(type) == false) {
				_instances[type] = new JsonParser();
			}
			return _instances[type];
		}

		public void Load(string jsonString)
		{
			// If the top-level JSON is not an object, the as cast leaves _json null.
			_json = MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;
		}

		public void LoadFromResource(string path)
		{
			TextAsset textAsset = Resources.Load(path) as TextAsset;
			Load (textAsset.text);
		}

		public Dictionary<string, object> GetAll()
		{
			return _json;
		}
	}
}
