/*
 * Wraps a serializable list of FlightInput entries under SceneLists.
 */
using System.Collections.Generic;

[System.Serializable]
public class FlightInputWrap
{
    public List<FlightInput> SceneLists = new List<FlightInput>();
}
