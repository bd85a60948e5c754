/// <summary>
/// Concrete single move with no behaviour beyond the inherited one.
/// </summary>
public class AI_Single_Simple : AI_SingleMove {
	#region Monobehaviour Events
	#endregion
}
