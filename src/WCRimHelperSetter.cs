/*
 * On start, in edit mode too, copies the three ambient colors set here into GroundManager's normal
 * ambient fields and has it reapply its global shader parameters, doing nothing when no
 * GroundManager exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WCRimHelperSetter : MonoBehaviour
{
    [SerializeField]
    private Color _ambientSkyColor;

    [SerializeField]
    private Color _ambientEquatorColor;

    [SerializeField]
    private Color _ambientGroundColor;

    void Start()
    {
        if (SingletonMonoBehaviour<GroundManager>.Exists())
        {
            GroundManager manager = SingletonMonoBehaviour<GroundManager>.Instance;
            manager._ambientSkyColorNormal = _ambientSkyColor;
            manager._ambientGroundColorNormal = _ambientGroundColor;
            manager._ambientEquatorColorNormal = _ambientEquatorColor;
            manager.SetShaderGlobalParam();
        }
    }
}
