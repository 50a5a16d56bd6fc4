/*
 * Do fires only ifNotDemo; nothing here invokes ifDemo.
 */
using UltEvents;
using UnityEngine;

public class PrologueDemoEndHandler : MonoBehaviour
{
  public UltEvent ifNotDemo;
  public UltEvent ifDemo;

  public void Do() { ifNotDemo.Invoke(); }
}
