/*
 * Checks the window size every 0.1 s and switches between a mini layout and a full layout. A
 * window narrower than 20% of the monitor width or shorter than 15% of its height is enlarged back
 * to that minimum. Below 36% on either axis, the button canvas is hidden, the values are moved and
 * the window is made topmost. Above 36% on both axes, the reverse happens. A switch is also redone
 * when the alarm mode differs from the one last applied, and nothing switches while the settings
 * screen is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class NortadexScreenMonitor : MonoBehaviour
{
    public GameObject buttonCanvas;
   
    public GameObject valuesGO;
    public GameObject valueGO;
    public GameObject valueMaxGO;

    
    public GameObject miniScreen;
    public GameObject settingsScreen;

    public GameObject miniScreenBlueRight;

    public NortadexAlarm nortadexAlarm;
    private float windowResizeTimer;

    public NortadexAlwaysOnTop iAlwaysOnTop;
    /// <summary>
    /// Fractions of the monitor resolution. On 1920x1080, the mini threshold is about 691x389 and
    /// the enforced minimum is 384x162.
    /// </summary>
    private float miniWindowX = 0.36f;
    private float miniWindowY = 0.36f;
    private float screenMinX = 0.2f;
    private float screenMinY = 0.15f; 
  
    private void Start()
    {

    }
    
	
	private void Update()
	{
        windowResizeTimer = windowResizeTimer + Time.deltaTime;


        // The timer resets only when something changes, so once 0.1 s has passed the checks run
        // every frame until one acts.
        if (windowResizeTimer > 0.1f)
        {
            if (Screen.width < screenMinX * Screen.currentResolution.width)
            {
                windowResizeTimer = 0;
                NortadexAlwaysOnTop.RECT currentWindow = iAlwaysOnTop.getWindowRect();
                // Only the width is raised. The rest of the rectangle keeps the current position
                // and height.
                currentWindow.Width = (int)(screenMinX * Screen.currentResolution.width);

                iAlwaysOnTop.setScreenPosition(currentWindow, true);
            }

            if (Screen.height < screenMinY * Screen.currentResolution.height)
            {
                windowResizeTimer = 0;
                NortadexAlwaysOnTop.RECT currentWindow = iAlwaysOnTop.getWindowRect();
                currentWindow.Height = (int)(screenMinY * Screen.currentResolution.height);

                iAlwaysOnTop.setScreenPosition(currentWindow, true);
            }



            if (Screen.width < miniWindowX * Screen.currentResolution.width || Screen.height < miniWindowY * Screen.currentResolution.height)
            {
                // The prevAlarmMode check lets an alarm change during mini mode redo the layout,
                // moving the values right by 77 while an alarm is active.
                if (buttonCanvas.activeSelf || nortadexAlarm.alarmMode != nortadexAlarm.prevAlarmMode)
                {
                    if (!settingsScreen.activeSelf)
                    {
                        windowResizeTimer = 0;
                        nortadexAlarm.prevAlarmMode = nortadexAlarm.alarmMode;
                        buttonCanvas.SetActive(false);
                        if (nortadexAlarm.alarmMode > 0)
                        {
                            valuesGO.transform.localPosition = new Vector3(77, 0, valuesGO.transform.localPosition.z);
                            
                        }
                        else
                        {
                            valuesGO.transform.localPosition = new Vector3(0, 0, valuesGO.transform.localPosition.z);
                        }
                        valueMaxGO.transform.localPosition = new Vector3(-280, 0, valueMaxGO.transform.localPosition.z);
                        miniScreen.SetActive(true);
                        // The mini window is kept above other windows.
                        iAlwaysOnTop.AssignTopmostWindow(Application.productName, true);
                    }
                }

            }

            // Both comparisons are strict, so a size exactly at a threshold matches neither branch
            // and keeps the current layout.
            if (Screen.width > miniWindowX * Screen.currentResolution.width )
            {
                if (Screen.height > miniWindowY * Screen.currentResolution.height)
                {
                    if (!buttonCanvas.activeSelf || nortadexAlarm.alarmMode != nortadexAlarm.prevAlarmMode)
                    {
                        if (!settingsScreen.activeSelf)
                        {
                            windowResizeTimer = 0;
                            nortadexAlarm.prevAlarmMode = nortadexAlarm.alarmMode;
                            buttonCanvas.SetActive(true);
                            if (nortadexAlarm.alarmMode > 0)
                            {
                                // In the full layout an active alarm moves the values up by 84
                                // instead of to the right.
                                valuesGO.transform.localPosition = new Vector3(0, 84, valuesGO.transform.localPosition.z);
                            }
                            else
                            {
                                valuesGO.transform.localPosition = new Vector3(0, 0, valuesGO.transform.localPosition.z);
                            }

                            valueMaxGO.transform.localPosition = new Vector3(0, -186, valueMaxGO.transform.localPosition.z);
                            miniScreen.SetActive(false);
                            iAlwaysOnTop.AssignTopmostWindow(Application.productName, false);
                        }

                    }
                }
            }
        }
		
	}
}
