using UnityEngine;

/// <summary>The sensor child that sees: what enters its trigger is handed to the character's form.</summary>
public class Vision : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		transform.parent.GetComponent<Character>().Behaviour.OnVision(other.gameObject);
	}
}
