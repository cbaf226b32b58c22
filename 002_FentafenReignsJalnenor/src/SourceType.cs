/*
 * Obsolete with the error flag set, so any reference fails to compile.
 */
using System;
using UnityEngine;

[Obsolete("Deprecated", true)]
public enum SourceType
{
    ambient,
    music,
    vo,
    sfx,
    ui,
}
