/*
 * Holds a list of RaceInput entries, each a scene name plus a stage label with a preset default.
 */
using System.Collections.Generic;

public class RaceInputWrap
{
    public List<RaceInput> sceneList = new List<RaceInput>();
}

public class RaceInput
{
    public string sceneName;//场景名
    public string competitionAndStage = "游极第一赛事预赛";//赛事阶段

}
