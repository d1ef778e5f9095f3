/*
 * Shows a row of status icons above a character's status gauge. Create instantiates the prefab
 * under a parent, Initialize merges in status types and plays a clip picked by their count, and
 * Update keeps the marker on the gauge every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityMarker : MonoBehaviour
{
    [SerializeField]
    private UISprite[] _icons;

    private Animation _anime;
    private CharaBehavior _chara;
    private List<CharaStatus.StatusType> _statusTypes;

    public static AbilityMarker Create(GameObject parent)
    {
        var p = "2D_WC/Prefab/Battle/AbilityMarker";
        var inst = NGUITools.AddChild(parent, SingletonMonoBehaviour<ResourceManager>.Instance.Load(p) as GameObject);
        inst.name = "AbilityMarker";
        return inst.GetComponent<AbilityMarker>();
    }

    public CharaBehavior Chara
    {
        get {return _chara;}
    }

    void Awake()
    {
        _anime = GetComponent<Animation>();
    }

    /// <summary>
    /// Null arguments are ignored. The first call keeps the caller's list object itself, so later
    /// calls append into that same list. A count of 1, 2, or 3 and more picks the clip, and zero
    /// hides every icon. Icons past the count keep their old sprite, and types past the icon count
    /// are not shown.
    /// </summary>
    public void Initialize(CharaBehavior chara, List<CharaStatus.StatusType> statusTypes)
    {
        if (statusTypes == null || chara == null)
        {
            return;
        }

        if (_statusTypes == null)
        {
            _statusTypes = statusTypes;
        }
        else
        {
            _statusTypes.AddRange(statusTypes);
        }

        _chara = chara;
        // Called directly so the marker is placed on the gauge before its first frame.
        Update();

        if (_statusTypes.Count == 1)
        {
            _anime.Play("Btl_AbilityMarker_01");
        }
        else if (_statusTypes.Count == 2)
        {
            _anime.Play("Btl_AbilityMarker_02");
        }
        else if (_statusTypes.Count >= 3)
        {
            _anime.Play("Btl_AbilityMarker_03");
        }
        else
        {
            foreach (var icon in _icons)
            {
                icon.enabled = false;
            }
            return;
        }

        for (var i = 0; i < _icons.Length; ++i)
        {
            if (i < _statusTypes.Count)
            {
                var spriteName = CharaStatus.GetStatusSpriteName(_statusTypes[i]);
                _icons[i].spriteName = spriteName;
            }
        }
    }

    private void Update()
    {
        if (_chara != null)
        {
            // Helper summons refresh their gauge position from the body first, so the marker
            // follows the body.
            if (_chara.IsHelperSummon)
            {
                _chara._statusGauge.UpdatePosition(_chara._bodyTransform.position, _chara._material.Depth);
            }

            var pos = _chara._statusGauge.cachedTransform.position;
            transform.position = pos;
        }
    }
}
