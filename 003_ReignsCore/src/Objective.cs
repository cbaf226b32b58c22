/*
 * Holds one objective read from a spreadsheet row and exposes its localised text. That text is
 * fetched from the localisation manager by id on first use and then cached. Parse fills the
 * serialized fields from the row, and IsValid holds only when a numeric id was read.
 */
using System;
using static LocalisationUtil;
using ReignsCore.DoD;
using UnityEngine;

[Serializable]
public class Objective : ISheetParseable
{
    #region Private Fields

    [SerializeField] private string name;
    [SerializeField] private int id;
    [SerializeField] private string parent;
    [SerializeField] private bool blockUntilRevealed;
    [SerializeField] private Condition[] conditions;

    #endregion

    #region Public Fields

    public ObjectiveLoc objectiveLoc;

    #endregion

    #region Properties

    public Condition[] Conditions
    {
        get => conditions;
    }

    public ObjectiveLoc ObjectiveLoc
    {
        get
        {
            // Fetches again only while the cached entry is null or invalid. A valid cached entry
            // is returned as is.
            if (this.objectiveLoc == null || !this.objectiveLoc.IsValid())
            {
                objectiveLoc = LocalisationUtil.LocalisationManager.GetObjectiveLoc(id);
            }

            return objectiveLoc;
        }
    }

    /// <summary>
    /// Only the title is chosen by the current language index. The other texts are fetched without
    /// one.
    /// </summary>
    public string Title => ObjectiveLoc.GetTitle(CurrentLanguageIndex);
    public string Lyrics => ObjectiveLoc.GetLyrics();
    public string ObjectiveText => ObjectiveLoc.GetObjective();
    public string Effect => ObjectiveLoc.GetEffect();
    public bool BlockUntilRevealed => blockUntilRevealed;
    public string Parent => parent;
    public int ID => id;

    #endregion

    #region Constructors

    public Objective()
    {
        this.id = -1;
    }

    #endregion

    #region Public Methods

    public bool IsValid()
    {
        return id >= 0;
    }

    public void Parse(string[] rawElements, string[] columns)
    {
        // Loops over the headers, not the cells, so rawElements must be at least as long as
        // columns. A blank header matches no case, and its cell is dropped.
        for (var i = 0; i < columns.Length; i++)
        {
            var rawValue = rawElements[i];
            var currentCol = columns[i];

            switch (currentCol)
            {
                case "name":
                    this.name = rawValue.Trim().ToLower();
                    break;
                case "id":

                    // A non-numeric id sets -1 rather than 0, so IsValid rejects the row.
                    if (int.TryParse(rawValue, out var changedId))
                    {
                        this.id = changedId;
                        break;
                    }

                    this.id = -1;

                    break;
                case "parent":
                    this.parent = rawValue;
                    break;
                case "blocked_until_revealed":
                    // Any non-whitespace value marks the objective as blocked.
                    blockUntilRevealed = !string.IsNullOrEmpty(rawValue.Trim());
                    break;
                case "conditions":
                    break;
            }
        }
    }

    #endregion
}
