using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ShapeMask : BaseBehaviour
{
    [SerializeField]
    private Texture m_mask;

    public void SetMask(Texture mask)
    {
        m_mask = mask;
    }

    private Image m_image;
    [SerializeField]
    private float m_repeat = 3f;
    [SerializeField]
    private float m_offsetY = 0.0f;

    protected override void Awake()
    {
        base.Awake();
        m_image = GetComponent<Image>();

        // Each image gets its own material. "MaskShader" must be included in the build for
        // Shader.Find to return it.
        Shader shader = Shader.Find("MaskShader");
        m_image.material = new Material(shader);
        Material material = m_image.material;

        //More efficient
        material.enableInstancing = true;

        float iconWidth = m_image.sprite.rect.width;
        float iconHeight = m_image.sprite.rect.height;

        RectTransform trans = ((RectTransform)transform);

        // This is the mask size relative to the sprite rect; a 256-pixel mask over a 128-pixel
        // sprite gives 2.
        float scaleX = m_mask.width / iconWidth;
        float scaleY = m_mask.height / iconHeight;
        material.SetTexture("_Mask", m_mask);
        material.SetFloat("_FactorX", scaleX);
        material.SetFloat("_FactorY", scaleY);
        // A negative x scale tells the shader to mirror the mask.
        material.SetFloat("_FlipX", this.transform.localScale.x < 0 ? 1 : 0);
        material.SetFloat("_Repeat", m_repeat);
        material.SetFloat("_OffsetY", m_offsetY);
    }

    protected override void Update()
    {
        base.Update();
        // Repeat and offset are pushed every frame, so animated or inspector changes show up live.
        m_image.material.SetFloat("_Repeat", m_repeat);
        m_image.material.SetFloat("_OffsetY", m_offsetY);
    }

    protected override void OnDestroy()
    {
        // The material made in Awake is this image's own, so it goes with the image.
        Destroy(m_image.material);
        base.OnDestroy();
    }
}
