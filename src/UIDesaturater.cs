/*
 * Greys out or restores every UI graphic under an object. It swaps their materials for one shared
 * greyscale material and dims Text alpha to 0.65. SetDesaturated adds the component when it is
 * missing. The graphics, including inactive ones, are collected once on first use. Each original
 * material is remembered by array index so it can be put back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIDesaturater : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances: the material is loaded from Resources and copied once.
    /// </summary>
    private static Material greyScaledMaterial = null;

    private MaskableGraphic[] elements;
    private Dictionary<int, Material> originalMaterials = new Dictionary<int, Material>();

    public static void SetDesaturated(GameObject gameObject, bool desaturated)
    {
        UIDesaturater component = gameObject.GetComponent<UIDesaturater>();
        if (component == null)
        {
            component = gameObject.AddComponent<UIDesaturater>();
        }
        component.SetGreyscaled(desaturated);
    }

    private void Init()
    {
        if (greyScaledMaterial == null)
        {
            greyScaledMaterial = UnityEngine.Object.Instantiate((Resources.Load("UI/Materials/Mat_Greyscale") as Material));
        }
        elements = null;
        elements = GetComponentsInChildren<MaskableGraphic>(true);
    }
    public void SetGreyscaled(bool b)
    {
        if (elements == null)
        {
            Init();
        }
        for (int i = 0; i < elements.Length; i++)
        {
            // Only the first non-null material seen at each index is recorded, so it is stored
            // before any greyscale swap.
            if (elements[i].material != null && !originalMaterials.ContainsKey(i))
            {
                originalMaterials.Add(i, elements[i].material);
            }
            if (!b && originalMaterials.ContainsKey(i))
            {
                if (elements[i] != null && elements[i].material != null && originalMaterials[i] != null)
                {
                    elements[i].material = originalMaterials[i];
                }
            }
            else
            {
                // This branch is reached when greying, or when restoring a graphic with no
                // recorded original; in the latter case the material is cleared to null.
                if (elements[i] != null && elements[i].material != null)
                {
                    elements[i].material = b ? greyScaledMaterial : null;
                }
            }
            // The exact type check means subclasses of Text are not dimmed. Restoring sets alpha
            // to 1, not to its earlier value.
            if (elements[i].GetType() == typeof(Text))
            {
                (elements[i] as Text).color = b ? new Color(elements[i].color.r, elements[i].color.g, elements[i].color.b, 0.65f) : new Color(elements[i].color.r, elements[i].color.g, elements[i].color.b, 1f);
            }
        }
    }
}
