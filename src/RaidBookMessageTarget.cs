/*
 * Interfaces for raid-book UI messages. Deriving from IEventSystemHandler lets Unity's
 * ExecuteEvents deliver banner, back, OK and sort clicks.
 */
using UnityEngine.EventSystems;

public interface IRaidBookMessageTarget : IEventSystemHandler
{
    void ProcessOnClickBanner(bool isAvailable);
    void ProcessOnAndroidBack();
}

public interface IRaidBookPageAllMessageTarget : IEventSystemHandler
{
    void ProcessOnClickOk();
}

public interface IRaidBookSortMessageTarget : IEventSystemHandler
{
    void ProcessOnClickElementBtn(int index);
}
