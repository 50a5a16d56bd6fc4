/*
 * Calls Magnet on the linked MoneyCollectible when this trigger touches a Hazard-tagged collider.
 */
using UnityEngine;

public class MoneyOnHazardTrigger : MonoBehaviour
{
    [SerializeField] private MoneyCollectible money;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Hazard"))
            money.Magnet();
    }
}
