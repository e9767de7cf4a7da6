/*
 * Cycles the renderer's main texture through AnimationTextures at the fixed-step rate, and removes
 * itself when the list is empty.
 */
using UnityEngine;

public class BGWaterAnimator : MonoBehaviour
{
    public Texture[] AnimationTextures;
    public float Speed = 0.6f;

    float curentIndex = 0;
    Material material;
    int textureNameID;

    // Use this for initialization
    void Start()
    {
        if (AnimationTextures.Length <= 0)
        {
            Destroy(this);
            return;
        }
        textureNameID = Shader.PropertyToID("_MainTex");
        Renderer r = gameObject.GetComponent<Renderer>();
        material = r.material;
    }

    void FixedUpdate()
    {
        // The float index advances by Speed per fixed step and is truncated, so at 0.6 each
        // texture lasts one or two steps.
        curentIndex += Speed;
        if (curentIndex >= AnimationTextures.Length)
        {
            curentIndex = 0;
        }
        material.SetTexture(textureNameID, AnimationTextures[(int)curentIndex]);
    }
}
