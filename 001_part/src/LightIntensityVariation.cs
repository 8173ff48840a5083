/*
 * Makes a 2D light flicker by easing its intensity and outer point radius from the previous values
 * toward random targets within ±_variation of the values it had at startup, drawing new targets
 * every 1/_frequency seconds. Awake records the startup values and the first targets, and Update
 * advances the easing each frame. If a SpriteRenderer sits on the same object, its material gets
 * the base intensity once, the live intensity every frame, and the light color whenever that
 * changes.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
 
[RequireComponent (typeof (Light2D))]
public class LightIntensityVariation : MonoBehaviour
{
    [SerializeField, Range(0,0.5f)] private float _variation;
    [SerializeField] private Color _lightColor;
    [SerializeField, Range(0.01f,50f)] private float _frequency = 50f;
 
    /// <summary>
    /// Property IDs are looked up once and shared by all instances, so the per-frame material
    /// writes avoid string lookups.
    /// </summary>
    private static readonly int s_intensity = Shader.PropertyToID ("_Intensity");
    private static readonly int s_size = Shader.PropertyToID ("_Size");
    private static readonly int s_color = Shader.PropertyToID ("_Color");
    private static readonly int s_baseIntensity = Shader.PropertyToID ("_BaseIntensity");
 
    private float _initIntensity;
    private float _initOuterRadius;
    private float _previousIntensity;
    private float _previousOuterRadius;
    private float _finalIntensity;
    private float _finalOuterRadius;
    private float _t;
    private Material _material;
    private Light2D _light2D;
 
    private void Awake ()
    {
        _light2D = GetComponent<Light2D> ();
        _t = 0f;
        _initIntensity = _light2D.intensity;
        _initOuterRadius = _light2D.pointLightOuterRadius;
        _previousIntensity = _initIntensity;
        _previousOuterRadius = _initOuterRadius;
        // Targets scale with the startup value, e.g. intensity 2 and _variation 0.25 give a target
        // drawn between 1.5 and 2.5.
        _finalIntensity = Random.Range (_initIntensity - _variation * _initIntensity, _initIntensity + _variation * _initIntensity);
        _finalOuterRadius = Random.Range (_initOuterRadius - _variation * _initOuterRadius, _initOuterRadius + _variation * _initOuterRadius);
        // Reading .material hands back this renderer's own material instance, so these writes do
        // not touch other sprites sharing the asset.
        _material = TryGetComponent (out SpriteRenderer spriteRenderer) ? spriteRenderer.material : null;
        // The serialized color is overwritten by the light's color here, so the Inspector value
        // has no lasting effect.
        _lightColor = _light2D.color;
        if ( _material)
        {
            _material.SetColor (s_color, _lightColor);
            _material.SetFloat (s_baseIntensity, _initIntensity);
        }
    }
 
    private void Update ()
    {
        _t += Time.deltaTime;
        // _t * _frequency reaches 1 after 1/_frequency seconds, e.g. 0.02 s at 50; Lerp clamps
        // beyond that, holding the target until the reset below.
        _light2D.intensity = Mathf.Lerp (_previousIntensity, _finalIntensity, _t * _frequency);
        _light2D.pointLightOuterRadius = Mathf.Lerp (_previousOuterRadius, _finalOuterRadius, _t * _frequency);
       
       if ( _material != null)
       {
            _material.SetFloat (s_intensity, _light2D.intensity);
            if (_lightColor != _light2D.color)
            {
                _lightColor = _light2D.color;
                _material.SetColor (s_color, _lightColor);
            }
       }
 
       // The reached values become the new start points, so the next cycle continues from where
       // the light is and does not jump.
       if ( _t > 1f/_frequency)
       {
            _t = 0f;
            _previousIntensity = _light2D.intensity;
            _previousOuterRadius = _light2D.pointLightOuterRadius;
            _finalIntensity = Random.Range (_initIntensity - _variation * _initIntensity, _initIntensity + _variation * _initIntensity);
            _finalOuterRadius = Random.Range (_initOuterRadius - _variation * _initOuterRadius, _initOuterRadius + _variation * _initOuterRadius);
       }
    }
}
