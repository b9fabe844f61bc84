/*
 * Turns a button click into a published StartLoadSceneEvent, passing the GameObject's name as the
 * first argument, and removes the listener when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadSceneButton : MonoBehaviour
{
    private Button btn;
    void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(StartLoadScene);
    }

    void Update()
    {
        
    }

    private void OnDestroy()
    {
        btn.onClick.RemoveListener(StartLoadScene);
    }

    public void StartLoadScene() {
        StartLoadSceneEvent e = new StartLoadSceneEvent(this.gameObject.name, true, true);
        EventManager.Instance.GetBroker<StartLoadSceneEvent>().Publish(e);
    }
}
