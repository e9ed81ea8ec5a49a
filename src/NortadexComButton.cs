/*
 * Lets a button connect the serial controller to the port named by its own label, or send the text
 * of an attached input field as a serial message.
 */
using UnityEngine;
using UnityEngine.UI;

public class NortadexComButton : MonoBehaviour {
    NortadexSerialController iSC;
    public GameObject inputField;
    private string buttonName;

    // Use this for initialization
    void Start () {
        iSC = FindObjectOfType<NortadexSerialController>();
    }
	
	// Update is called once per frame
	void Update () {

	}
    
    public void connectToComPort()
    {
        // The label text is used as the port name, so setButtonName also decides which port opens.
        iSC.portName = GetComponentInChildren<Text>().text;
        iSC.connectToSerialPort();
    }

    public void sendSerialMessage()
    {
        iSC.SendSerialMessage(inputField.GetComponent<InputField>().text ,99);
    }

    public void setButtonName(string newName)
    {
        buttonName = newName;
        GetComponentInChildren<Text>().text = buttonName;
    }

    public void restoreButtonName()
    {
        // buttonName stays null until setButtonName runs.
        GetComponentInChildren<Text>().text = buttonName;
    }
}
