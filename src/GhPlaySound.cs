/// <summary>
/// The scene sound's component.
/// </summary>
public class GhPlaySound : GhAudio {
}
