using UnityEngine;

/// <summary>The sensor child that feels danger close by: what enters its trigger is handed to the character's form.</summary>
public class DangerZone : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		transform.parent.GetComponent<Character>().Behaviour.OnDanger(other.gameObject);
	}
}
