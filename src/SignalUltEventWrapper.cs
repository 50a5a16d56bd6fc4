/*
 * Exposes an UltEvent through a parameterless Fire method that invokes it.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.Events;

public class SignalUltEventWrapper : MonoBehaviour
{
    public UltEvent e;
    public void Fire() => e.Invoke();
}
