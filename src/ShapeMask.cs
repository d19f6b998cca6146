using UnityEngine;
using UnityEngine.UI;

public class ShapeMask : Core.Utils.BaseBehaviour
{
    [SerializeField]
    private Texture m_mask = null;
    [SerializeField]
    private float m_repeat = 3f;
    [SerializeField]
    private float m_offsetY = 0f;

    private Image m_image;

    public void SetMask(Texture mask)
    {
        m_mask = mask;
    }

    /// <summary>
    /// Builds a per-instance material so each masked image keeps its own mask and flip values; the
    /// texture is scaled by the mask-to-sprite size ratio, e.g. a 256 px mask over a 128 px sprite
    /// gives factor 2.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_image = GetComponent<Image>();

        // Create the material
        Shader maskShader = Shader.Find("MaskShader");
        m_image.material = new Material(maskShader);

        // Set material parameters
        Material goalMat = m_image.material;
        goalMat.enableInstancing = true;

        float width = m_image.sprite.rect.width;
        float height = m_image.sprite.rect.height;

        RectTransform mainRect = (RectTransform)this.transform;

        // Needs m_mask and a sprite set before Awake; SetMask after Awake changes only the field
        // and never reaches the material.
        float scaleX = m_mask.width  / width;
        float scaleY = m_mask.height / height;

        goalMat.SetTexture("_Mask", m_mask);
        goalMat.SetFloat("_FactorX", scaleX);
        goalMat.SetFloat("_FactorY", scaleY);
        goalMat.SetFloat("_FlipX", (transform.localScale.x < 0) ? 1 : 0);
        goalMat.SetFloat("_Repeat", m_repeat);
        goalMat.SetFloat("_OffsetY", m_offsetY);
    }

    /// <summary>
    /// Only repeat and offset are pushed each frame, so they can be animated; mask, scale and flip
    /// stay as set in Awake.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        m_image.material.SetFloat("_Repeat", m_repeat);
        m_image.material.SetFloat("_OffsetY", m_offsetY);
    }

    /// <summary>
    /// The material made in Awake belongs to this instance alone, so it goes with it.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(m_image.material);
    }
}
