/*
 * Scrolls a renderer's texture vertically by changing its material's main texture offset, either
 * by a step (ScrollTextureDifference) or to an absolute position (ScrollTextureTotal). Distances
 * are turned into pixels with pixelsPerUnit and then into a fraction of the texture height,
 * wrapped to 0–1. The renderer and material are cached by Init, which each public method runs
 * first when needed, so calls made before Awake still work. Texture swaps resize the object so one
 * pixel covers 1/pixelsPerUnit units.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ScrollingImage : MonoBehaviour
{
    // cached components
    private Renderer _myRenderer = null;
    private Material _myMaterial = null;

    // setup variables
    private bool _init = false;
    [InspectorButtonAttribute("SetSizeForTextureEditor")]
    public bool setSize;
    [Range(0,2)]
    public float scrollMultiplier = 1;
    public int pixelsPerUnit = 50;


    void Awake()
    {
        if (!_init)
        {
            Init();
        }
    }

    /// <summary>
    /// Reading Renderer.material gives this renderer its own material instance, so offset and
    /// shader changes affect only this object. It returns false and stays uninitialised when no
    /// usable renderer is found.
    /// </summary>
    private bool Init()
    {
        _myRenderer = GetComponent<Renderer>();
        if (_myRenderer != null && _myRenderer.material != null)
        {
            _myMaterial = _myRenderer.material;
            _init = true;
        }
        else
        {
            Debug.LogWarning("Scrolling Image does not have correct compoinents");
        }

        return _init;
    }

    // scroll incrementally
    public void ScrollTextureDifference(float scrollAmount)
    {
        // Moves the offset by a step. Example: amount 0.1, multiplier 1 and 50 pixels per unit
        // give 5 pixels; on a 500-pixel-tall texture that adds 0.01, wrapped into 0–1. A disabled
        // renderer is left untouched.
        if (!_init)
        {
            if (!Init())
            {
                return;
            }
        }

        if (_myRenderer.enabled)
        {   
            scrollAmount *= scrollMultiplier;
            // calculate pixel offset
            float pixelOffset = scrollAmount * pixelsPerUnit;
  
            // calculate the percentage of offest
            // mod by 1 to loop the image on the y axis
            float yAmount = Mathf.Repeat(
                                _myMaterial.mainTextureOffset.y + 
                                pixelOffset / _myMaterial.mainTexture.height, 
                                1);

            // create the new offset
            Vector2 vOffset = new Vector2(_myMaterial.mainTextureOffset.x, yAmount);

            // apply the new offset
            _myMaterial.mainTextureOffset = vOffset;
        }
    }

    /// <summary>
    /// Does nothing before Init has cached a material. The grey flag also sets _EffectAmount on the
    /// new shader.
    /// </summary>
    public void SetShader(Shader s, bool isGrey = false)
    {
        if (_myMaterial != null)
        {
            _myMaterial.shader = s;

            if (isGrey)
            {
                _myMaterial.SetFloat("_EffectAmount", 0.87f);
            }
        }
    }

    // scroll from origin
    public void ScrollTextureTotal(float scrollAmount)
    {
        if (!_init)
        {
            if (!Init())
            {
                return;
            }
        }

        if (_myRenderer.enabled)
        {
            scrollAmount *= scrollMultiplier;
            // calculate pixel offset
            float pixelOffset = scrollAmount * pixelsPerUnit;
  
            // calculate the percentage of offest
            // mod by 1 to loop the image on the y axis
            float yAmount = Mathf.Repeat(pixelOffset / _myMaterial.mainTexture.height, 1);

            // create the new offset
            Vector2 vOffset = new Vector2(_myMaterial.mainTextureOffset.x, yAmount);

            // apply the new offset
            _myMaterial.mainTextureOffset = vOffset;
        }       
    }

    /// <summary>
    /// Swaps the texture only when one is already assigned, then resizes to fit it; with no current
    /// texture, the renderer is hidden instead.
    /// </summary>
    public void UpdateTexture(Texture2D newTexture)
    {
        if (!_init)
        {
            if (!Init())
            {
                return;
            }
        }

        if (_myRenderer.material.mainTexture != null)
        {
            _myRenderer.material.mainTexture = newTexture;

            SetSizeForTexture();
        }
        else
        {
            _myRenderer.enabled = false;
        }        
    }

    /// <summary>
    /// Scales the object to texture size over pixelsPerUnit. Example: a 200×100 texture at 50
    /// pixels per unit gives a scale of 4×2. It re-enables the renderer and resets tiling to 1, or
    /// hides the renderer when there is no texture.
    /// </summary>
    void SetSizeForTexture()
    {
        if (!_init)
        {
            if (!Init())
            {
                return;
            }
        }

        if (_myRenderer.material.mainTexture != null)
        {
            // retrieve textures
            float newScaleX = ( _myRenderer.material.mainTexture.width / (float)(pixelsPerUnit));
            float newScaleY = ( _myRenderer.material.mainTexture.height / (float)(pixelsPerUnit));

            // update local scale
            transform.localScale = new Vector3(newScaleX, newScaleY, 1);

            _myRenderer.enabled = true;

            // need to set scale to 1 so tiling is for an integar multiple of height
            _myRenderer.material.mainTextureScale = Vector2.one;
        }
        else
        {
            _myRenderer.enabled = false;
        }

    }
	/// <summary>
	/// Invoked through the Inspector button on setSize. It uses sharedMaterial so that resizing in
	/// the editor does not create a material instance.
	/// </summary>
	void SetSizeForTextureEditor()
	{
		if (GetComponent<Renderer>() && GetComponent<Renderer>().sharedMaterial.mainTexture != null)
		{
            float newScaleX = ( GetComponent<Renderer>().sharedMaterial.mainTexture.width / (float)(pixelsPerUnit));
            float newScaleY = ( GetComponent<Renderer>().sharedMaterial.mainTexture.height / (float)(pixelsPerUnit));

            // update local scale
            transform.localScale = new Vector3(newScaleX, newScaleY, 1);
		}
	}
}
