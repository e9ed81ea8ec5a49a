/*
 * Handles the main UI button actions: scanning and connecting through the serial controller,
 * muting and confirming alarms with fixed serial messages, toggling logging on the message
 * listener, and resizing the window. connectToIRwin disables the device connect buttons and sets
 * startedIRwinConnection, and Update then animates the label until enableConnectButtons clears
 * that flag. The mute methods disable the Button component and re-enable it one second later
 * through Invoke. Update also re-enables it, but only when no such Invoke is pending and no
 * connection is starting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NortadexButton : MonoBehaviour
{
    public GameObject[] gameObjects;
    public NortadexSerialController iSC;
    public int buttonNr;
    public NortadexMessageListener iML;
    public NortadexIrwinMonitor iIM;
    public NortadexIRwinDevices iIRDevices;
    public NortadexAlwaysOnTop iAlwaysOnTop;
    public Button button;
    public bool startedIRwinConnection;
    private float animationTimer;
    private Text textBox;
    public Sprite startLog;
    public Sprite stopLog;

    /// <summary>
    /// An empty buttonName means no name has been set yet, so restoreButtonName leaves the label
    /// untouched.
    /// </summary>
    private string buttonName = string.Empty;
    /// <summary>
    /// Cycles through "", ".", ".." and "..." while a connection is pending.
    /// </summary>
    private string connectingAnimation = string.Empty;

    public void setButtonName(string newName)
    {
        buttonName = newName;
        GetComponentInChildren<Text>().text = buttonName;
    }

    public void restoreButtonName()
    {
        if(buttonName != string.Empty)
        {
            GetComponentInChildren<Text>().text = buttonName;
        }
    }

   

    // Use this for initialization
    void Start()
    {
        // Only looked up when not assigned in the Inspector. The next three references are always
        // looked up, replacing any Inspector value.
        if(iSC == null)
        {
            iSC = FindObjectOfType<NortadexSerialController>();
        }
        iAlwaysOnTop = FindObjectOfType<NortadexAlwaysOnTop>();
        button = GetComponent<Button>();
        iIRDevices = FindObjectOfType<NortadexIRwinDevices>();
    }

    public void enableConnectButtons()
    {
        // Assumes every child of the device list carries a Button component.
        foreach (Transform child in iIRDevices.transform)
        {
            child.gameObject.GetComponent<Button>().interactable = true;
        }
        // Clearing the flag stops the Connecting animation in Update. The label text itself is not
        // restored here.
        startedIRwinConnection = false;
    }

    public void disableConnectButtons()
    {
        foreach (Transform child in iIRDevices.transform)
        {
            child.gameObject.GetComponent<Button>().interactable = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (startedIRwinConnection)
        {
            animationTimer = animationTimer + Time.deltaTime;
            // A dot is added every half second and a fourth dot wraps back to none. The label
            // therefore shows ".", "..", "...", then no dots, repeating every 2 s. textBox is set
            // by connectToIRwin before the flag is raised.
            if (animationTimer > 0.5f)
            {
                animationTimer = 0;
                connectingAnimation = connectingAnimation + '.';
                if(connectingAnimation == "....")
                {
                    connectingAnimation = string.Empty;
                }
                textBox.text = "Connecting" + connectingAnimation;
            }

        }
        else
        {
            if (!button.enabled && !IsInvoking("enableButton"))
            {
                button.enabled = true;
            }
        }
    }

    public void hideUnhideGameObjects()
    {
        foreach (GameObject go in gameObjects)
        {
            // Flips each object's own state, so objects that start in different states stay
            // opposite to each other.
            go.SetActive(!go.activeSelf);
        }
    }

    public void startScan()
    {
        disableConnectButtons();
        iSC.startSearchingForIrwinDevices();
    }

    public void openLogFileLocation()
    {
        // Points to a Log Data folder one level above the application's data folder. OpenURL hands
        // that path to the operating system.
        var logDataLocation = Application.dataPath + "/../Log Data";
        Application.OpenURL(logDataLocation);
    }

    public void connectToIRwin()
    {
        // The port is stored under a key built from buttonNr, so buttonNr 2 reads ComPort2.
        var comPort = PlayerPrefs.GetString("ComPort" + buttonNr);
        iSC.connectToSpecificPort(comPort, true, gameObject, false);
        // Cached here because Update writes the animation into it once startedIRwinConnection is
        // set.
        textBox = GetComponentInChildren<Text>();
        textBox.text = "Connecting" + connectingAnimation;
        startedIRwinConnection = true;
       
        disableConnectButtons();
    }

    public void muteIRwinAlarm()
    {
        // Mute and unmute send the identical message. Only the sound_state written to the monitor
        // differs.
        iSC.SendSerialMessage("$TEST,MUTE,*FFFF\n", 0);
        GetComponent<Button>().enabled = false;
        iIM.sound_state = false;
        Invoke("enableButton", 1);
    }

    public void unMuteIRwinAlarm()
    {
        iSC.SendSerialMessage("$TEST,MUTE,*FFFF\n", 0);
        GetComponent<Button>().enabled = false;
        iIM.sound_state = true;
        Invoke("enableButton", 1);
    }

    public void confirmAlarm()
    {
        iSC.SendSerialMessage("$TEST,CONFIRM_AL,*FFFF\n", 0);
    }

    void enableButton()
    {
        GetComponent<Button>().enabled = true;
    }

    public void goToMiniWindow()
    {
        // Both sizes come from the monitor width: on a 1920-wide display this requests a 576x268
        // window.
        Screen.SetResolution((int)(Screen.currentResolution.width * 0.3), (int)(Screen.currentResolution.width * 0.14), false);
    }

    /// <summary>
    /// Waits delay seconds, then moves the window to rect.
    /// </summary>
    IEnumerator setScreenPosition(float delay, NortadexAlwaysOnTop.RECT rect)
    {
        yield return new WaitForSeconds(delay);
        iAlwaysOnTop.setScreenPosition(rect, false);
    }

    public void goToLargeWindow()
    {
        // On a 1920x1080 display this requests an 821x405 window.
        Screen.SetResolution((int)(0.428f * Screen.currentResolution.width), (int)(0.375f * Screen.currentResolution.height), false);

    }

    public void startStopLoggingData()
    {
        // The sprite shows the action the next click takes: stopLog while logging, startLog
        // otherwise.
        if (iML.isLogging)
        {
            iML.stopLogging();
            GetComponent<Image>().sprite = startLog;
        }
        else
        {
            iML.startLogging();
            GetComponent<Image>().sprite = stopLog;
        }

    }
}
