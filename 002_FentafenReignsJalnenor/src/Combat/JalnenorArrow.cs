/*
 * An arrow that, on Start, turns toward the Monster and tweens linearly onto the Monster's
 * position over Speed ticks. Each frame until it hits, it deals Damage to the Monster once it
 * comes within HitThreshold. Either the hit or the end of the tween fades the arrow and destroys
 * it one second later.
 */
#nullable enable
using DG.Tweening;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class JalnenorArrow : MonoBehaviour
    {
        /// <summary>
        /// Speed is a flight time in ticks, not a velocity, so a larger value gives a slower arrow.
        /// </summary>
        public float Speed = 1.0f;
        public int Damage = 1;
        public int HitThreshold = 10;

        public CanvasGroup Arrow = null!;

        private bool _hit = false;

        private MinigameCardsEventManager _cardEventManager = null!;
        private MinigameManager _manager = null!;

        private void Start()
        {
            _cardEventManager = Services.Get<MinigameCardsEventManager>();
            _manager = Services.Get<MinigameManager>();

            // The aim follows the Jalnenor-to-Monster direction, not the arrow's own position.
            var direction = _manager.View.Monster.transform.position - _manager.View.Jalnenor.transform.position;
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            var newRotation = Mathf.LerpAngle(transform.eulerAngles.z, angle, Time.deltaTime * 5f);
            transform.rotation = Quaternion.Euler(0, 0, newRotation);

            // The target is the Monster's position at spawn time, so the tween ends there even if
            // the Monster moves.
            transform.DOMove(_manager.View.Monster.transform.position, _manager.FractionOfTickToSeconds(Speed))
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    if (!_hit)
                        StartCoroutine(ArrowHitCoroutine());
                });
        }

        private void Update()
        {
            // _manager is null until Start runs, and _hit stops damage from being dealt twice.
            if (!_manager || _hit)
                return;

            if (Vector3.Distance(_manager.View.Monster.transform.position, transform.position) < HitThreshold)
            {
                _hit = true;

                _cardEventManager.MonsterLosingHealth(Damage);
                StartCoroutine(ArrowHitCoroutine());
            }
        }

        private System.Collections.IEnumerator ArrowHitCoroutine()
        {
            Arrow.DOFade(0, 0.5f);

            yield return new WaitForSecondsRealtime(1f);

            Destroy(this.gameObject);
        }
    }
}
