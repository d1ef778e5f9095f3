/// <summary>
/// Option bits 1, 2 and 4, distinct so that several can be set together.
/// </summary>
public enum OPTION_FLAGS
{
    NOTIFY_RAID_RESCUE = 1,
    USE_PUSH_NOTIFY = 2,
    NOTIFY_FULL_RECOVER = 4,
}
