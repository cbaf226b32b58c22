/*
 * Stores card-movement tuning values and has no logic; [Serializable] lets Unity keep an instance
 * inside its owning asset, where the saved values replace these initializers.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class CardViewParameters {
        public float horizontalMovement = 250f;
        public float verticalMovement = 100f;
        public float verticalOffset = -0.2f;
        public float maxRotation = 6f;
        public float movementSpeed = 0.2f;
        public float yRotationVelocityScale = -0.05f;
        public float yRotationMaxAngle = 45f;
        public float yRotationSpeed = 45f;
    }
}
