/*
 * Holds one bearer's data as read from a spreadsheet row. Parse maps each cell to a field by its
 * column header and gathers traits from every trait cell. IsValid tells a parsed bearer from a
 * default one, because the constructor sets id to -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReignsCore.DoD;
using UnityEngine;

[Serializable]
public class Bearer : ISheetParseable
{
    #region Public Fields

    public string label;
    public int id;
    public BearerType type;
    public string name;
    public string title;
    public string description;
    public Color backgroundColour;
    public TraitType[] trait;
    public Sprite defaultBody;
    public Sprite[] spriteVariation;
    public bool useEyes;
    public Sprite defaultEye;

    #endregion

    #region Properties

    public int ID => id;

    #endregion

    #region Constructors

    public Bearer()
    {
        this.id = -1;
    }

    #endregion

    #region Public Methods

    public bool IsValid()
    {
        return id >= 0;
    }

    /// <summary>
    /// Each cell is keyed on the nearest non-empty header at or before it, so cells under a blank
    /// header, or past the last header, fall under the previous column. With headers name, trait,
    /// "" and cells Queen, Wise, Bold, both Wise and Bold count as traits.
    /// </summary>
    public void Parse(string[] cellValues, string[] colHeaders)
    {
        var currentCol = "";

        var traitList = new List<TraitType>();


        for (var i = 0; i < cellValues.Length; i++)
        {
            var rawValue = cellValues[i].Trim();

            currentCol = (i >= colHeaders.Length || string.IsNullOrEmpty(colHeaders[i]))
                ? currentCol
                : colHeaders[i];
            switch (currentCol)
            {
                case "name":
                    name = rawValue;
                    break;
                
                case "bearer":
                    type = default;
                    // Enum.TryParse writes the default on a mismatch, so an unknown bearer type
                    // leaves type at its default.
                    Enum.TryParse(rawValue, out type);
                    break;
                case "id":
                    // int.TryParse writes 0 on failure, so a non-numeric id gives 0, which IsValid
                    // accepts.
                    int.TryParse(rawValue, out id);
                    break;
                case "title":
                    title = rawValue;
                    break;
                case "color":
                    rawValue = rawValue.Trim();
                    // Adds the '#' that ColorUtility needs, so FF0000 parses like #FF0000.
                    if (!rawValue.StartsWith("#"))
                        rawValue = $"#{rawValue}";
                    
                    ColorUtility.TryParseHtmlString(rawValue
                        , out backgroundColour);
                    break;
                case "eyes":
                    if (string.IsNullOrEmpty(rawValue))
                        break;
                    
                    // Any non-empty cell turns eyes on, and Parse never sets useEyes back to
                    // false.
                    useEyes = true;
                       break;
                case "trait":
                    // A cell may join several traits with '&'. Names that don't parse are skipped.
                    var traitArray = rawValue.Split('&');
                    for (var j = 0; j < traitArray.Length; j++)
                    {
                        if (Enum.TryParse(traitArray[j], out TraitType traitType))
                        {
                            traitList.Add(traitType);
                        }
                    }
                    break;
                case "description":
                    description = rawValue.Trim();
                    break;
            }
        }

        // Built after the loop so it uses the final type and id.
        label = $"{type} ({id})";
        trait = traitList.ToArray();
    }

    #endregion
}
