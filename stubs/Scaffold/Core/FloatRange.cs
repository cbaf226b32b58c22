// Stand-in for the studio framework's float range (Scaffold.FloatRange), written from this project's callers.
using System;

namespace Scaffold
{
    [Serializable]
    public class FloatRange
    {
        public float Min;
        public float Max;

        public FloatRange(float min, float max)
        {
            Min = min;
            Max = max;
        }

        internal float Clamp(float value) => value < Min ? Min : value > Max ? Max : value;
    }
}
