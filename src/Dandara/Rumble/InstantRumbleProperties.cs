namespace Dandara.Rumble
{
	/// <summary>
	/// One short rumble: the pad vibration to use (ifNotSwitch, for pads driven through Rewired)
	/// and a factor on its strength.
	/// </summary>
	[System.Serializable]
	public class InstantRumbleProperties
	{
		public float strengthMultiplier = 1.0f;
		public InstantRumbleRewiredProperties ifNotSwitch = new InstantRumbleRewiredProperties();
	}
}
