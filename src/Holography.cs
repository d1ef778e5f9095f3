/*
 * Loads a holographic event material from Resources and assigns it to the UITexture on the same
 * GameObject. Awake reads each shader property from the material into the serialized fields, then
 * writes the fields back through UpdateMaterialParam, so the inspector defaults are replaced by
 * the material's own values whenever a UITexture is present. OnDestroy detaches the material from
 * the UITexture again.
 */
using UnityEngine;

public class Holography : MonoBehaviour
{

    [SerializeField]
    private float _spiralAngle;

    [SerializeField]
    private float _spiralBaseDistance = 1.0f;

    [SerializeField]
    private float _spiralPower = 2.0f;

    [SerializeField]
    private float _monoColor = 1.0f;

    [SerializeField]
    private Color _diffColor1 = new Color(1.0f, 1.0f, 1.0f , 1.0f);

    [SerializeField]
    private Color _diffColor2 = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    [SerializeField]
    private float _diffLerp;

    [SerializeField]
    private Color _scanLineColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    [SerializeField]
    private float _scanLineIntensity = 4.0f;

    [SerializeField]
    private float _scanLineWaveAmp = 4.0f;

    [SerializeField]
    private float _scanLineWaveLength = 4.0f;

    [SerializeField]
    private float _scanLineShift = 1.0f;

    [SerializeField]
    private float _scanLineSize = 1.0f;

    [SerializeField]
    private float _scanLineStepOn = 1.0f;

    [SerializeField]
    private float _scanLineStepOff = 1.0f;

    [SerializeField]
    private float _scanLineOutsideAddBrightness = 0.5f;

    [SerializeField]
    private float _scanLineGradation = 1.0f;

    private UITexture _uiTex;

    void Awake()
    {
        _uiTex = this.GetComponent<UITexture>();
        if (_uiTex != null)
        {
            // The as cast yields null if this path doesn't load a Material, and every step below
            // needs a non-null material.
            Material material = Resources.Load("2D_WC/Materials/Event/event_holo") as Material;

            // Fields and shader property names pair one to one, in the same order as in
            // UpdateMaterialParam. A property added to one list needs adding to the other.
            _spiralAngle = material.GetFloat("_SpAng");
            _spiralBaseDistance = material.GetFloat("_SpDist");
            _spiralPower = material.GetFloat("_SpPow");
            _monoColor = material.GetFloat("_MonoColor");
            _diffColor1 = material.GetColor("_DiffColor1");
            _diffColor2 = material.GetColor("_DiffColor2");
            _diffLerp = material.GetFloat("_DiffLerp");
            _scanLineColor = material.GetColor("_SLColor");
            _scanLineIntensity = material.GetFloat("_SLInt");
            _scanLineWaveAmp = material.GetFloat("_SLWAmp");
            _scanLineWaveLength = material.GetFloat("_SLWLen");
            _scanLineShift = material.GetFloat("_SLShift");
            _scanLineSize = material.GetFloat("_SLSize");
            _scanLineStepOn = material.GetFloat("_SLStepOn");
            _scanLineStepOff = material.GetFloat("_SLStepOff");
            _scanLineOutsideAddBrightness = material.GetFloat("_SLBrOut");
            _scanLineGradation = material.GetFloat("_SLGrad");
            // Writes back the values just read, so on this path the material keeps its settings.
            UpdateMaterialParam(material);

            _uiTex.mainTexture = null;
            _uiTex.material = material;
        }
    }

    void OnDestroy()
    {
        if (_uiTex != null)
        {
            // Only the UITexture's reference is cleared; the material asset itself is left as it
            // is.
            _uiTex.material = null;
        }
    }

    /// <summary>
    /// Pushes each field into its matching shader property. This is the only place where the field
    /// values reach a material.
    /// </summary>
    private void UpdateMaterialParam(Material material)
    {
        material.SetFloat("_SpAng", _spiralAngle);
        material.SetFloat("_SpDist", _spiralBaseDistance);
        material.SetFloat("_SpPow", _spiralPower);
        material.SetFloat("_MonoColor", _monoColor);
        material.SetColor("_DiffColor1", _diffColor1);
        material.SetColor("_DiffColor2", _diffColor2);
        material.SetFloat("_DiffLerp", _diffLerp);
        material.SetColor("_SLColor", _scanLineColor);
        material.SetFloat("_SLInt", _scanLineIntensity);
        material.SetFloat("_SLWAmp", _scanLineWaveAmp);
        material.SetFloat("_SLWLen", _scanLineWaveLength);
        material.SetFloat("_SLShift", _scanLineShift);
        material.SetFloat("_SLSize", _scanLineSize);
        material.SetFloat("_SLStepOn", _scanLineStepOn);
        material.SetFloat("_SLStepOff", _scanLineStepOff);
        material.SetFloat("_SLBrOut", _scanLineOutsideAddBrightness);
        material.SetFloat("_SLGrad", _scanLineGradation);
    }

    void Update()
    {
        if (_uiTex != null && _uiTex.drawCall != null && _uiTex.drawCall.dynamicMaterial != null)
        {
        }
    }

}
