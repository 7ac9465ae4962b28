/// <summary>The human's animations, on a child of the human.</summary>
public class HumanAnimationController : CharacterAnimationController
{
}
