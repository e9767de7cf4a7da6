/*
 * On Start, walks the object's hierarchy and keeps the first instanced hit material it finds as a
 * shared material. It assigns that material to every other renderer using the hit material, so one
 * tint change colours them all. SetBaseColor stores and applies a colour; SetTempColor overrides
 * it until ResetTempColor restores the stored one.
 */
using UnityEngine;

// Holds track of color object need to change
public class HitImage : MonoBehaviour
{
    static int PropertyId;

    // Use this object to change color
    Material SingleMaterial;

    // Current color
    Color baseColor = Color.gray;

    /// <summary>
    /// Matches the name Unity gives an instanced copy of the material returned by
    /// Renderer.material.
    /// </summary>
    static string MaterialName = "hit_material (Instance)"; 

	void Start ()
    {
        PropertyId = Shader.PropertyToID("_TintColor");
        addNodeMaterial(gameObject.transform);
	}

    // Find all hit material component and change on them
    void addNodeMaterial(Transform node)
    {
        Renderer r = node.GetComponent<Renderer>();

        if (r != null && r.material.name == MaterialName)
        {
            if (SingleMaterial)
            {
                r.material = SingleMaterial;
            }
            else
            {
                SingleMaterial = r.material;
                SingleMaterial.name = "hit_material for " + transform.parent.name;
            }
        }

        for (int i = 0; i < node.childCount; i++)
            addNodeMaterial(node.GetChild(i));
    }

    public void SetBaseColor(Color c)
    {
        baseColor = c;
        SetTintColor(baseColor);
    }

    public void SetTempColor(Color c)
    {
        SetTintColor(c);
    }

    public void ResetTempColor()
    {
        SetTintColor(baseColor);
    }

    void SetTintColor(Color c)
    {
        // Every renderer holding SingleMaterial changes tint together.
        SingleMaterial.SetColor(PropertyId, c);
    }
}
