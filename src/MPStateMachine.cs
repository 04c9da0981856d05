using System;
using System.Collections.Generic;
using UnityEngine;

//  *    To use, simply extend the MPStateMachine base class and define an Enum State. Methods for states are
//  * invoked automatically via reflection if they begin with the State name
//  * For example to define methods for the Walking state, define the following methods :
//  *
//  *      Walking_Update() {...} // Called every frame while in this state
//  *      Walking_OnCollisionEnter(Collision c) {...} // Called when controller hits a collider
//  *      Walking_EnterState() {...} // Called when we first enter the state
//  *      Walking_ExitState() {...} // Called when we exit the state
//  *
//  * To trigger a state change use SetState()
//  *
//  * To go back to the previous state on the stack use RollbackStateStack()
//  *

public abstract class MPStateMachine : MonoBehaviour
{
    // We use this state class so we can execute the dirty reflection methods only when SetState is called

    public class MPState
    {
        public Enum currentState;

        /// <summary>
        /// Every delegate starts as a no-op, so Unity callbacks that arrive before the first
        /// SetState do nothing.
        /// </summary>
        public Action UpdateMethod = EmptyMethod;
        public Action LateUpdateMethod = EmptyMethod;
        public Action FixedUpdateMethod = EmptyMethod;
        public Action OnGUIMethod = EmptyMethod;
        public Action OnMouseEnterMethod = EmptyMethod;
        public Action OnMouseUpMethod = EmptyMethod;
        public Action OnMouseDownMethod = EmptyMethod;
        public Action OnMouseOverMethod = EmptyMethod;
        public Action OnMouseExitMethod = EmptyMethod;
        public Action OnMouseDragMethod = EmptyMethod;
        public Action<Collider> OnTriggerEnterMethod = EmptyMethodCollider;
        public Action<Collider> OnTriggerStayMethod = EmptyMethodCollider;
        public Action<Collider> OnTriggerExitMethod = EmptyMethodCollider;
        public Action<Collision> OnCollisionEnterMethod = EmptyMethodCollision;
        public Action<Collision> OnCollisionStayMethod = EmptyMethodCollision;
        public Action<Collision> OnCollisionExitMethod = EmptyMethodCollision;
        public Action EnterStateMethod = EmptyMethod;
        public Action ExitStateMethod = EmptyMethod;
    }

    public MPState state = new MPState();
    Enum lastState;

    public Enum CurrentState { get { return state.currentState; } }

    public Enum LastState { get { return lastState; } }

    Enum[] stateStack = new Enum[2];

    /// <summary>
    /// Holds the resolved delegates per state value and method root, so reflection runs once per
    /// state and root for the life of this component. Boxed enum keys compare by type and value.
    /// </summary>
    Dictionary<object, Dictionary<string, Delegate>> lookupCache = new Dictionary<object, Dictionary<string, Delegate>>();
    private static void EmptyMethod() { }
    private static void EmptyMethodCollider(Collider other) { }
    private static void EmptyMethodCollision(Collision other) { }

    public void SetState(Enum newState, bool addToStack = true)
    {
        // Setting the current state again is a no-op. Neither ExitState nor EnterState runs, and
        // the stack is unchanged.
        if (state.currentState != null && state.currentState.Equals(newState))
        {
            return;
        }

        // ExitState must run before currentState changes, because the delegates still belong to
        // the old state. On the first call it is the empty default.
        state.ExitStateMethod();

        lastState = state.currentState;

        state.currentState = newState;

        // Must follow the assignment above, because the lookups are keyed on currentState.
        InitialiseState();

        state.EnterStateMethod();

        // With addToStack false the new state is not pushed. A later RollbackStateStack then
        // returns to the current stack top.
        if (addToStack)
        {
            AddToStateStack(state.currentState);
        }
    }

    protected void InitialiseState()
    {
        state.UpdateMethod = ConfigureDelegate<Action>("Update", EmptyMethod);
        state.LateUpdateMethod = ConfigureDelegate<Action>("LateUpdate", EmptyMethod);
        state.FixedUpdateMethod = ConfigureDelegate<Action>("FixedUpdate", EmptyMethod);
        state.OnGUIMethod = ConfigureDelegate<Action>("OnGUI", EmptyMethod);
        state.OnMouseEnterMethod = ConfigureDelegate<Action>("OnMouseEnter", EmptyMethod);
        state.OnMouseUpMethod = ConfigureDelegate<Action>("OnMouseUp", EmptyMethod);
        state.OnMouseDownMethod = ConfigureDelegate<Action>("OnMouseDown", EmptyMethod);
        state.OnMouseOverMethod = ConfigureDelegate<Action>("OnMouseOver", EmptyMethod);
        state.OnMouseExitMethod = ConfigureDelegate<Action>("OnMouseExit", EmptyMethod);
        state.OnMouseDragMethod = ConfigureDelegate<Action>("OnMouseDrag", EmptyMethod);
        state.OnTriggerEnterMethod = ConfigureDelegate<Action<Collider>>("OnTriggerEnter", EmptyMethodCollider);
        state.OnTriggerExitMethod = ConfigureDelegate<Action<Collider>>("OnTriggerExit", EmptyMethodCollider);
        state.OnTriggerStayMethod = ConfigureDelegate<Action<Collider>>("OnTriggerStay", EmptyMethodCollider);
        state.OnCollisionEnterMethod = ConfigureDelegate<Action<Collision>>("OnCollisionEnter", EmptyMethodCollision);
        state.OnCollisionExitMethod = ConfigureDelegate<Action<Collision>>("OnCollisionExit", EmptyMethodCollision);
        state.OnCollisionStayMethod = ConfigureDelegate<Action<Collision>>("OnCollisionStay", EmptyMethodCollision);
        state.EnterStateMethod = ConfigureDelegate<Action>("EnterState", EmptyMethod);
        state.ExitStateMethod = ConfigureDelegate<Action>("ExitState", EmptyMethod);
    }

    /// <summary>
    /// Obtains a method following the pattern "<State>_<methodRoot>
    /// If this method exists, returns that method cast as the delegate given
    /// If the method does not exist, Default is returned
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="methodRoot"></param>
    /// <param name="Default"></param>
    /// <returns></returns>
    private T ConfigureDelegate<T>(string methodRoot, T Default) where T : class
    {
        //Create a record for this State.
        Dictionary<string, Delegate> methodsByType;
        // Requires a non-null currentState, because Dictionary throws on a null key.
        if (!lookupCache.TryGetValue(state.currentState, out methodsByType))
        {
            methodsByType = new Dictionary<string, Delegate>();
            lookupCache[state.currentState] = methodsByType;
        }

        Delegate result;
        if (!methodsByType.TryGetValue(methodRoot, out result))  // If we haven't tried this method yet since SetState
        {
            // Get the method name by concatenating State name and method root name
            var method = GetType().GetMethod(state.currentState.ToString() + "_" + methodRoot,
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Instance);

            if (method != null)
            {
                // If we want an IEnumerator & have only a void Action, create a call to it.
                if (typeof(T) == typeof(Func<System.Collections.IEnumerator>) && method.ReturnType != typeof(System.Collections.IEnumerator))
                {
                    var action = Delegate.CreateDelegate(typeof(Action), this, method) as Action;
                    Func<System.Collections.IEnumerator> wrapper = () => { action(); return null; };
                    result = wrapper;
                }
                else
                {
                    result = Delegate.CreateDelegate(typeof(T), this, method);
                }
            }
            else
            {
                // Misses are cached too, so an absent method is not searched for again for this
                // state.
                result = Default as Delegate;
            }
            methodsByType[methodRoot] = result;    // Store the result in the table
        }
        // Return null if result is not a descendant of T (meaning it's probably Default)
        return result as T;
    }

    /// <summary>
    /// Set the length of the state stack
    /// If a redundant length (less than 2) is set, it will be bumped up to the minimum length
    /// </summary>
    /// <param name="length"></param>
    public void SetStateStackLength(int length)
    {
        // Replaces the array, so the existing history is discarded. A length of 0 or 1 gives 2.
        stateStack = new Enum[Mathf.Max(length, 2)];
    }

    public Enum[] GetStateStack()
    {
        // Returns the live array, so writes by the caller change the history that rollback reads.
        return stateStack;
    }

    /// <summary>
    /// Revert to the previous state if not in the state we're trying to revert to already.
    /// </summary>
    public void RollbackStateStack()
    {
        // Index 0 is the newest entry. Nothing happens when the stack is empty, or when the
        // current state is the only entry.
        if ((stateStack[0] == state.currentState && stateStack[1] == null)
            || (stateStack[0] != state.currentState && stateStack[0] == null))
        {
            return;
        }

        state.ExitStateMethod();

        lastState = state.currentState;

        // Enum == compares boxed references. It matches here because AddToStateStack stores the
        // same object that was assigned to currentState. Example: with stack [Run, Walk] and
        // current Run, the result is current Walk and stack [Walk, null].
        if (stateStack[0] == state.currentState)
        {
            state.currentState = stateStack[1];
            RemoveFromStateStack(0);
        }
        else
        {
            // The current state was set without being pushed, so the machine returns to the top
            // entry and the stack stays as is.
            state.currentState = stateStack[0];
        }

        InitialiseState();

        // Rollback never pushes, so repeated rollbacks walk down the history.
        state.EnterStateMethod();
    }

    /// <summary>
    /// Add a state to the front of the state stack, pushing all other states down.
    /// </summary>
    /// <param name="newState"></param>
    protected void AddToStateStack(Enum newState)
    {
        if (newState == null)
        {
            return;
        }

        // When the stack is full, the oldest entry falls off the end. Example with length 3: [A,
        // B, C] plus D gives [D, A, B].
        for (int i = stateStack.Length - 1; i > 0; i--)
        {
            stateStack[i] = stateStack[i - 1];
        }
        stateStack[0] = newState;
    }

    /// <summary>
    /// Remove and replace with null a state at a given index
    /// </summary>
    /// <param name="index"></param>
    protected void RemoveFromStateStack(int index)
    {
        if (index < 0 || index >= stateStack.Length)
        {
            return;
        }

        // Later entries move up one place and the last slot becomes null. An index out of range is
        // ignored.
        for (int i = index; i < stateStack.Length - 1; i++)
        {
            stateStack[i] = stateStack[i + 1];
        }
        stateStack[stateStack.Length - 1] = null;
    }

    protected void ClearStateStack()
    {
        for (int i = 0; i < stateStack.Length; i++)
        {
            stateStack[i] = null;
        }
    }

    // These methods are all called by Unity automatically and this method simply dispatches them to methods created for the current state

    protected virtual void Update()
    {
        // A subclass that overrides any of these Unity messages must call the base method, or the
        // state's handler is skipped.
        state.UpdateMethod();
    }

    protected virtual void LateUpdate()
    {
        state.LateUpdateMethod();
    }

    protected virtual void FixedUpdate()
    {
        state.FixedUpdateMethod();
    }

    protected virtual void OnGUI()
    {
        state.OnGUIMethod();
    }

    protected virtual void OnMouseEnter()
    {
        state.OnMouseEnterMethod();
    }

    protected virtual void OnMouseUp()
    {
        state.OnMouseUpMethod();
    }

    protected virtual void OnMouseDown()
    {
        state.OnMouseDownMethod();
    }

    protected virtual void OnMouseOver()
    {
        state.OnMouseOverMethod();
    }

    protected virtual void OnMouseExit()
    {
        state.OnMouseExitMethod();
    }

    protected virtual void OnMouseDrag()
    {
        state.OnMouseDragMethod();
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        state.OnTriggerEnterMethod(other);
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        state.OnTriggerStayMethod(other);
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        state.OnTriggerExitMethod(other);
    }

    protected virtual void OnCollisionEnter(Collision other)
    {
        state.OnCollisionEnterMethod(other);
    }

    protected virtual void OnCollisionStay(Collision other)
    {
        state.OnCollisionStayMethod(other);
    }

    protected virtual void OnCollisionExit(Collision other)
    {
        state.OnCollisionExitMethod(other);
    }
}
