/*
 * Shows the recharge progress of one artifact, picked by the serialized type. Initialize looks the
 * artifact up by ID and then shows or hides the bar by whether it is equipped. ShowUI and HideUI
 * swap the equip and unequip subscriptions so the bar follows later changes. While visible, Update
 * copies the recharge percentage into the fill each frame, and ready or triggered events dim or
 * brighten it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CooldownBar : MonoBehaviour {
    [SerializeField] Image barFill;
    [SerializeField] CooldownType type;
    
    Artifact _observedArtifact;
    int _currentValue;
    int _maxValue;

    void Start() {
        // The StunOnce bar is switched off before Initialize, so it never binds an artifact.
        if (type == CooldownType.StunOnce) gameObject.SetActive(false);
        if (gameObject.activeSelf) {
            Initialize();
        }
    }

    void Initialize() {
        barFill.enabled = true;
        Artifact artifact;
        switch (type) {
            case CooldownType.ShieldOnce:
                artifact = ArtifactInventory.GetArtifactByID("ShieldOnce");
                break;
            case CooldownType.StunAll:
                artifact = ArtifactInventory.GetArtifactByID("StunAllOnLowLife");
                break;
            case CooldownType.StunOnce:
                artifact = ArtifactInventory.GetArtifactByID("StunOnce");
                break;
            case CooldownType.DamageWave:
                artifact = ArtifactInventory.GetArtifactByID("DamageWave");
                break;
            case CooldownType.SwapBuff:
                artifact = ArtifactInventory.GetArtifactByID("SwapBuff");
                break;
            case CooldownType.LifeRegen:
                artifact = ArtifactInventory.GetArtifactByID("LifeRegen");
                break;
            default:
                // A type missing from this switch throws rather than leaving the bar without an
                // artifact.
                throw new System.ArgumentOutOfRangeException();
        }
        _observedArtifact = artifact;
        // HideUI deactivates the object, which stops Update, so a hidden bar does no per-frame
        // work.
        if (_observedArtifact.Equipped) ShowUI();
        else HideUI();
    }

    void UpdateColor() {
        // Full alpha when ready and 0.3 while recharging. The RGB is left alone.
        barFill.color = _observedArtifact.IsReady ? barFill.color.WithA(1) : barFill.color.WithA(0.3f);
    }
    
    void Update() {
        barFill.fillAmount = _observedArtifact.PercentageRecharged;
    }

    void ShowUI() {
        // Only one of onEquip or onUnequip is subscribed at a time, so repeated equip cycles do
        // not stack handlers.
        _observedArtifact.onUnequip += HideUI;
        _observedArtifact.onEquip -= ShowUI;
        gameObject.SetActive(true);
        _observedArtifact.onBecomeReady += UpdateColor;
        _observedArtifact.onTriggered += UpdateColor;
    }

    void HideUI() {
        _observedArtifact.onUnequip -= HideUI;
        _observedArtifact.onEquip += ShowUI;
        gameObject.SetActive(false);
        _observedArtifact.onBecomeReady -= UpdateColor;
        _observedArtifact.onTriggered -= UpdateColor;
    }

    void OnDestroy() {
        // _observedArtifact is null when Initialize never ran, as for StunOnce.
        if (_observedArtifact == null) return;
        _observedArtifact.onUnequip -= HideUI;
        _observedArtifact.onEquip -= ShowUI;
        _observedArtifact.onBecomeReady -= UpdateColor;
        _observedArtifact.onTriggered -= UpdateColor;
    }

    enum CooldownType {
        ShieldOnce,
        StunAll,
        StunOnce,
        DamageWave,
        SwapBuff,
        LifeRegen
    }
}
