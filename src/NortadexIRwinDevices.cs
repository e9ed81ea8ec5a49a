using UnityEngine;

public class NortadexIRwinDevices : MonoBehaviour
{
}
