using System;
using UnityEngine;

/// <summary>
///     ステートマシン: states registered by id, each with enter, tick and exit. A reserved state
///     takes over at the start of the next Update (exit old, enter new), then the current state
///     ticks once per frame.
/// </summary>
public class StateMachine : MonoBehaviour
{
    class State
    {
        public Action<StateMachine> Enter;
        public Action<StateMachine> Tick;
        public Action<StateMachine> Exit;
    }

    State[] states = new State[0];
    int reservedStateId = -1;

    public int CurrentStateId { get; private set; } = -1;

    /// <summary>Sizes the machine for count states and starts it again from state 0.</summary>
    public void Reset(int count)
    {
        states = new State[count];
        CurrentStateId = -1;
        reservedStateId = 0;
    }

    public void RegisterState(int id, string name, Action<StateMachine> enter, Action<StateMachine> tick, Action<StateMachine> exit)
    {
        states[id] = new State { Enter = enter, Tick = tick, Exit = exit };
    }

    public void ReserveState(int id)
    {
        reservedStateId = id;
    }

    void Update()
    {
        if (reservedStateId >= 0)
        {
            int next = reservedStateId;
            reservedStateId = -1;
            if (CurrentStateId >= 0) { call(states[CurrentStateId].Exit); }
            CurrentStateId = next;
            call(states[next].Enter);
        }
        if (CurrentStateId >= 0) { call(states[CurrentStateId].Tick); }
    }

    void call(Action<StateMachine> action)
    {
        if (action != null) { action(this); }
    }
}
