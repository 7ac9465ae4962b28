// Stand-in for DOTween (DG.Tweening): only what the game calls. The game starts no tween, so none is kept.
namespace DG.Tweening
{
	public static class DOTween
	{
		/// <summary>Kills the tweens on the target and returns how many there were.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			return 0;
		}
	}
}
