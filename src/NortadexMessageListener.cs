/*
 * Takes incoming lines in OnMessageArrived and connection results in OnConnectionEvent. It keeps a
 * capped console of messages, parses RE messages into the monitor's fields, and appends a CSV row
 * for each parsed message while logging is on. A device counts as connected while an RE message
 * has arrived within the last 10 seconds, and Update shows the gray no-connection overlay
 * otherwise. startLogging must run before writeToLog. stopLogging, or OnDisable while logging,
 * closes the writer.
 */
using UnityEngine;
using System.IO.Ports;
using System;
using UnityEngine.Networking;
using System.Net.Sockets;
using System.IO;
using UnityEngine.UI;

public class NortadexMessageListener : MonoBehaviour
{
	public GameObject comMessagePrefab;
	public GameObject comConsoleContent;

    public NortadexIrwinMonitor iIM;
    public bool iRWinDeviceConnected;
    /// <summary>
    /// Time.time of the last RE message.
    /// </summary>
    public float iRMessageTRF;
    public float timeSinceLastIRMessage;
    public string connectedIRSID;
    public bool isLogging;
    public Toggle commaInsteadOfDotToggle;

    public string logFileName;
    private StreamWriter logWriter;

	// Use this for initialization
	void Start()
	{
    }
	
	// Update is called once per frame
	void Update()
	{
        if (iRWinDeviceConnected)
        {
            // With the last RE message at 100 s and now at 111 s, the gap is 11 s, over the 10 s
            // limit. The device then stays marked disconnected until another RE message arrives.
            timeSinceLastIRMessage = Time.time - iRMessageTRF;
            if(timeSinceLastIRMessage > 10)
            {
                iRWinDeviceConnected = false;
                iIM.alarmNoConnectionGray.SetActive(true);
            }
            else
            {
                iIM.alarmNoConnectionGray.SetActive(false);
            }
        }
        else
        {
            iIM.alarmNoConnectionGray.SetActive(true);
        }
    }

    void OnMessageArrived(string msg)
    {
        var childCount = comConsoleContent.transform.childCount;
    
        // New console entries are placed first, so the last child is the oldest. Once there are
        // more than 15, one oldest entry is removed per arriving message.
        if(childCount > 15)
        {
            Transform child = comConsoleContent.transform.GetChild(childCount - 1);
            Destroy(child.gameObject);
        }

        checkIfMessageIsFromIrwin(msg);
    }

    void checkIfMessageIsFromIrwin(string msg)
    {
        // Expects "RE " followed by comma-separated values. Any message without a space or without
        // the RE prefix is ignored.
        var SPLIT_PARAMS = msg.Split(new [] {' '});

        if (SPLIT_PARAMS.Length > 1 && SPLIT_PARAMS[0] == "RE") // We hebben een RE betekent dat hij de data heeft geparsed en nieuw data heeft in SPLIT_PARAMS[1]
        {
            iRWinDeviceConnected = true;
            iRMessageTRF = Time.time;
            var VALUES = SPLIT_PARAMS[1].Split(new[] { ',' });
            // At least 18 fields are needed because indices up to 17 are read. Fields 10 and 13
            // are not used.
            if (VALUES.Length > 17)
            {
                iIM.state = VALUES[0];
                iIM.ch4_val = VALUES[1];
                iIM.ch4_unit = VALUES[2] == "1";
                iIM.ch4_ok = VALUES[3] == "1";
                iIM.ch4_max_val = VALUES[4];
                iIM.ch4_max_unit = VALUES[5] == "1";
                iIM.co2_val = VALUES[6];
                iIM.co2_ok = VALUES[7] == "1";
                // int.Parse throws on a non-numeric battery or alarm field, which stops the update
                // partway with earlier fields already written.
                iIM.battery = int.Parse(VALUES[8]);

                // If alarm_state goes from 1 to 2, sound_state is set. If it goes from 2 to 2,
                // sound_state is left as it was.
                if (iIM.alarm_state < int.Parse(VALUES[9]) && int.Parse(VALUES[9]) > 0) // The alarm_mode is higher than the previous, and is not 0. So alarm is triggered
                {
                    iIM.sound_state = true;
                }
                else if(int.Parse(VALUES[9]) == 0 && iIM.sound_state)
                {
                    //alarm_mode is 0 now, and has previously been triggered. So alarm has gone from triggered to resolved. When that happens, and sound_state == true (meaning muted)
                    //set sound state to false (meaning not muted)
                    iIM.sound_state = false;
                }

                // Stored only after the comparison above, which needs the previous value.
                iIM.alarm_state = int.Parse(VALUES[9]);
                iIM.pressure_state = VALUES[11] == "1";
                iIM.warning = VALUES[12] == "1";
                iIM.alarm_limit = VALUES[14];
                iIM.gps_status = VALUES[15];
                iIM.latitude = VALUES[16];
                iIM.longitude = VALUES[17];

                if(isLogging)
                {
                    writeToLog();
                }
            }
        }
    }

    void OnConnectionEvent(bool success)
    {
        //show a connected notification, connection message etc
        GameObject go = Instantiate(comMessagePrefab, comConsoleContent.transform);

        if (success)
        {
            go.GetComponentInChildren<Text>().text = "Connection established";
            // Every console entry is moved to the top, which the trimming in OnMessageArrived
            // relies on.
            go.transform.SetAsFirstSibling();
        }
        else
        {
            Debug.Log("Connection attempt failed or disconnection detected");
            go.GetComponentInChildren<Text>().text = "Connection attempt failed or disconnection detected";
            go.transform.SetAsFirstSibling();

        }
    }

    public void startLogging()
    {
        // Relative to the process working directory. CreateDirectory does nothing if the folder
        // already exists.
        var folderName = "IRwin Remote Control\\Log Data";
        Directory.CreateDirectory(folderName);

        // The name follows the pattern yyMMddHHmmss, then SN, the serial, and .csv. Two starts
        // within the same second for the same serial produce the same name.
        logFileName = System.DateTime.Now.ToString("yyMMddHHmmss");
        logFileName = folderName + "\\" + logFileName;
        logFileName = logFileName + "SN" + connectedIRSID + ".csv";
        Debug.Log(logFileName);
    
        // In that case no writer is opened and isLogging stays false.
        if (File.Exists(logFileName))
        {
            Debug.Log(logFileName + " already exists.");
            return;
        }
      
        logWriter = File.CreateText(logFileName);
        // Semicolon-separated header. Columns without data are filled with - by writeToLog.
        logWriter.WriteLine("Date;Time;GPS Status;Sat.;Lat;Long;Alt;Mode;CH4;;CO2 %;O2% ;H2S PPM;CO PPM;C2H6-comp %");
        isLogging = true;
    }

    public void stopLogging()
    {
        isLogging = false;
        logWriter.Close();
    }

    void writeToLog()
    {
      
        // The format contains the separator, so date and time fill the first two columns.
        var datetime = System.DateTime.Now.ToString("yyyy-MM-dd;HH:mm:ss");
        var gpsStatus = "NOGPS";

        // 1, 2 and 3 map to NOFIX, FIX2D and FIX3D. Anything else logs NOGPS.
        if (iIM.gps_status == "1")
	    {
            gpsStatus = "NOFIX";
	    }
        else if (iIM.gps_status == "2")
	    {
            gpsStatus = "FIX2D";
	    }
        else if (iIM.gps_status == "3")
	    {
            gpsStatus = "FIX3D";
	    }
        
        var mode = "ABOVE GROUND";
        if(iIM.state != "ABG")
        {
            mode = "-";
        }
        
        // The row holds date, time, GPS status, - for satellites, latitude, longitude, - for
        // altitude, mode, CH4 value and unit, then dashes for the remaining gas columns.
        var entry = datetime + ";" + gpsStatus + ";-;" + iIM.latitude + ";" + iIM.longitude + ";-;" + mode + ";" + iIM.ch4_val + ";" + (iIM.ch4_unit ? "PPM" : "vol%") + ";-;-;-;-;-;";
    
        if(commaInsteadOfDotToggle.isOn)
        {
            // Replaces every dot, including those in latitude and longitude, so 51.5 becomes 51,5.
            // Because fields are split on semicolons, the commas do not break columns.
            entry = entry.Replace(".", ",");
        }
       
        logWriter.WriteLine(entry);
    }

    void OnDisable()
    {
        // Closes the writer when the component is disabled so the file is not left open.
        if (isLogging)
        {
            stopLogging();
        }
    }
}
