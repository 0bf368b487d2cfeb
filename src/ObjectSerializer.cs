using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Turns the JSON text of a table asset into T (Newtonsoft: string-keyed int dictionaries, private
/// nested classes, constructor-only classes, defaults kept for missing keys).
/// </summary>
public class ObjectSerializer<T>
{
	static ObjectSerializer<T> s_Instance;

	public static ObjectSerializer<T> Instance {
		get {
			if (s_Instance == null)
				s_Instance = new ObjectSerializer<T>();
			return s_Instance;
		}
	}

	static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings {
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		MissingMemberHandling = MissingMemberHandling.Ignore,
	};

	public ObjectSerializer() {
	}

	public T GetSerializedObjectFromText(string text) {
		if (string.IsNullOrEmpty(text))
			return default(T);
		return JsonConvert.DeserializeObject<T>(text, s_Settings);
	}

	/// <summary>Returns default(T) (with an error logged) when the asset is missing.</summary>
	public T GetSerializedObjectFromTextAsset(TextAsset textAsset) {
		if (textAsset == null) {
			Debug.LogError("ObjectSerializer<" + typeof(T).Name + ">: no text asset");
			return default(T);
		}
		return GetSerializedObjectFromText(textAsset.text);
	}

	public T GetSerializedObjectFromResources(string path) {
		return GetSerializedObjectFromTextAsset(Resources.Load<TextAsset>(path));
	}
}
