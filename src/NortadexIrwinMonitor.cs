/*
 * Holds the last reading received from the device and mirrors it onto the UI each frame. The
 * message listener fills these fields from each RE message, and Update only reads them. When state
 * is ABG, BLC or UM, both the full and the mini layouts are refreshed: values, units, colors,
 * battery fill, sound icons, alarm limit, pressure and gas selection. Any other state shows an X
 * in place of the value. Most indicators exist once per layout, so each change is applied twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class NortadexIrwinMonitor : MonoBehaviour
{
    /// <summary>
    /// Device mode. Only ABG, BLC and UM count as having live values.
    /// </summary>
    public string state;
    public string ch4_val;
    public bool ch4_unit;
    public bool ch4_ok;
    public string ch4_max_val;
    public bool ch4_max_unit;
    public string co2_val;
    public bool co2_ok;
    /// <summary>
    /// Expected as 0 to 100 and mapped to the battery fill.
    /// </summary>
    public int battery;
    public int alarm_state;
    public bool sound_state;
    public bool pressure_state;
    public bool warning;
    /// <summary>
    /// 0, 1 or 2 picks the gas indicator. Other values leave the indicators as they were.
    /// </summary>
    public int selected_gas;
    public string alarm_limit;
    public string gps_status;
    public string latitude;
    public string longitude;

    public Text UI_ch4_Value_Text;
    public Text UI_ch4_Unit_Text;
    public Text UI_ch4_max_val;
    public Text UI_ch4_max_unit;
    public Image UI_Battery_Background;
    public Image UI_Battery_Background_Mini;
    public NortadexAlarm alarm;
    public GameObject UI_Sound_State_Muted;
    public GameObject UI_Sound_State_Muted_Mini;
    public GameObject UI_Sound_State_Active;
    public GameObject UI_Sound_State_Active_Mini;
    public AudioSource alarmAudioSource;
    public Text UI_alarm_limit;
    public Text UI_alarm_limit_mini;
    public GameObject UI_Pressure_State;
    public Image UI_Settings_Image;

    public GameObject UI_Selected_Gas_0;
    public GameObject UI_Selected_Gas_1;
    public GameObject UI_Selected_Gas_2;

    public GameObject UI_Selected_Gas_0_mini;
    public GameObject UI_Selected_Gas_1_mini;
    public GameObject UI_Selected_Gas_2_mini;

    public Image UI_Image_WhiteBackground_Right_Mini;

    public Sprite UI_Settings_Red;
    public Sprite UI_Settings_Normal;

    public GameObject valueCanvas;
    public GameObject oPMode;
    public GameObject oPModeMini;
    public GameObject logButton;
    public Color redColor;
    public Color blackColor;
    public GameObject alarmNoConnectionGray;

    private void Start()
    {
        
    }

    private void Update()
    {
        if (state == "ABG" || state == "BLC" || state == "UM")
        {
            // The else branch also activates these, so this check only avoids repeating SetActive
            // each frame.
            if (!valueCanvas.activeSelf)
            {
                valueCanvas.SetActive(true);
                logButton.SetActive(true);
            }

            // UM hides the operating-mode indicators, while ABG and BLC show them.
            if(state == "UM")
            {
                oPMode.SetActive(false);
                oPModeMini.SetActive(false);
            }
            else
            {
                oPMode.SetActive(true);
                oPModeMini.SetActive(true);
            }

            UI_ch4_Value_Text.text = ch4_val;
            UI_ch4_max_val.text = ch4_max_val;

            UI_ch4_Unit_Text.enabled = true;
            // ch4_unit true shows PPM, false shows vol%.
            if (ch4_unit)
            {
                UI_ch4_Unit_Text.text = "PPM";
            }
            else
            {
                UI_ch4_Unit_Text.text = "vol%";
            }

            // A reading flagged as not OK is drawn in redColor.
            if (!ch4_ok)
            {
                UI_ch4_Value_Text.color = redColor;
            }
            else
            {
                UI_ch4_Value_Text.color = blackColor;
            }

            if (ch4_max_unit)
            {
                UI_ch4_max_unit.text = "PPM";
            }
            else
            {
                UI_ch4_max_unit.text = "vol%";
            }

            // battery is an int, so dividing by 100.0f keeps the fraction: 45 gives a fill of
            // 0.45.
            UI_Battery_Background.fillAmount = battery / 100.0f;
            UI_Battery_Background_Mini.fillAmount = battery / 100.0f;


            // The screen monitor compares this alarmMode with prevAlarmMode to decide when to redo
            // the layout.
            alarm.alarmMode = alarm_state;

            // sound_state false shows the active icons and disables the alarm AudioSource. True
            // shows the muted icons and enables it.
            if (!sound_state)
            {
                UI_Sound_State_Active.SetActive(true);
                UI_Sound_State_Active_Mini.SetActive(true);
                UI_Sound_State_Muted.SetActive(false);
                UI_Sound_State_Muted_Mini.SetActive(false);
                alarmAudioSource.enabled = false;
            }
            else
            {
                UI_Sound_State_Active.SetActive(false);
                UI_Sound_State_Active_Mini.SetActive(false);
                UI_Sound_State_Muted.SetActive(true);
                UI_Sound_State_Muted_Mini.SetActive(true);
                alarmAudioSource.enabled = true;
            }

            // alarm_limit is shown exactly as received, so "5000" is displayed as (5000 PPM).
            UI_alarm_limit.text = "(" + alarm_limit + " PPM)";
            UI_alarm_limit_mini.text = "(" + alarm_limit + " PPM)";
            UI_Pressure_State.SetActive(pressure_state);

            // The mini right background turns red when either pressure_state or warning is set.
            if (pressure_state || warning)
            {
                UI_Image_WhiteBackground_Right_Mini.color = redColor;
            }
            else
            {
                UI_Image_WhiteBackground_Right_Mini.color = Color.white;
            }
            

            // Only one indicator per layout is active at a time. Values outside 0 to 2 keep the
            // previous selection on screen.
            switch (selected_gas)
            {
                case 0:
                    UI_Selected_Gas_0.SetActive(true);
                    UI_Selected_Gas_1.SetActive(false);
                    UI_Selected_Gas_2.SetActive(false);

                    UI_Selected_Gas_0_mini.SetActive(true);
                    UI_Selected_Gas_1_mini.SetActive(false);
                    UI_Selected_Gas_2_mini.SetActive(false);
                    break;
                case 1:
                    UI_Selected_Gas_0.SetActive(false);
                    UI_Selected_Gas_1.SetActive(true);
                    UI_Selected_Gas_2.SetActive(false);

                    UI_Selected_Gas_0_mini.SetActive(false);
                    UI_Selected_Gas_1_mini.SetActive(true);
                    UI_Selected_Gas_2_mini.SetActive(false);
                    break;
                case 2:
                    UI_Selected_Gas_0.SetActive(false);
                    UI_Selected_Gas_1.SetActive(false);
                    UI_Selected_Gas_2.SetActive(true);

                    UI_Selected_Gas_0_mini.SetActive(false);
                    UI_Selected_Gas_1_mini.SetActive(false);
                    UI_Selected_Gas_2_mini.SetActive(true);
                    break;
                default:
                    break;
            }

            // Any warning turns the settings icon red.
            if (warning)
            {
                UI_Settings_Image.sprite = UI_Settings_Red;
            }
            else
            {
                UI_Settings_Image.sprite = UI_Settings_Normal;
            }
        }
        else
        {
            // Covers every other state, including before any message has arrived. Only the value,
            // unit and mode indicators change here, and battery, max value and other indicators
            // keep their last content.
            valueCanvas.SetActive(true);
            UI_ch4_Value_Text.text = "X";
            UI_ch4_Unit_Text.enabled = false;
            oPMode.SetActive(false);
            oPModeMini.SetActive(false);
            logButton.SetActive(true);
        }
    }
}
