/*
 * Floating text that rises while slowing, fades out and destroys itself after its lifetime.
 * SpawnText loads the prefab from Resources, parents it under the object named "Canvas", fills it
 * through Setup and centers it on its anchors.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScrollingText : MonoBehaviour
{
  public Text m_text;
  private float m_timePassed;
  private float m_textAlpha = 1f;
  /// <summary>
  /// Motion starts at 2 units per second upward and slows by 0.7 per second squared, so the text
  /// turns downward after about 2.86 seconds.
  /// </summary>
  private float m_acceleration = -0.7f;
  private float m_speed = 2f;
  private float lifeTime = 1f;
  public static ScrollingText SpawnText(string txt, Color c, int txtSize, float lifeTime)
  {
    GameObject textObject = (GameObject)Object.Instantiate(Resources.Load("UI/ScrollingText"));
    textObject.name = "Text_scrolling";
    // The object named "Canvas" must exist when this runs; the position is reset to the canvas
    // center just below.
    textObject.transform.SetParent(GameObject.Find("Canvas").transform);
    ScrollingText scrollingText = textObject.GetComponent<ScrollingText>();
    scrollingText.Setup(txt, c, txtSize, lifeTime);
    RectTransform rectTransform = textObject.GetComponent<RectTransform>();
    if (rectTransform != null)
    {
      rectTransform.anchoredPosition = Vector2.zero;
      rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, -3614f);
      rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
      rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
      rectTransform.pivot = new Vector2(0.5f, 0.5f);
      rectTransform.localScale = new Vector3(1f, 1f, 1f);
    }
    return scrollingText;
  }
  public void Setup(string txt, Color c, int txtSize, float lifeTime)
  {
    m_text.text = txt;
    m_text.color = c;
    m_text.fontSize = txtSize;
    this.lifeTime = lifeTime;
  }
  private void Update()
  {
    transform.Translate(0f, m_speed * Time.deltaTime, 0f);
    m_speed += m_acceleration * Time.deltaTime;
    // Alpha falls from 1 over 1.8 seconds regardless of lifeTime; with a lifetime of 1 the text is
    // destroyed at alpha about 0.44.
    m_textAlpha -= Time.deltaTime / 1.8f;
    if (m_textAlpha < 0f)
    {
      m_textAlpha = 0f;
    }
    m_text.color = new Color(m_text.color.r, m_text.color.g, m_text.color.b, m_textAlpha);
    m_timePassed += Time.deltaTime;
    if (m_timePassed > lifeTime)
    {
      Destroy(gameObject);
    }
  }
}
