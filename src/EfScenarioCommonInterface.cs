/*
 * Scene-wide singleton that exposes three serialized scenario effect components through getters,
 * so other code can reach them without its own references.
 */
using UnityEngine;

public class EfScenarioCommonInterface : SingletonMonoBehaviour<EfScenarioCommonInterface>
{
    [SerializeField] EfScenarioEraElem _gadgetEraElem;
    [SerializeField] EfScenarioNextGame _nextGame;
    [SerializeField] EfScenarioStoryList _storyList;

    public EfScenarioEraElem GetEraElem() { return _gadgetEraElem; }
    public EfScenarioNextGame GetNextGame() { return _nextGame; }
    public EfScenarioStoryList GetStoryList() { return _storyList; }
}
