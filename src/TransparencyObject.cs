/*
 * Fades an object to partial transparency and back. The opaque material is captured once in Start.
 * MakeTransparent copies it onto a given transparent shader and starts a coroutine that lowers
 * alpha each frame down to _transparency. MakeVisible raises alpha back to 1 and then restores the
 * original material. The fading flags make a request in the opposite direction be ignored until
 * the current fade ends, so callers must ask again afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Handles properties of transparent objects.
/// </summary>
public class TransparencyObject : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Reference to the original material.
    /// </summary>
    private Material _originalMaterial;

    /// <summary>
    /// State of the object.
    /// </summary>
    private bool _transparent;

    /// <summary>
    /// Determines whether the object is being faded in.
    /// </summary>
    private bool _fadingIn;

    /// <summary>
    /// Determines whether the object is being faded out.
    /// </summary>
    private bool _fadingOut;

    /// <summary>
    /// Amount of transparency.
    /// </summary>
    [SerializeField]
    private float _transparency = 0.5f;
    #endregion

    #region Properties

    /// <summary>
    /// Determines if the object is transparent.
    /// </summary>
    public bool IsTransparent
    {
        get
        {
            // This is true only after a fade-out has finished, and false again only after a
            // fade-in has fully completed.
            return _transparent;
        }
    }

    /// <summary>
    /// Determines whether the object is being faded in.
    /// </summary>
    public bool IsFadingIn
    {
        get
        {
            return _fadingIn;
        }
    }

    /// <summary>
    /// Determines whether the object is being faded out.
    /// </summary>
    public bool IsFadingOut
    {
        get
        {
            return _fadingOut;
        }
    }

    #endregion

    #region Start/Update

    /// <summary>
    /// Called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // Reading renderer.material gives this renderer its own material instance. That instance
        // is what MakeVisible restores at the end.
        _originalMaterial = transform.renderer.material;
    }

    /// <summary>
    /// Called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Makes the object transparent.
    /// </summary>
    /// <param name="shader">Transparent shader to use.</param>
    public void MakeTransparent(Shader shader)
    {
        // The request is ignored while the object is transparent or fading back in. Opaque
        // objects, including ones already fading out, pass this test.
        if (!_transparent && !_fadingIn)
        {
            // Create an new material.
            Material newMaterial = new Material(_originalMaterial);

            // Give new material transparent shader.
            newMaterial.shader = shader;

            // Assign new material to object.
            transform.renderer.material = newMaterial;

            // Fade the object out.
            _fadingOut = true;
            // The color of the new material is what the fade-out coroutine reads and lowers.
            StartCoroutine(MakeTransparent());
        }
    }

    /// <summary>
    /// Brings back the object to it original state.
    /// </summary>
    /// <param name="shader">Opaque shader to use.</param>
    public void MakeVisible(Shader shader)
    {
        // Only a fully transparent object that isn't mid-fade-out can start fading in.
        if (_transparent && !_fadingOut)
        {
            // Fade the object in.
            _fadingIn = true;
            // The shader argument is not used. The fade-in keeps the transparent material until
            // the end.
            StartCoroutine(MakeVisible());
        }
    }

    /// <summary>
    /// Coroutine for fading out an transparency object.
    /// </summary>
    private IEnumerator MakeTransparent()
    {
        // Alpha is lowered by the frame time each frame, so from 1 to the default 0.5 takes about
        // half a second. It can end up to one frame's step below the target.
        while (transform.renderer.material.color.a > _transparency)
        {
            Color newAlphaColor = new Color(0, 0, 0, 0);
            newAlphaColor.r = transform.renderer.material.color.r;
            newAlphaColor.g = transform.renderer.material.color.g;
            newAlphaColor.b = transform.renderer.material.color.b;
            newAlphaColor.a = transform.renderer.material.color.a - Time.deltaTime;

            // material.color and the "_Color" property are the same value, so the next loop test
            // sees this write.
            transform.renderer.material.SetColor("_Color", newAlphaColor);
            // Yields one frame between steps.
            yield return null;
        }

        // Set only when the loop ends. Until then IsFadingOut is true and MakeVisible refuses.
        _transparent = true;
        _fadingOut = false;
    }

    /// <summary>
    /// Coroutine for fading in an transparency object.
    /// </summary>
    private IEnumerator MakeVisible()
    {
        // Alpha rises by the frame time until it reaches 1, about half a second from 0.5.
        while (transform.renderer.material.color.a < 1.0f)
        {
            Color newAlphaColor = new Color(0, 0, 0, 0);
            newAlphaColor.r = transform.renderer.material.color.r;
            newAlphaColor.g = transform.renderer.material.color.g;
            newAlphaColor.b = transform.renderer.material.color.b;
            newAlphaColor.a = transform.renderer.material.color.a + Time.deltaTime;

            transform.renderer.material.SetColor("_Color", newAlphaColor);
            yield return null;
        }

        // The material is swapped back only after alpha reaches 1, so the object stays drawn with
        // the transparent shader throughout the fade-in; the transparent copy is then destroyed.
        Destroy(transform.renderer.material);
        transform.renderer.material = _originalMaterial;
        // Clearing both flags here re-enables MakeTransparent.
        _transparent = false;
        _fadingIn = false;
    }
    #endregion
}
