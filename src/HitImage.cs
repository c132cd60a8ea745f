/*
 * Makes every renderer under this object whose material is the hit material share one material
 * instance, so a single tint call recolours the whole model. Awake builds that shared material by
 * walking the hierarchy. The public setters then write its _TintColor, and a temporary colour can
 * be reverted to the last base colour.
 */
using UnityEngine;

public class HitImage : MonoBehaviour {

    static private int PropertyId;
    static private string MaterialName = "hit_material (Instance)";
       
    private Color baseColor = Color.gray;
    private Material SingleMaterial;
       

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        PropertyId = Shader.PropertyToID("_TintColor");

        if (transform.parent.name == "Witch")
        {
            AddNodeMaterial(gameObject.transform);
        }
        
        AddNodeMaterial(gameObject.transform);

    }

    void AddNodeMaterial(Transform node)
    {
        Renderer rend = node.GetComponent<Renderer>();
        if (rend&&rend.material.name== MaterialName)
        {
            if (SingleMaterial)
            {
                rend.material = SingleMaterial;
            }
            else
            {
                // The first match becomes the shared instance, and renaming it stops it from
                // matching MaterialName afterwards.
                SingleMaterial = rend.material;
                SingleMaterial.name = "hit_material for " + transform.parent.name;
            }
        }
        
        for (int i = 0; i < node.childCount; i++)
        {
            AddNodeMaterial(node.GetChild(i));
        }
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


    /// <summary>
    /// This assumes Awake found at least one matching renderer; otherwise SingleMaterial is unset.
    /// </summary>
    private void SetTintColor(Color c)
    {
        SingleMaterial.SetColor(PropertyId, c);
    }

}
