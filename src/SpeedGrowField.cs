/*
 * Empty MonoBehaviour that adds no behaviour to the object it sits on.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedGrowField : MonoBehaviour
{
}
