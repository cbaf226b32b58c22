/*
 * Builds display names for bearers by expanding angle-bracket keywords through the general
 * localisation table, and finds bearer keywords inside text. GenerateName wraps a bearer type or
 * override in brackets, then keeps swapping the first bracketed keyword for its localised value
 * from NameFromKeyword until no bracket is left. CheckGeneratedName caches those results per
 * bearer type in a dictionary the caller passes in. When a general entry's first value holds the
 * "<...>" token, that token is replaced by a random pick among the other entries sharing its
 * keyword.
 */
using System.Collections.Generic;
using System.Linq;
using Scaffold;

public static class NameUtil
{
    const char replaceSyntaxOpen = '<';
    const char replaceSyntaxClose = '>';
    private const string randomKeyword = "...";
    /// <summary>
    /// Evaluates to "&lt;...&gt;". Its presence in a general value marks that value for random
    /// substitution in NameFromKeyword.
    /// </summary>
    static string RandomSelectionSyntax => $"{replaceSyntaxOpen}{randomKeyword}{replaceSyntaxClose}";

    static string RepDec(BearerType type)
    {
        return RepDec(type.ToString());
    }

    static string RepDec(string value)
    {
        // Wraps a keyword in the replace brackets, e.g. "Name" becomes "<Name>", the form
        // GenerateName and DoNameReplacement search for.
        return replaceSyntaxOpen + value + replaceSyntaxClose;
    }

    public static string[] CheckGeneratedName(string bearerName, int bearerIndex, string nameOverride, Dictionary<BearerType, string[]> generatedNamesDict)
    {
        string[] existingName = new string[LocalisationUtil.LanguageCount];
        // Returns the cached array when this bearer type was generated before, and ignores
        // bearerName and nameOverride on those later calls. The array allocated above is replaced
        // by the out value either way.
        if(generatedNamesDict.TryGetValue((BearerType)bearerIndex, out existingName))
        {
            return existingName;
        }
        
        string[] generatedName = GenerateName(bearerName, bearerIndex, nameOverride);
        // Stored only after the lookup missed, so Add never meets an existing key here. A partial
        // result from a failed replacement is cached as well.
        generatedNamesDict.Add((BearerType)bearerIndex, generatedName);
        return generatedName;
    }

    public static string[] GenerateName(string bearerName, int bearerIndex, string nameOverride = "")
    {
        string[] value = new string[LocalisationUtil.LanguageCount];

        //Based on override stuff
        string nameInput = string.IsNullOrEmpty(bearerName) ? RepDec((BearerType)bearerIndex) : bearerName;
        // An empty bearerName falls back to the bracketed bearer type name. A non-empty override
        // beats both, e.g. override "X" gives "<X>" whatever bearerName was.
        if (!string.IsNullOrEmpty(nameOverride))
        {
            nameInput = RepDec(nameOverride);
        }

        int index = LocalisationUtil.CurrentLanguageIndex;
        // Only the current language slot is filled; every other slot of the returned array stays
        // null.
        value[index] = nameInput;

        // Each pass replaces one bracketed keyword, and a replacement may itself contain brackets,
        // so nested keywords expand on later passes until none remain.
        while (value[index].Contains(replaceSyntaxOpen) || value[index].Contains(replaceSyntaxClose))
        {
            string repKeyword = GetRepKeyword(value[index]);
            string[] replacementName = NameFromKeyword(repKeyword);
            if (replacementName == null || string.IsNullOrEmpty(replacementName[index]))
            {
                Log.Error($"Generate Name: \"{repKeyword}\" has no replacement value. Check the bearer and general tabs in the spreadsheet.");
                // Returns the text as replaced so far, still holding the unresolved keyword.
                return value;
            }

            string nameKeyword = RepDec(repKeyword);
            // Replace swaps every occurrence of this keyword at once, so a keyword that repeats
            // costs only one pass.
            value[index] = value[index].Replace(nameKeyword, replacementName[index]);
        }

        return value;
    }

    /// <summary>
    /// Extension method on string. It looks up every general entry with this keyword, works from
    /// the first one, and returns null when there is none.
    /// </summary>
    public static string[] NameFromKeyword(this string keyword)
    {
        GeneralLoc[] locArray = LocalisationUtil.LocalisationManager.GetGeneralByKeyword(keyword).ToArray();
        if (locArray.Length == 0)
            return null;

        var returnValue = new string[locArray[0].Values.Length];
        locArray[0].Values.CopyTo(returnValue, 0);

        // The token is checked in the first language only but replaced in every language.
        // Random.Range with int bounds excludes the upper one, so the pick falls among entries 1
        // to Length - 1 and never on the first entry itself.
        if (returnValue[0].Contains(RandomSelectionSyntax))
        {
            //randomly pick a number
            int randIndex = UnityEngine.Random.Range(1, locArray.Length);
            var overrideValues = locArray[randIndex].Values;
            for (int i = 0; i < returnValue.Length; i++)
            {
                returnValue[i] = returnValue[i].Replace(RandomSelectionSyntax, overrideValues[i]);
            }
            return returnValue;
        }

        return locArray[0].Values;
    }

    static string GetRepKeyword(string input)
    {
        return TextUtil.GetStringBetweenCharacters(input, replaceSyntaxOpen, replaceSyntaxClose);
    }

    static string[] GetRepKeywords(string input)
    {
        return TextUtil.GetAllStringsBetweenCharacters(input, replaceSyntaxOpen, replaceSyntaxClose);
    }

    public static string DoNameReplacement(string value, BearerType type, string name)
    {
        // Replaces every "<Type>" placeholder for this bearer type with the given name in one
        // call.
        return value.Replace(RepDec(type), name);
    }

    /// <summary>
    /// Returns each bracketed keyword in the text that parses as a BearerType, with repeats kept.
    /// Keywords that don't parse, such as the random token, are skipped.
    /// </summary>
    public static IEnumerable<BearerType> GetBearersToReplaceInString(string value)
    {
        string[] repKeywords = GetRepKeywords(value);
        List<BearerType> outputTypes = new List<BearerType>();

        for (int i = 0; i < repKeywords.Length; i++)
        {
            if (System.Enum.TryParse(repKeywords[i], out BearerType output))
            {
                outputTypes.Add(output);
            }
        }

        return outputTypes;
    }
}
