/*
 * Holds the list of countries and looks one up by ID or by name. Script loads the CountryData
 * asset from Resources on first access and caches it, so no scene instance is needed.
 */
using System;

using UnityEngine;

public class CountryData : MonoBehaviour
{
    private static CountryData _script;

    public Country[] Countries;
    
    public static CountryData Script
    {
        get
        {
            if (_script == null)
            {
                _script = Resources.Load<CountryData>("Data/CountryData");
            }

            return _script;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Returns the first matching country; when none matches it returns a new empty Country, not
    /// null.
    /// </summary>
    public Country GetCountryData(CountryID CountryID)
    {
        Country country = new Country();

        foreach(Country c in Countries)
        {
            if(c.ID == CountryID)
            {
                country = c;
                break;
            }
        }

        return country;
    }

    public Country GetCountryData(string CountryName)
    {
        Country country = new Country();

        foreach (Country c in Countries)
        {
            // Lowering both sides makes the match ignore case, so "spain" finds "Spain"; a null
            // name on either side throws.
            if (c.Name.ToLower() == CountryName.ToLower())
            {
                country = c;
                break;
            }
        }

        return country;
    }
}

[System.Serializable]
public class Country
{
    public string Name;
    public CountryID ID;
    public string Bigram;
    public string Trigram;
    public Sprite Flag;
}
