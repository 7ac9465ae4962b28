/// <summary>
/// Puts the tank's static and dash clips in Playing, with a separate wall-hit stop.
/// </summary>
public class TankAnimationController : ZombieAnimationController
{
	public void PlayStatic()
	{
		Playing = "Static";
	}

	public void PlayDashStart()
	{
		Playing = "DashStart";
	}

	public void PlayDashStop(bool hitWall = false)
	{
		Playing = hitWall ? "DashHitWall" : "DashStop";
	}
}
