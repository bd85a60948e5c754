/// <summary>
/// Holds no state and has only a parameterless constructor.
/// </summary>
public class TestSceneManager {
	public TestSceneManager() {
	}
}
