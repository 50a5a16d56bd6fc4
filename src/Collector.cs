/*
 * Keeps the collector hidden until shown: StartAppear restarts the serialized smoke state machine,
 * and Materialize later activates the object, restarts its own FSMOwner and raises
 * CollectorAppearedEvent.
 */
using NodeCanvas.StateMachines;
using UnityEngine;

public class Collector : MonoBehaviour
{
    [SerializeField]
    private FSMOwner smokeAppearFSM;

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void StartAppear()
    {
        smokeAppearFSM.RestartBehaviour();
    }

    public void Materialize()
    {
        gameObject.SetActive(true);

        GetComponent<FSMOwner>().RestartBehaviour();
        EventCenter.Invoke(new CollectorAppearedEvent());
    }

    public void InvokeAfterChaosBind()
    {
        EventCenter.Invoke(new ChaosBindCompleteEvent());
    }
}
