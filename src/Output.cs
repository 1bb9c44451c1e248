/*
 * Appends log lines to the Text on the scene object named Output, cached at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Output : MonoBehaviour {

    private static Text _output_obj;


    void Start () {
        _output_obj = GameObject.Find("Output").GetComponent<Text>();
	}


    public static void Debug(string log)
    {
        _output_obj.text += "\n" + log;
    }
}
