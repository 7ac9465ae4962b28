/*
 * As a struct, each copy of a timer starts and stops on its own.
 */
using UnityEngine;

/// <summary>A countdown on Time.time; Start() again runs the last duration.</summary>
public struct Timer
{
	/// <summary>
	/// Zero until Start(float) sets it, so a bare Start() completes at once.
	/// </summary>
	private float duration;
	private float startTime;

	public bool Started { get; private set; }

	public void Start(float duration)
	{
		this.duration = duration;
		Start();
	}

	public void Start()
	{
		startTime = Time.time;
		Started = true;
	}

	public void Stop()
	{
		Started = false;
	}

	public bool IsComplete() => Started && Time.time - startTime >= duration;
	public bool IsCompleteOrStopped() => !Started || IsComplete();
}
