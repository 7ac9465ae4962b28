using UnityEngine;

/// <summary>The player's mutation picker, with the DNA the player has gained.</summary>
public class MutationSelector : MonoBehaviour
{
	public int Dna { get; private set; }

	public void GainDna(int dna)
	{
		Dna += dna;
	}
}
