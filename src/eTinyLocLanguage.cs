/*
 * Languages numbered from 0; Count comes last and equals the number of languages, eight.
 */
using UnityEngine;

public enum eTinyLocLanguage
{
    English = 0,
    French,
    Italian,
    German,
    Spanish,
    Chinese,
    Korean,
    Japanese,
    Count
}
