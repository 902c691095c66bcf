/*
 * Sets a ParticleSystem's start size so one particle spans its texture in world units. The
 * InspectorButtonAttribute on setParticleSize names SetParticleSize. SetParticleSize takes
 * referenceTexture, or else the renderer's shared material main texture. It picks a pixel
 * dimension through Getsize according to howToCalculate, divides by pixelsPerUnit, and writes a
 * constant start size to the main module.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SetParticleSizeBySprite : MonoBehaviour {

    public Texture referenceTexture;

    ParticleSystem _pSystem;

    Texture MyReferenceTexture
    {
        get
        {
            if (referenceTexture == null)
            {
                return MyParticles.GetComponent<Renderer>().sharedMaterial.mainTexture;
            }
            return referenceTexture;
        }
    }

    ParticleSystem MyParticles
    {
        get
        {
            if (_pSystem == null)
            {
                _pSystem = GetComponent<ParticleSystem>(); ;
            }
            return _pSystem;
        }
    }

    [InspectorButtonAttribute("SetParticleSize", ButtonWidth = 300f) ]
    public bool setParticleSize;
    public int pixelsPerUnit = 100;
    public enum SizeCheck { UseWidth, UseHeight, UseLargest, UseSmallest }
    public SizeCheck howToCalculate = SizeCheck.UseLargest;

    void SetParticleSize()
    {
        if (MyReferenceTexture == null)
        {
            Debug.Log("SET PARTICLE SIZE: cant set without reference sprite");
            return;
        }

        if (MyParticles == null)
        {
            Debug.Log("SET PARTICLE SIZE: cant set without particle system");
            return;
        }

        float calculatedSize = Getsize();

        // For example, a 256x128 texture with UseLargest gives 256, and 256/100 = 2.56 units at
        // the default pixelsPerUnit. This is float division, so a pixelsPerUnit of 0 yields
        // infinity.
        float worldSize = calculatedSize / pixelsPerUnit;

        ParticleSystem.MainModule mainModule = MyParticles.main;

        // A MinMaxCurve built from one float is a constant, replacing any random range or curve
        // that was set before.
        mainModule.startSize = new ParticleSystem.MinMaxCurve (worldSize);
    }

    float Getsize()
    {
        switch (howToCalculate)
        {
            // Ties go to width, so for a square texture every mode gives the same value.
            case SizeCheck.UseLargest : if (MyReferenceTexture.width >= MyReferenceTexture.height)
                                            return MyReferenceTexture.width;
                                        return MyReferenceTexture.height;

            case SizeCheck.UseSmallest: if (MyReferenceTexture.width <= MyReferenceTexture.height)
                                            return MyReferenceTexture.width;
                                        return MyReferenceTexture.height;

            case SizeCheck.UseHeight: return MyReferenceTexture.height;
                                        

            case SizeCheck.UseWidth:  return MyReferenceTexture.width;

            // Reached only by a cast value outside the enum, which falls back to the largest side.
            default: if (MyReferenceTexture.width >= MyReferenceTexture.height)
                         return MyReferenceTexture.width;
                     return MyReferenceTexture.height;
        }
    }
}
