/*
 * Publishes global shader values: the object's rotated up axis as the rim vector, plus three
 * hemisphere colors. It pushes them on start and enable, and in Update only after a color setter
 * or a transform change flags them. ExecuteInEditMode makes this run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WCRimHelper : MonoBehaviour {
    public Vector3 rimVecor = Vector3.up;

    [SerializeField]
    private Color hemisphereTop = Color.black;

    [SerializeField]
    private Color hemisphereMiddle = Color.black;

    [SerializeField]
    private Color hemisphereBottom = Color.black;

    /// <summary>
    /// Starts true, so the first Update pushes values; each color setter sets it again.
    /// </summary>
    private bool hasChanged = true;

    public Color HemisphereTop {
        set {
            hemisphereTop = value;
            hasChanged = true;
        }
        get {
            return hemisphereTop;
        }
    }

    public Color HemisphereMiddle {
        set {
            hemisphereMiddle = value;
            hasChanged = true;
        }
        get {
            return hemisphereMiddle;
        }
    }

    public Color HemisphereBottom {
        set {
            hemisphereBottom = value;
            hasChanged = true;
        }
        get {
            return hemisphereBottom;
        }
    }

    void Start() {
        UpdateParam();
    }
    void OnEnable() {
        UpdateParam();
    }

    void Update() {
        if (transform.hasChanged) {
            hasChanged = true;
            // Cleared so that only later moves trigger another push.
            transform.hasChanged = false;
        }

        if (hasChanged) {
            UpdateParam();
            hasChanged = false;
        }
    }

    void UpdateParam() {
        // No rotation gives (0,1,0); a 90 degree rotation about Z gives (-1,0,0).
        var tmpCV = transform.rotation* Vector3.up;
        tmpCV.Normalize();
        rimVecor = tmpCV;

        Shader.SetGlobalVector("_RimCounterVector", rimVecor);
        Shader.SetGlobalColor("_HemisphereLightTop", hemisphereTop);
        Shader.SetGlobalColor("_HemisphereLightMiddle", hemisphereMiddle);
        Shader.SetGlobalColor("_HemisphereLightBottom", hemisphereBottom);
    }
}
