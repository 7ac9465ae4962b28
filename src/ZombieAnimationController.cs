/// <summary>
/// Plays the runner-stop clip, or clears Playing to end stepping.
/// </summary>
public class ZombieAnimationController : CharacterAnimationController
{
	public void PlayRunnerStop()
	{
		Playing = "RunnerStop";
	}

	public void ResetStepping()
	{
		Playing = null;
	}
}
