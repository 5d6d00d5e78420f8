/*
 * Declares an empty serializable class that holds no data.
 */
using UnityEngine;

[System.Serializable]
public class ChamphionshipData
{
    
}
