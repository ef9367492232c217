/// <summary>
/// Contract for objects whose SkipState takes a ProgressSaver.ProgressData to skip their state.
/// </summary>
public interface ISkippable
{
    void SkipState(ProgressSaver.ProgressData data);
}
