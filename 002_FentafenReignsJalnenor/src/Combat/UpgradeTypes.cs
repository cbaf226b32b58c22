/*
 * Enumerates the combat upgrade kinds, with None as the zero default.
 */
using Scaffold;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public enum UpgradeTypes
    {
        None,
        Aard,
        Axii,
        Igni,
        Quen,
        Yrden,
        Finisher,
        Potion,
        Criticals
    }
}
