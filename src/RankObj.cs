/*
 * A plain holder for a name and an integer score that can be built without arguments.
 */
using UnityEngine;

[System.Serializable]
public class RankObj  
{
    public string name { get; set; }
    public int score { get; set; }

    public RankObj() { 
    }
}
