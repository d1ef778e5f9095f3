/*
 * Loads the shared scenario-list prefab, adds it under the given parent, and returns a new
 * component of type T on it.
 */
using System;

using UnityEngine;

public static class OptionUtil
{
    public static T CreateCommonScenarioList<T>(GameObject goParent) where T:Component
    {
        UnityEngine.Object pfb = WidgetUtil.ResLoad("2D_WC/Prefab/Option/Scenario/OptionScenarioCommonList");
        GameObject go = NGUITools.AddChild(goParent, pfb as GameObject);
        return go.AddComponent<T>();
    }
}
