// Stand-in for the studio framework's input prompts (Scaffold.InputUI.IInputPromptManager), written from this project's callers.
using System.Collections.Generic;
using Scaffold.Input;
using UnityEngine;

namespace Scaffold.InputUI
{
    public interface IInputPromptManager
    {
        /// <summary>Shows the prompt of the action for the owner until the owner removes it.</summary>
        void Add(InputActionRef action, Component owner);

        void Remove(InputActionRef action, Component owner);
    }

    /// <summary>
    /// The input prompt service: keeps the prompts shown (action and owner). Registers itself as
    /// <see cref="IInputPromptManager"/> in Awake.
    /// </summary>
    public class InputPromptManager : MonoBehaviour, IInputPromptManager
    {
        readonly List<(InputActionRef Action, Component Owner)> m_Prompts = new List<(InputActionRef, Component)>();

        /// <summary>The names of the actions whose prompts are shown now.</summary>
        public IEnumerable<string> Shown
        {
            get
            {
                foreach (var prompt in m_Prompts)
                {
                    if (prompt.Owner != null && prompt.Action.Action != null)
                    {
                        yield return prompt.Action.Action.name;
                    }
                }
            }
        }

        void Awake() => Services.Register<IInputPromptManager>(this);

        void OnDestroy() => Services.Unregister<IInputPromptManager>(this);

        public void Add(InputActionRef action, Component owner)
        {
            if (action != null && !m_Prompts.Contains((action, owner)))
            {
                m_Prompts.Add((action, owner));
            }
        }

        public void Remove(InputActionRef action, Component owner) => m_Prompts.Remove((action, owner));
    }
}
