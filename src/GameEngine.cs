/// <summary>
/// What lasts from scene to scene: the stage being played.
/// </summary>
public static class GameEngine {
	public static int stage_num;
}
