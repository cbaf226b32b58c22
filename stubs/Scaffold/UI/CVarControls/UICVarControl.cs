// Stand-in for the studio framework's console-variable bound controls (shared part of Scaffold.UI.CVarControls), written from this project's callers.
using Scaffold.Console;
using UnityEngine;

namespace Scaffold.UI.CVarControls
{
    /// <summary>
    /// A control bound by name to a console variable of the console-variable service (<see cref="ICVarManager"/>):
    /// it shows the variable's value each time it is enabled (and when asked to refresh), and a change the player
    /// makes on it is written to the variable. Without the service or the variable it shows nothing and writes
    /// nowhere.
    /// </summary>
    public abstract class UICVarControl : MonoBehaviour
    {
        [SerializeField] private string m_CVarName = "";

        /// <summary>The bound variable's id (the scene sets it; setting it shows the variable's value).</summary>
        public string CVarName
        {
            get => m_CVarName;
            set
            {
                m_CVarName = value ?? "";
                ReadCVar();
            }
        }

        protected CVar FindCVar()
        {
            if (string.IsNullOrEmpty(m_CVarName)) return null;
            return Services.Get<ICVarManager>(false)?.Find(m_CVarName);
        }

        /// <summary>Shows the variable's current value on the control, without writing it back.</summary>
        protected abstract void ReadCVar();

        protected virtual void OnEnable()
        {
            ReadCVar();
        }
    }
}
