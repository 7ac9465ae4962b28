using UnityEngine;

/// <summary>
/// Fires on a trigger enter from its layers, or by hand: it sends its signal (a [SignalReceiver]
/// method's name) to its receivers.
/// </summary>
public class Trigger : MonoBehaviour
{
	public LayerMask Layers;
	public string Signal;
	public GameObject[] Receivers = new GameObject[0];

	public void StartManualTrigger()
	{
		Fire();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if ((Layers & 1 << other.gameObject.layer) != 0)
		{
			Fire();
		}
	}

	private void Fire()
	{
		foreach (GameObject receiver in Receivers)
		{
			receiver.SendMessage(Signal);
		}
	}
}
