/// <summary>
/// Holds one current state. ChangeState runs the old state's Exit and then the new state's Enter,
/// even when both are the same state, and Update runs Execute only once a state has been set.
/// </summary>
public class StateMachine<T>
{
    private State<T> currentState;

    public State<T> CurrentState { get { return currentState; } }

    public StateMachine()
	{
		currentState = null;
	}

	public void ChangeState(State<T> state)
	{
		if (currentState != null)
			currentState.Exit();

		currentState = state;
		currentState.Enter();
	}

	public void Update()
	{
		if (currentState != null)
			currentState.Execute();
	}
}
