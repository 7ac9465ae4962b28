using UnityEngine;

/// <summary>
/// Base of the game's components. Awake takes the snapshot that Reset restores when the pool takes the
/// object back; at level start the level loader sets the editor values, then calls Initialize and
/// OnGameObjectDeserialized.
/// </summary>
public class BaseComponent : MonoBehaviour
{
	public interface IResetComponent<T>
	{
		void Save(T component);
		void Reset(T component);
	}

	private IResetComponent<BaseComponent> snapshot;

	/// <summary>There is no editor here: the game is always playing.</summary>
	public bool CanExecute => true;

	private void Awake()
	{
		OnCreate();
		OnAwake();
		snapshot = Save();
	}

	protected virtual void OnCreate()
	{
	}

	protected virtual void OnAwake()
	{
	}

	public virtual void Initialize()
	{
	}

	public virtual void OnGameObjectDeserialized()
	{
	}

	public virtual IResetComponent<BaseComponent> Save()
	{
		return null;
	}

	protected void Reset<TReset, TComponent>(TComponent component) where TReset : IResetComponent<TComponent>
	{
		((TReset)(object)snapshot).Reset(component);
	}
}
