using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;
using Scaffold.UI;
using Scaffold;
using TMPro;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class MonsterAttack : MonsterCard
    {
        #region Methods

        protected override void OnLandedOnFooterTile(bool isOnJalnenor)
        {
            base.OnLandedOnFooterTile(isOnJalnenor);

            // Every landing hits the column; base damage is added only when the card lands on the
            // jalnenor.
            CardsEventManager.HitColumn(Column);
            if (isOnJalnenor)
            {
                CardsEventManager.JalnenorLosingHealth(Settings.Damage);
            }
        }

        #endregion
    }
}
