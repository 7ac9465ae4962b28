/// <summary>A zombie's climber form: a zombie in all but its animations.</summary>
public class ClimberBehaviour : ZombieBehaviour
{
}
