/// <summary>
/// A base state bound to one owner; Enter, Execute and Exit do nothing unless overridden.
/// </summary>
public class State<T>
{
    protected T owner;

    public State(T owner)
	{
		this.owner = owner;
	}

	public virtual void Enter() { }
	public virtual void Execute() { }
	public virtual void Exit() { }
}
