/*
 * Declares an empty singleton component with no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapSetupper : Singleton<MapSetupper>
{

}
