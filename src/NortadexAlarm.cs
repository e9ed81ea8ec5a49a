using UnityEngine;

public class NortadexAlarm : MonoBehaviour
{
    public int alarmMode;
    public int prevAlarmMode;

    void Update()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(alarmMode > 0);
        }
    }
}
