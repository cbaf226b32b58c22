/*
 * Holds shared DataElement presets that set or add to time, header and custom values. Each is
 * built from a type, an id cast from an enum, a number, an operation, a flag and a string.
 * Readonly fields can't be reassigned, but the others can, and the elements of every array can be
 * replaced by any caller.
 */
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public static class ConstantDataElements
    {
        public static readonly DataElement startingYear = new DataElement(DataElementType.time, (int)TimeType.totaldays, 0, ElementOp.set, true, "");
		public static DataElement companionCount = new DataElement(DataElementType.custom, (int)CustomType.companioncount, 0, ElementOp.set, false, "");
		/// <summary>
		/// daysIncrement and totalDaysIncrement each add one, differing in the time value they
		/// target and in the flag passed.
		/// </summary>
		public static readonly DataElement daysIncrement = new DataElement(DataElementType.time, (int)TimeType.days, 1, ElementOp.add, false, "");
		public static readonly DataElement totalDaysIncrement = new DataElement(DataElementType.time, (int)TimeType.totaldays, 1, ElementOp.add, true, "");
        public static readonly DataElement runsIncrement = new DataElement(DataElementType.time, (int)TimeType.runs, 1, ElementOp.add, true, "");
       
		/// <summary>
		/// Sets each of the four header values to 50, the days value to 0 and buffer value 0 to 1.
		/// </summary>
		public static readonly DataElement[] contextDefaults = 
        {
            new DataElement(DataElementType.header, (int)HeaderType.human, 50, ElementOp.set, false, ""),
            new DataElement(DataElementType.header, (int)HeaderType.nonhuman, 50, ElementOp.set, false, ""),
            new DataElement(DataElementType.header, (int)HeaderType.sorcerer, 50, ElementOp.set, false, ""),
            new DataElement(DataElementType.header, (int)HeaderType.monster, 50, ElementOp.set, false, ""),
            new DataElement(DataElementType.time, (int)TimeType.days, 0, ElementOp.set, true, ""),
            new DataElement(DataElementType.bufferValue, 0, 1, ElementOp.set, true, "")
        };
        
        /// <summary>
        /// The first four entries set custom values to 1. The last four use the customString type
        /// with id and number 0 and carry only a name in their string.
        /// </summary>
        public static DataElement[] headerValueIconPositions = {
            new DataElement(DataElementType.custom, (int)CustomType.human_icon_current_value, 1, ElementOp.set, true, ""),
            new DataElement(DataElementType.custom, (int)CustomType.nonhumans_icon_current_value, 1, ElementOp.set, true, ""),
            new DataElement(DataElementType.custom, (int)CustomType.monsters_icon_current_value, 1, ElementOp.set, true, ""),
            new DataElement(DataElementType.custom, (int)CustomType.sorcerers_icon_current_value, 1, ElementOp.set, true, ""),
            new DataElement(DataElementType.customString, 0, 0, ElementOp.set, false, "human"),
            new DataElement(DataElementType.customString, 0, 0, ElementOp.set, false, "nonhuman"),
            new DataElement(DataElementType.customString, 0, 0, ElementOp.set, false, "sorcerer"),
            new DataElement(DataElementType.customString, 0, 0, ElementOp.set, false, "monster")
        };
        
		/// <summary>
		/// Sets all four header values to 0.
		/// </summary>
		public static DataElement[] deedActivationEffect = 
        {
            new DataElement(DataElementType.header, (int)HeaderType.human, 0, ElementOp.set, false, ""),
            new DataElement(DataElementType.header, (int)HeaderType.nonhuman, 0, ElementOp.set, false, ""),
            new DataElement(DataElementType.header, (int)HeaderType.sorcerer, 0, ElementOp.set, false, ""),
            new DataElement(DataElementType.header, (int)HeaderType.monster, 0, ElementOp.set, false, "")
        };
		/// <summary>
		/// Adds 95 to the days value in one step.
		/// </summary>
		public static DataElement daysCheat = new DataElement(DataElementType.time, (int)TimeType.days, 95, ElementOp.add, false, "");
	}
}
