using UnityEngine;

/// <summary>
/// A sprite drawn on a mesh on the map.
/// </summary>
public class SimpleSprite : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer meshRenderer;

    /// <summary>
    /// With resize, the mesh takes the sprite's proportions, keeping its height.
    /// </summary>
    public void SetSprite(Sprite sprite, bool resize)
    {
        meshRenderer.material.mainTexture = sprite.texture;
        if (resize && sprite.rect.height > 0)
        {
            Vector3 scale = transform.localScale;
            scale.x = scale.y * sprite.rect.width / sprite.rect.height;
            transform.localScale = scale;
        }
    }

    public void SetColor(Color color)
    {
        meshRenderer.material.color = color;
    }
}
