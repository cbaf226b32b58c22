// Stand-in for the observable property holder (MonsterLove.Data.PropertyStore<T>), written from this project's callers.
using System;
using System.Collections.Generic;

namespace MonsterLove.Data
{
    /// <summary>
    /// A value that views observe. A bound handler is called at once with the current value and then on every
    /// change of <see cref="Value"/>; <see cref="SetValueSilently"/> changes the value without telling anyone.
    /// </summary>
    public class PropertyStore<T>
    {
        T m_Value;
        Action<T> m_Changed;

        public PropertyStore()
        {
        }

        public PropertyStore(T @default)
        {
            m_Value = @default;
        }

        public T Value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value))
                {
                    return;
                }

                m_Value = value;
                m_Changed?.Invoke(value);
            }
        }

        public void SetValueSilently(T value) => m_Value = value;

        public void Bind(Action<T> handler)
        {
            if (handler == null)
            {
                return;
            }

            m_Changed += handler;
            handler(m_Value);
        }

        public void Unbind(Action<T> handler) => m_Changed -= handler;

        public static implicit operator T(PropertyStore<T> store) => store == null ? default : store.m_Value;
    }
}
