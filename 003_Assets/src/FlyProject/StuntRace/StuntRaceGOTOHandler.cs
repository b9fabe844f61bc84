using UnityEngine;

public class StuntRaceGOTOHandler : MonoBehaviour {
 public GameObject FromNormalBtnRoot;
   public GameObject FromRaceSimulationBtnRoot;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
