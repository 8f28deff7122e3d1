using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Extensions.Json
{
	/// <summary>
	/// A parsed JSON value of a cloud response (ResultData of the cloud actions).
	/// </summary>
	public sealed class JsonNode : IEnumerable<KeyValuePair<string, JsonNode>>
	{
		readonly JsonData m_Data;

		JsonNode(JsonData data)
		{
			m_Data = data;
		}

		public static JsonNode Parse(string json)
		{
			return new JsonNode(JsonMapper.ToObject(json));
		}

		public JsonNode this[string key]
		{
			get { return new JsonNode(m_Data[key]); }
		}

		// an element of an array
		public JsonNode this[int index]
		{
			get { return new JsonNode(m_Data[index]); }
		}

		public int Count
		{
			get { return m_Data.Count; }
		}

		public bool HasValue(string key)
		{
			return m_Data.HasValue(key);
		}

		/// <summary>
		/// The value of key when it holds that type (an int also serves as a long), else that
		/// type's default value.
		/// </summary>
		public JsonNode TryGet(string key, JsonType type)
		{
			if (HasValue(key))
			{
				JsonType held = m_Data[key].GetJsonType();
				if (held == type || (type == JsonType.Long && held == JsonType.Int))
				{
					return this[key];
				}
			}
			JsonData value = new JsonData();
			value.SetJsonType(type);
			return new JsonNode(value);
		}

		public T GetValue<T>()
		{
			return JsonMapper.ToObject<T>(ToJson());
		}

		public string ToJson()
		{
			return m_Data.ToJson();
		}

		public static explicit operator long(JsonNode node)
		{
			return (long)node.m_Data;
		}

		public static explicit operator int(JsonNode node)
		{
			return (int)node.m_Data;
		}

		public static explicit operator string(JsonNode node)
		{
			return (string)node.m_Data;
		}

		/// <summary>
		/// The members of an object, in order.
		/// </summary>
		public IEnumerator<KeyValuePair<string, JsonNode>> GetEnumerator()
		{
			foreach (string key in m_Data.Keys)
			{
				yield return new KeyValuePair<string, JsonNode>(key, this[key]);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
