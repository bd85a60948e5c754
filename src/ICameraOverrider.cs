/// <summary>
/// A component that takes the camera over from CameraMovement while it is enabled (e.g. the debug
/// free camera).
/// </summary>
public interface ICameraOverrider
{
    bool enabled { get; set; }
}
