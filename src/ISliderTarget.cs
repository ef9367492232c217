/// <summary>
/// Contract for objects that get a slider's progress value through OnSliderUpdate.
/// </summary>
public interface ISliderTarget
{
    void OnSliderUpdate(float progress);
}
