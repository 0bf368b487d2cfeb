using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating battle texts (damage numbers, status words): each is a Text that shows for a while after
/// its delay and then goes away. Screen texts sit at a viewport point, world texts at a world point.
/// </summary>
public static class BattleTextManager {
	public const float TEXT_LIFETIME = 1.5f;

	public static GameObject StartScreenText(Vector2 viewportPosition, string textType, string text, float delay) {
		return Spawn(new Vector3(viewportPosition.x * Screen.width, viewportPosition.y * Screen.height, 0f), null, textType, text, delay, 1f);
	}

	public static GameObject StartWorldText(Vector3 worldPosition, string textType, string text, float delay, float heightOffset, Transform follow, float scale) {
		return Spawn(worldPosition + Vector3.up * heightOffset, follow, textType, text, delay, scale);
	}

	static GameObject Spawn(Vector3 position, Transform parent, string textType, string text, float delay, float scale) {
		GameObject go = new GameObject("BattleText_" + textType, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.position = position;
		go.transform.localScale = Vector3.one * scale;
		go.AddComponent<Text>().text = text;
		Object.Destroy(go, delay + TEXT_LIFETIME);
		return go;
	}
}
