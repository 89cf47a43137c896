/*
 * Scrolls the texture offsets of one material slot on this renderer every frame. Each texture
 * property named in typeTextureNames moves by USpeed and VSpeed units per second. A missing
 * texture or a slot index outside the material array only prints an error.
 */
using System;
using UnityEngine;

[Serializable]
public class UVAnimation : MonoBehaviour
{
    public float USpeed;
    public float VSpeed;
    public int numMaterial;
    public string[] typeTextureNames;

    public virtual void Update()
    {
        // The guard checks the slot index against the material array on every frame.
        if (
            numMaterial >= 0 &&
            numMaterial < renderer.materials.Length)
        {
            int num = 0;
            while (num < typeTextureNames.Length)
            {
                if (renderer.materials[numMaterial]
                    .GetTexture(typeTextureNames[num]))
                {
                    // Reads the offset, adds this frame's step and writes it back, so the offset
                    // keeps growing with no wrap.
                    Vector2 textureOffset = renderer
                        .materials[numMaterial]
                        .GetTextureOffset(typeTextureNames[num]);
                    textureOffset.x = textureOffset.x + USpeed * Time.deltaTime;
                    textureOffset.y = textureOffset.y + VSpeed * Time.deltaTime;
                    renderer.materials[numMaterial]
                        .SetTextureOffset(typeTextureNames[num],
                            textureOffset);
                }
                else
                {
                    print("Error in UVAnimation, texture " + typeTextureNames[num] + " not found");
                }
                num = num + 1;
            }
        }
        else
        {
            print("Error in UVAnimation, numMaterial out of range");
        }
    }
}
