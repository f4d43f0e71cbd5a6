using System.Collections.Generic;

/// <summary>
/// The slot IDs of one road, in the order LevelsGenerator reached them.
/// </summary>
[System.Serializable]
public class Road
{
    public string sourceName;
    public List<int> road = new List<int>();
}

[System.Serializable]
public class Roads
{
    public List<Road> roads = new List<Road>();
}
