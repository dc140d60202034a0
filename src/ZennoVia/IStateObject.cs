/*
 * Contract for objects that set up their state and react to State changes.
 */
using UnityEngine;

namespace ZennoVia
{
    public interface IStateObject
    {
        void InitState();

        void OnChangeState(State state);
    }
}
