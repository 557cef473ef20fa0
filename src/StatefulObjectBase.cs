/*
 * A Unity component base that maps enum values to states in stateList and forwards each frame's
 * Update to the state machine, doing nothing until a subclass creates that machine.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatefulObjectBase<T, TEnum> : MonoBehaviour 
    where T : class
    where TEnum : System.IConvertible
{
    protected List<State<T>> stateList = new List<State<T>>();

    protected StateMachine<T> stateMachine;

    public virtual void ChangeState(TEnum state)
    {
        if (null == stateMachine) return;

        // ToInt32 gives the enum's numeric value, which is used directly as the list index, so the
        // enum order and the add order must match.
        stateMachine.ChangeState(stateList[state.ToInt32(null)]);
    }

    public virtual bool IsCurrentState(TEnum state)
    {
        if (null == stateMachine) return false;

        return stateMachine.CurrentState == stateList[state.ToInt32(null)];
    }

    public void Update()
    {
        if (null != stateMachine)
        {
            stateMachine.Update();
        }
    }
}
