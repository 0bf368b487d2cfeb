/*
 * Keeps a 16:9 rectangle of a set width centered on this object. Every frame, in both the editor
 * and play mode, Update rebuilds four cube bars around that rectangle to frame it. Update creates
 * the parent and the cubes when they are missing, names and parents them, assigns the material and
 * clamps the settings. It then places each bar just outside one edge of the rectangle. GetWidth,
 * GetHeight and CalculateBounds report the world-scaled size, and OnDrawGizmos draws the same
 * rectangle's outline in red.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenBoundingBox : MonoBehaviour
{
    [SerializeField]
    float m_Width;
    [SerializeField]
    Material m_ScreenBoundaryMaterial;

    /// <summary>
    /// Serialized but hidden, so the generated objects stay referenced between reloads and are only
    /// created again when missing.
    /// </summary>
    [SerializeField][HideInInspector]
    Transform m_BoundaryParent;
    [HideInInspector][SerializeField]
    Transform m_UpperScreenBoundary;
    [SerializeField][HideInInspector]
    Transform m_LowerScreenBoundary;
    [SerializeField][HideInInspector]
    Transform m_LeftScreenBoundary;
    [SerializeField][HideInInspector]
    Transform m_RightScreenBoundary;

    /// <summary>
    /// Bar thickness in world units; Update raises any value below 0.25 to 0.25.
    /// </summary>
    [SerializeField]
    float m_ScreenBoundaryThickness = 1.0f;

    public float GetWidth()
    {
        // World width is the set width times the object's world x scale; width 16 at scale 2 gives
        // 32.
        return m_Width * transform.lossyScale.x;
    }

    public float GetHeight()
    {
        // Height is fixed at a 16:9 aspect: width 16 at y scale 1 gives 9.
        return m_Width * 9.0f / 16.0f * transform.lossyScale.y;
    }

    public Bounds CalculateBounds()
    {
        // A Bounds is axis-aligned with zero depth here, so any rotation of the transform is
        // ignored.
        return new Bounds(transform.position, new Vector3(GetWidth(), GetHeight(), 0.0f));
    }

    void Start()
    {
        // Builds the bars once at start, on top of the rebuild that Update does every frame.
        Update();
    }

    void Update()
    {
        // Each missing piece is created on demand, so deleting one in the scene makes the next
        // Update build it again.
        if (m_BoundaryParent == null)
        {
            m_BoundaryParent = new GameObject().transform;
        }
        if (m_UpperScreenBoundary == null)
        {
            m_UpperScreenBoundary = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
        }
        if (m_LowerScreenBoundary == null)
        {
            m_LowerScreenBoundary = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
        }
        if (m_LeftScreenBoundary == null)
        {
            m_LeftScreenBoundary = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
        }
        if (m_RightScreenBoundary == null)
        {
            m_RightScreenBoundary = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
        }

        m_BoundaryParent.gameObject.name = gameObject.name + "_BoundingBox";
        m_UpperScreenBoundary.gameObject.name = gameObject.name + "_UpperScreenBoundary";
        m_LowerScreenBoundary.gameObject.name = gameObject.name + "_LowerScreenBoundary";
        m_LeftScreenBoundary.gameObject.name = gameObject.name + "_LeftScreenBoundary";
        m_RightScreenBoundary.gameObject.name = gameObject.name + "_RightScreenBoundary";


        m_BoundaryParent.SetParent(transform);
        m_UpperScreenBoundary.SetParent(m_BoundaryParent);
        m_LowerScreenBoundary.SetParent(m_BoundaryParent);
        m_LeftScreenBoundary.SetParent(m_BoundaryParent);
        m_RightScreenBoundary.SetParent(m_BoundaryParent);

        m_BoundaryParent.localRotation = Quaternion.identity;
        m_UpperScreenBoundary.localRotation = Quaternion.identity;
        m_LowerScreenBoundary.localRotation = Quaternion.identity;
        m_LeftScreenBoundary.localRotation = Quaternion.identity;
        m_RightScreenBoundary.localRotation = Quaternion.identity;

        // In play mode .material gives each renderer its own instance; outside play mode
        // sharedMaterial is set, because reading .material in the editor makes Unity create
        // instances and warn about it.
        if (Application.isPlaying)
        {
            m_UpperScreenBoundary.GetComponent<MeshRenderer>().material = m_ScreenBoundaryMaterial;
            m_LowerScreenBoundary.GetComponent<MeshRenderer>().material = m_ScreenBoundaryMaterial;
            m_LeftScreenBoundary.GetComponent<MeshRenderer>().material = m_ScreenBoundaryMaterial;
            m_RightScreenBoundary.GetComponent<MeshRenderer>().material = m_ScreenBoundaryMaterial;
        }
        else
        {
            m_UpperScreenBoundary.GetComponent<MeshRenderer>().sharedMaterial = m_ScreenBoundaryMaterial;
            m_LowerScreenBoundary.GetComponent<MeshRenderer>().sharedMaterial = m_ScreenBoundaryMaterial;
            m_LeftScreenBoundary.GetComponent<MeshRenderer>().sharedMaterial = m_ScreenBoundaryMaterial;
            m_RightScreenBoundary.GetComponent<MeshRenderer>().sharedMaterial = m_ScreenBoundaryMaterial;
        }

        // Negative width is clamped to 0, which collapses the rectangle to zero size.
        m_Width = Mathf.Max(0.0f, m_Width);
        m_ScreenBoundaryThickness = Mathf.Max(0.25f, m_ScreenBoundaryThickness);

        // Cancelling this object's world scale lets the bars be sized in world units; with a lossy
        // scale of 2, the parent gets 0.5.
        m_BoundaryParent.localScale = new Vector3(1.0f / transform.lossyScale.x,
                                                  1.0f / transform.lossyScale.y,
                                                  1.0f / transform.lossyScale.z);
        m_BoundaryParent.localPosition = Vector3.zero;

        // Horizontal bars run one thickness past each side so they cover the corners; width 16
        // with thickness 1 gives bars 18 long.
        m_UpperScreenBoundary.localScale = new Vector3(GetWidth() + m_ScreenBoundaryThickness * 2.0f, m_ScreenBoundaryThickness, 1.0f);
        m_LowerScreenBoundary.localScale = new Vector3(GetWidth() + m_ScreenBoundaryThickness * 2.0f, m_ScreenBoundaryThickness, 1.0f);
        m_LeftScreenBoundary.localScale = new Vector3(m_ScreenBoundaryThickness, GetHeight() + m_ScreenBoundaryThickness * 2.0f, 1.0f);
        m_RightScreenBoundary.localScale = new Vector3(m_ScreenBoundaryThickness, GetHeight() + m_ScreenBoundaryThickness * 2.0f, 1.0f);

        // Each bar's center sits half a thickness outside its edge, so its inner face lies on the
        // edge; height 9 with thickness 1 puts the upper bar's center 5 units up.
        m_UpperScreenBoundary.transform.position = transform.position +
                                                    transform.up * (GetHeight() / 2.0f + m_ScreenBoundaryThickness * 0.5f);
        m_LowerScreenBoundary.transform.position = transform.position +
                                                    transform.up * (GetHeight() / -2.0f - m_ScreenBoundaryThickness * 0.5f);
        m_LeftScreenBoundary.transform.position = transform.position +
                                                    transform.right * (GetWidth() / -2.0f - m_ScreenBoundaryThickness * 0.5f);
        m_RightScreenBoundary.transform.position = transform.position +
                                                    transform.right * (GetWidth() / 2.0f + m_ScreenBoundaryThickness * 0.5f);

        // Each bar is moved 0.01 units along -forward.
        m_UpperScreenBoundary.transform.position += transform.forward * -0.01f;
        m_LowerScreenBoundary.transform.position += transform.forward * -0.01f;
        m_LeftScreenBoundary.transform.position += transform.forward * -0.01f;
        m_RightScreenBoundary.transform.position += transform.forward * -0.01f;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        Vector3[] boundPositions = new Vector3[4];

        boundPositions[0] = transform.position + 
                                transform.up * (GetHeight() / 2.0f) +
                                transform.right * (GetWidth() / 2.0f);   
        boundPositions[1] = transform.position + 
                                transform.up * (GetHeight() / -2.0f) +
                                transform.right * (GetWidth() / 2.0f);                           
        boundPositions[2] = transform.position + 
                                transform.up * (GetHeight() / -2.0f) + 
                                transform.right * (GetWidth() / -2.0f);
        boundPositions[3] = transform.position + 
                                transform.up * (GetHeight() / 2.0f) +
                                transform.right * (GetWidth() / -2.0f);                            

        // Joins each corner to the next one and wraps from the last back to the first to close the
        // outline.
        for(int i = 0; i < boundPositions.Length; ++i)
        {
            Gizmos.DrawLine(boundPositions[(i + 1) % boundPositions.Length], boundPositions[i]);
        }
    }
}
