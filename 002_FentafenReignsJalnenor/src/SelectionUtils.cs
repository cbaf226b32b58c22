/*
 * Declares SelectionType, covering deed or death, and TestDeed, a serializable bundle of a name, a
 * description and a sprite.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public enum SelectionType
    {
        Deed,
        Death
    }

    [Serializable]
    public struct TestDeed
    {
        public string DeedName;
        public string DeedDescription;
        public Sprite DeedImage;
    }
}
