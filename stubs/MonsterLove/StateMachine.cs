// Stand-in for the state machine library (MonsterLove.StateMachine.StateMachine<T>), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    /// <summary>
    /// A state machine over the enum T that drives its owner's methods found by name: a change of state calls
    /// <c>Old_Exit()</c>, then raises <see cref="Changed"/>, then calls <c>New_Enter()</c> (a method that returns an
    /// IEnumerator runs as a coroutine of the owner). While in a state, <c>State_Update()</c> is called every frame
    /// if the owner has one. Missing methods are skipped.
    /// </summary>
    public class StateMachine<T> where T : struct, Enum
    {
        const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        readonly object m_Owner;
        readonly Dictionary<string, MethodInfo> m_Methods = new Dictionary<string, MethodInfo>();
        bool m_HasState;

        public StateMachine(object owner)
        {
            m_Owner = owner ?? throw new ArgumentNullException(nameof(owner));

            // The owner's <State>_Enter/_Exit/_Update methods, looked up once, own and inherited.
            for (var type = owner.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var method in type.GetMethods(k_Flags | BindingFlags.DeclaredOnly))
                {
                    if (method.GetParameters().Length == 0 && !m_Methods.ContainsKey(method.Name))
                    {
                        m_Methods[method.Name] = method;
                    }
                }
            }

            if (owner is Component component && HasAnyUpdate())
            {
                var runner = component.gameObject.GetComponent<StateMachineRunner>();
                if (runner == null)
                {
                    runner = component.gameObject.AddComponent<StateMachineRunner>();
                }

                runner.Add(Update);
            }
        }

        public T State { get; private set; }

        public T LastState { get; private set; }

        public event Action<T> Changed;

        public void ChangeState(T newState)
        {
            // A change to the state it is already in runs no Exit or Enter; only LastState takes that state.
            if (m_HasState && EqualityComparer<T>.Default.Equals(State, newState))
            {
                LastState = newState;
                return;
            }

            if (m_HasState)
            {
                Call(State + "_Exit");
            }

            LastState = m_HasState ? State : newState;
            State = newState;
            m_HasState = true;

            Changed?.Invoke(newState);

            Call(newState + "_Enter");
        }

        void Update()
        {
            if (m_HasState)
            {
                Call(State + "_Update");
            }
        }

        bool HasAnyUpdate()
        {
            foreach (var name in Enum.GetNames(typeof(T)))
            {
                if (m_Methods.ContainsKey(name + "_Update"))
                {
                    return true;
                }
            }

            return false;
        }

        void Call(string methodName)
        {
            if (!m_Methods.TryGetValue(methodName, out var method))
            {
                return;
            }

            object result;
            try
            {
                result = method.Invoke(m_Owner, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // The state method's own exception is passed on as if it had been called directly.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }

            if (result is IEnumerator routine && m_Owner is MonoBehaviour behaviour)
            {
                behaviour.StartCoroutine(routine);
            }
        }
    }

    /// <summary>Calls the Update step of the state machines of the object it sits on, once per frame.</summary>
    internal sealed class StateMachineRunner : MonoBehaviour
    {
        readonly List<Action> m_Updates = new List<Action>();

        internal void Add(Action update) => m_Updates.Add(update);

        void Update()
        {
            foreach (var update in m_Updates.ToArray())
            {
                update();
            }
        }
    }
}
