/*
 * Wraps one of three Unity renderers (a SpriteRenderer, a UI Image or a vector-graphics SVGImage)
 * behind a single serializable object, so callers can read and change color, sprite and enabled
 * state or start DOTween animations without knowing which one is used. The serialized type field
 * picks the component. Each accessor first calls IsValid, which checks only the field matching
 * that type, then switches on type to forward the call. When the chosen field is unassigned,
 * getters return neutral defaults (null, false, white or zero) and setters do nothing, so a holder
 * left empty in the Inspector fails quietly instead of throwing.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Unity.VectorGraphics;
using UnityEngine;

[System.Serializable]
public class GraphicHolder
{
    /// <summary>
    /// Selects which of the three serialized component fields is used; the other two are ignored
    /// even if they are assigned.
    /// </summary>
    public enum GraphicType
    {
        Sprite,
        SVG,
        Image
    }

    /// <summary>
    /// Defaults to Sprite, so a holder that is not edited in the Inspector expects spriteRenderer
    /// to be set.
    /// </summary>
    [SerializeField]
    private GraphicType type = GraphicType.Sprite;

    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private UnityEngine.UI.Image image;
    [SerializeField]
    private SVGImage svg;

    /// <summary>
    /// The color, sprite and enabled properties forward to their Get and Set methods, so the holder
    /// can be read and written like a renderer's own properties.
    /// </summary>
    public Color color
    {
        get { return GetColor(); }
        set { SetColor(value); }
    }

    public Sprite sprite
    {
        get { return GetSprite(); }
        set { SetSprite(value); }
    }

    public bool enabled
    {
        get { return GetEnabled(); }
        set { SetEnabled(value); }
    }

    /// <summary>
    /// Null when the chosen component is unassigned, so callers must check it before use.
    /// </summary>
    public Transform transform => GetTransform();

    /// <summary>
    /// Looks only at the field for the current type; for example, type SVG with spriteRenderer
    /// assigned but svg null returns false.
    /// </summary>
    public bool IsValid()
    {
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer != null;
            case GraphicType.SVG:
                return svg != null;
            case GraphicType.Image:
                return image != null;
        }
        // Reached only for an enum value outside the three named cases, such as one cast from an
        // integer.
        return false;
    }

    public Transform GetTransform()
    {
        if (!IsValid())
        {
            return null;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.transform;
            case GraphicType.SVG:
                return svg.transform;
            case GraphicType.Image:
                return image.transform;
        }
        return null;
    }

    public Sprite GetSprite()
    {
        if (!IsValid())
        {
            return null;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.sprite;
            case GraphicType.SVG:
                return svg.sprite;
            case GraphicType.Image:
                return image.sprite;
        }
        return null;
    }

    /// <summary>
    /// Returns false both when the component is missing and when it has no sprite, so it cannot
    /// tell those two cases apart.
    /// </summary>
    public bool HasSprite()
    {
        if (!IsValid())
        {
            return false;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.sprite != null;
            case GraphicType.SVG:
                return svg.sprite != null;
            case GraphicType.Image:
                return image.sprite != null;
        }
        return false;
    }

    public void SetSprite(Sprite sprite)
    {
        if (!IsValid())
        {
            return;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                spriteRenderer.sprite = sprite;
                break;
            case GraphicType.SVG:
                svg.sprite = sprite;
                break;
            case GraphicType.Image:
                image.sprite = sprite;
                break;
        }
    }

    /// <summary>
    /// Returns white instead of throwing when the component is missing.
    /// </summary>
    public Color GetColor()
    {
        if (!IsValid())
        {
            return Color.white;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.color;
            case GraphicType.SVG:
                return svg.color;
            case GraphicType.Image:
                return image.color;
        }
        return Color.white;
    }

    public void SetColor(Color color)
    {
        if (!IsValid())
        {
            return;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                spriteRenderer.color = color;
                break;
            case GraphicType.SVG:
                svg.color = color;
                break;
            case GraphicType.Image:
                image.color = color;
                break;
        }
    }

    /// <summary>
    /// Starts a DOTween color tween through DOTween's extension method for the wrapped component's
    /// type. It returns null when invalid, so callers must null-check before chaining settings onto
    /// the result.
    /// </summary>
    public TweenerCore<Color, Color, ColorOptions> DOColor(Color endValue, float duration)
    {
        if (!IsValid())
        {
            return null;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.DOColor(endValue, duration);
            case GraphicType.SVG:
                return svg.DOColor(endValue, duration);
            case GraphicType.Image:
                return image.DOColor(endValue, duration);
        }
        return null;
    }

    /// <summary>
    /// Tweens only the alpha channel toward endValue (0 transparent, 1 opaque) and keeps the RGB
    /// values.
    /// </summary>
    public TweenerCore<Color, Color, ColorOptions> DOFade(float endValue, float duration)
    {
        if (!IsValid())
        {
            return null;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.DOFade(endValue, duration);
            case GraphicType.SVG:
                return svg.DOFade(endValue, duration);
            case GraphicType.Image:
                return image.DOFade(endValue, duration);
        }
        return null;
    }

    /// <summary>
    /// Kills tweens whose target is the wrapped component, such as those from DOColor and DOFade,
    /// and returns DOTween's count of killed tweens. It returns 0 when the holder is invalid.
    /// </summary>
    public int DOKill()
    {
        if (!IsValid())
        {
            return 0;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.DOKill();
            case GraphicType.SVG:
                return svg.DOKill();
            case GraphicType.Image:
                return image.DOKill();
        }
        return 0;
    }

    public bool GetEnabled()
    {
        if (!IsValid())
        {
            return false;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                return spriteRenderer.enabled;
            case GraphicType.SVG:
                return svg.enabled;
            case GraphicType.Image:
                return image.enabled;
        }
        return false;
    }

    /// <summary>
    /// Toggles only the component, so the game object, its children and its other components stay
    /// active; SetActive below switches the whole game object.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        if (!IsValid())
        {
            return;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                spriteRenderer.enabled = enabled;
                break;
            case GraphicType.SVG:
                svg.enabled = enabled;
                break;
            case GraphicType.Image:
                image.enabled = enabled;
                break;
        }
    }

    public void SetActive(bool active)
    {
        if (!IsValid())
        {
            return;
        }
        switch (type)
        {
            case GraphicType.Sprite:
                spriteRenderer.gameObject.SetActive(active);
                break;
            case GraphicType.SVG:
                svg.gameObject.SetActive(active);
                break;
            case GraphicType.Image:
                image.gameObject.SetActive(active);
                break;
        }
    }

    // Is only valid on Image Types
    public TweenerCore<float, float, FloatOptions> DOFillAmount(float endValue, float duration)
    {
        // Type is checked before IsValid, so a non-Image holder warns even when its component is
        // assigned, while an Image holder with no image returns null silently.
        if (type != GraphicType.Image)
        {
            Debug.LogWarning("Fill only works only Image type Graphic Holders.");
            return null;
        }

        if (!IsValid())
        {
            return null;
        }

        return image.DOFillAmount(endValue, duration);
    }
}
