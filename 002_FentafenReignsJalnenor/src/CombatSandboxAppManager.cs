/*
 * Runs a single fight on its own as the IAppManager. Start settles the state machine, waits until
 * the end of the frame and enters Combat. Combat_Enter starts a fight against the bearer set in
 * the cheats and quits the application once the model reports the combat complete. Title, load and
 * reboot requests do nothing.
 */
using System.Collections;
using MonsterLove.StateMachine;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class CombatSandboxAppManager : MonoBehaviour, IAppManager
    {
        // Service References
        ServiceRef<IGameModel> m_GameModel;

        // State Machines
        StateMachine<AppStates> m_StateMachine;

        bool m_WasFileLoaded;


        void Awake()
        {
            Services.Register<IAppManager>(this);

            m_StateMachine = new StateMachine<AppStates>(this);
        }

        IEnumerator Start()
        {
            m_StateMachine.ChangeState(AppStates.None);
            m_StateMachine.ChangeState(AppStates.None);

            m_StateMachine.Changed += StateMachine_Changed;

            yield return new WaitForEndOfFrame();

            Init();
        }

        void OnDestroy()
        {
            Services.Unregister<IAppManager>(this);
        }

        public AppStates CurrentState => m_StateMachine.State;
        public AppStates LastState => m_StateMachine.LastState;

        public void GoToTitle()
        {
        }

        public void LoadGame(int slotID)
        {
        }

        public void Reboot()
        {
        }

        void Init()
        {
            m_StateMachine.ChangeState(AppStates.Combat);
        }

        void StateMachine_Changed(AppStates state)
        {
        }

        void Combat_Enter()
        {
            IGameModel gameModel = m_GameModel.Ref;

            // Falls back to LetharionRabbit when there is no cheats component or no combat
            // settings.
            var bearerType = Services.Get<CheatsComponent>()?.Combat?.SandboxBearer ?? BearerType.LetharionRabbit;

            m_GameModel.Ref.TriggerCombat(bearerType);
            // Combat_Exit removes this handler.
            gameModel.OnCombatCompleted += Combat_Completed;
        }

        void Combat_Completed()
        {
            // Unity ignores Application.Quit in the editor, so the app stays open there.
            Application.Quit();
        }

        void Combat_Exit()
        {
            m_GameModel.Ref.OnCombatCompleted -= Combat_Completed;
        }
    }
}
