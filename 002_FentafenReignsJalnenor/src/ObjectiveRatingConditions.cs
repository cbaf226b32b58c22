using System;
using UnityEngine;

/*
The rating conditions apply to either the Pass or Fail rating type (given by the COndition Rating Status). This determines whether that condition
is applicable for that rating. It currently logical ORs the ratings.

There are three conditions to each rating (Operator Name Value). For example, to check if only one card objective "Positive Deed 1" was completed:
Operator: ==, Name: "Positive Deed 1", Value: 1
 */
  
[Serializable]
public class ObjectiveRatingConditions
{
    /// <summary>
    /// Conditions are ORed within a rating; for example, Op ==, Name "Positive Deed 1" and Value 1
    /// means that objective was met exactly once.
    /// </summary>
    public ConditionRatingType RatingType;
    public ConditionRatingStatus RatingStatus;
    public string Name;
    public ConditionRatingOperator Op;
    public int Value;
}
