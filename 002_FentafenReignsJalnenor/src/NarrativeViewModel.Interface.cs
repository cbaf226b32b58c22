/*
 * Declares the narrative screen contracts. INarrativeInputs reports a pointer position with a
 * settable fallback, the zone under it, whether a zone has been selected and which one, and the
 * time since the last interaction; it can also be switched on and off. INarrativeViewModel holds
 * the card's display values in PropertyStore wrappers. It offers commands to show, hide, resume,
 * exit, refresh and pick a new node, and raises events for choices, swipes, drags and card
 * changes.
 */
using System;
using UnityEngine;
using Scaffold;
using Reigns = Fentafen.Reigns.Jalnenor;
using MonsterLove.Data;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public interface INarrativeInputs
    {
        CardSelectionZones Zone { get; }
        Vector2 Position { get; }
        bool HasSelection { get; }
        CardSelectionZones SelectedZone { get; }
        void SetActive(bool isActive);
        float TimeSinceInteraction { get; }
        Vector2 FallbackPosition { get; set; }
    }

    public interface INarrativeViewModel
    {
        public delegate void DeathCardShownDelegate(DeathType deathType, bool isNewDeath);

        public delegate void NonDeathCardShownDelegate();

        /// <summary>
        /// Passes three sprites for the new bearer: body, eye and blink.
        /// </summary>
        public delegate void BearerChangedDelegate(Sprite body, Sprite eye, Sprite blink);


        PropertyStore<bool> IsActive { get; }
        PropertyStore<Vector2> CardPosition { get; }
        PropertyStore<CardSelectionZones> CardZone { get; }
        PropertyStore<int> CardIndex { get; }
        PropertyStore<string> CurrentQuestion { get; }
        PropertyStore<string> CurrentBearerName { get; }
        PropertyStore<string> CurrentBearerTitle { get; }
        PropertyStore<string> CurrentNarration { get; }
        PropertyStore<string> PreviewAnswer { get; }
        PropertyStore<int[]> PreviewHeaderOutcomes { get; }
        PropertyStore<int> CurrentDays { get; }
        PropertyStore<int> CurrentTotalDays { get; }
        
        bool IsEndCard { get; }
        bool IsDeathTransition { get; }
        
        bool IsCurrentBearerMale();
        void Show();
        void Hide();
        void ResumeNarrative();
        void ExitNarrative();
        void SelectNewNode();
        /// <summary>
        /// The second overload takes an explicit node ID.
        /// </summary>
        void SelectNewNode(int nodeIdOverride);
        void RefreshLanguage(int languageIndex);
        void Refresh();
        void RefreshFromLoad();
        void RefreshNarration();
        /// <summary>
        /// Builds a ViewSnapshot for the node at the given index from the supplied node data.
        /// </summary>
        ViewSnapshot GetBearer(NodeData nd, int nodeIndex);
        void Speak();
        /// <summary>
        /// Subscribers to NarrativeResumed receive an Action as their argument.
        /// </summary>
        event Action<Action> NarrativeResumed;
        event Action NarrativeExited;
        event Action<bool> ChoiceMade;
        event Action<CardSelectionZones> SwipeDirectionSet;
        event Action<CardSelectionZones> SelectionAttempted;
        event Action Refreshed;
        event Action DragStarted;
        event Action DragEnded;
        event INarrativeViewModel.DeathCardShownDelegate DeathCardShown;
        event INarrativeViewModel.NonDeathCardShownDelegate NonDeathCardShown;
        event INarrativeViewModel.BearerChangedDelegate BearerChanged;
    }
}
