using System;
using UnityEngine;

public enum MoveableState
{
	Stand,
	Moving,
	Stepping,
	StartClimbing,
	Climbing,
	Falling,
	Jumping,
	JumpFalling
}

public enum MoveSpeed
{
	None,
	Walk,
	Run,
	Sprint
}

/// <summary>The launch of a jump.</summary>
public class Projectile2DEquation
{
	public Vector2 StartPosition;
	public Vector2 StartVelocity;
}

/// <summary>
/// A character's movement as a state machine; FixedUpdate moves the body the way it faces while it moves.
/// Landing, walls, steps and being stuck come from the physics (the host).
/// </summary>
public class Mover : MonoBehaviour
{
	public MoveSpeed DefaultSpeed = MoveSpeed.Walk;
	public LayerMask GroundLayers = 1 << 15;
	public bool MoveOnStart = true;
	public bool OnMovingObject;
	public bool IsGrounded = true;
	private MoveableState state;
	private bool frozen;

	public MoveableState State
	{
		get => state;
		private set
		{
			if (value != state)
			{
				PreviousState = state;
				state = value;
			}
		}
	}

	public MoveableState PreviousState { get; private set; }
	public MoveSpeed CurrentSpeed { get; private set; }
	/// <summary>Units a second, eased by DecelerateTo.</summary>
	public float Speed { get; private set; }
	private CharacterBehaviour Behaviour => GetComponent<Character>().Behaviour;
	private Rigidbody2D Body => GetComponent<Rigidbody2D>();

	public Vector3 Orientation
	{
		get => transform.forward;
		set
		{
			if (value != transform.forward)
			{
				transform.forward = value;
				Behaviour.OnDirectionChange();
			}
		}
	}

	public float GetSpeed(MoveSpeed speed)
	{
		switch (speed)
		{
			case MoveSpeed.Walk:
				return 2;
			case MoveSpeed.Run:
				return 5;
			case MoveSpeed.Sprint:
				return 8;
			default:
				return 0;
		}
	}

	/// <summary>Moves at that speed, MoveSpeed.None being the mover's own default; in the air only when forced.</summary>
	public void Move(MoveSpeed speed, bool force = false)
	{
		if (IsGrounded || force)
		{
			SetMotion(MoveableState.Moving, speed == MoveSpeed.None ? DefaultSpeed : speed);
		}
	}

	public void Move(Vector3 orientation, MoveSpeed speed, bool force = false)
	{
		Orientation = orientation;
		Move(speed, force);
	}

	public void MoveToward(Vector3 position, MoveSpeed speed)
	{
		Move(position.x < transform.position.x ? Vector3.forward.Invert() : Vector3.forward, speed);
	}

	public void SetSpeed(MoveSpeed speed, bool move = true)
	{
		SetMotion(move ? MoveableState.Moving : State, speed);
	}

	public void Stop(bool immediate = false)
	{
		SetMotion(MoveableState.Stand, MoveSpeed.None);
		if (immediate)
		{
			ResetVelocity();
		}
	}

	/// <summary>Lowers the speed toward the target's by rate a second, each fixed frame, then calls back.</summary>
	public void DecelerateTo(MoveSpeed target, float rate, Action onReached = null)
	{
		float targetSpeed = GetSpeed(target);
		Speed = Math.Max(Speed - rate * Time.fixedDeltaTime, targetSpeed);
		if (Speed <= targetSpeed)
		{
			SetSpeed(target, false);
			onReached?.Invoke();
		}
	}

	/// <summary>Leaves the ground; a jump that falls is still a jump.</summary>
	public void Fall()
	{
		IsGrounded = false;
		State = State == MoveableState.Jumping ? MoveableState.JumpFalling : MoveableState.Falling;
	}

	public void Jump(Projectile2DEquation equation)
	{
		IsGrounded = false;
		State = MoveableState.Jumping;
		Body.velocity = equation.StartVelocity;
	}

	public void Climb()
	{
		State = MoveableState.Climbing;
	}

	public void CanStepOver()
	{
		State = MoveableState.Stepping;
	}

	public void Freeze(bool freeze)
	{
		frozen = freeze;
	}

	public void InvertOrientation()
	{
		Orientation = Orientation.Invert();
	}

	public void ResetVelocity()
	{
		Body.velocity = Vector2.zero;
	}

	public void SnapHorizontalPosition()
	{
		transform.position = transform.position with { x = MathF.Round(transform.position.x) };
	}

	public void UpdateIsGrounded()
	{
		IsGrounded = Physics2D.RaycastNonAlloc(transform.position + Vector3.up * 0.1f, Vector2.down, DetectionHelper.CastCheck, 0.2f, GroundLayers) > 0;
	}

	private void SetMotion(MoveableState motion, MoveSpeed speed)
	{
		State = motion;
		Speed = GetSpeed(speed);
		if (speed != CurrentSpeed)
		{
			CurrentSpeed = speed;
			Behaviour.OnSpeedChange();
		}
	}

	private void Start()
	{
		if (MoveOnStart)
		{
			Move(MoveSpeed.None);
		}
	}

	private void FixedUpdate()
	{
		if (State == MoveableState.Moving && !frozen)
		{
			Body.MovePosition(transform.position + transform.TransformDirection(Vector3.right) * (Speed * Time.fixedDeltaTime));
		}
	}
}
