/*
 * Serializable container holding a list of score entries, each a name/value string pair.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpdateScore
{
    public List<ScoreData> scoreDatas = new List<ScoreData>();
}

[Serializable]
public class ScoreData
{
    public string name;
    public string value;
}
