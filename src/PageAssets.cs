using UnityEngine;

public class PageAssets : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PageSwitchAnimation_OnEnd()
    {
        PlayManager.Instance.SwitchPageDestroy();
    }
}
