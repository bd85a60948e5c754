namespace Dandara.Rumble
{
	/// <summary>
	/// Which motor of a pad a rumble listener drives: Left is motor 0, Right motor 1.
	/// </summary>
	public enum SerializedVibrationDevicePosition
	{
		Left,
		Right
	}
}
