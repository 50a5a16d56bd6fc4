/*
 * Shows a boss's health or poise on a StatBar, chosen by the poise flag. Boss-appear and boss-died
 * events switch it on and off and bind the observed stat. Each drop in the stat spawns a
 * short-lived strip at the fill's edge that sinks along a curve and fades out. Optional edge
 * effects follow the fill edge on every change. The static current holds the instance that woke
 * last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossStatBar : StatBar {
    [SerializeField] bool poise;
    [SerializeField] AnimationCurve damageEffectMovement;
    
    [SerializeField] TMPro.TMP_Text text;
    [SerializeField] RectTransform edgeEffect, edgeEffect2;

    [SerializeField] Image[] colorsToSet;
    
    List<Color> colorsInitial = new List<Color>();

    public static BossStatBar current;

    /*
     * no convinient place for this to be, so putting it here
     */
    public void SetColor(Color c) {
        // Each image keeps its own alpha and takes only the color's RGB.
        foreach (var i in colorsToSet) {
            i.color = c.WithA(i.color.a);
        }
    }

    /// <summary>
    /// Relies on Awake having filled colorsInitial in the same order as colorsToSet.
    /// </summary>
    public void RestoreColor() {
        for (int i = 0; i < colorsToSet.Length; i++) {
            colorsToSet[i].color = colorsInitial[i];
        }
    }
    
    void Awake() {
        current = this;
        foreach (var t in colorsToSet) {
            colorsInitial.Add(t.color);
        }
        // Listeners are added in Awake rather than OnEnable because the bar is inactive between
        // fights and still has to hear the next boss appear.
        EventCenter.AddListener<BossAppearEvent>(OnBossFightBegan);
        EventCenter.AddListener<BossDiedEvent>(OnBossFightEnded);
    }

    void OnBossFightBegan(BossAppearEvent e) {
        // An active bar ignores later appear events, so a second boss mid-fight does not rebind
        // the bar or rename it.
        if(gameObject.activeSelf) return;
        if(poise) observedStat = e.enemy.Poise;
        else {
            observedStat = e.enemy.Health;
        }
        text.text = e.enemy.DisplayName.ToLower();
        SetActive(true);
    }

    void OnBossFightEnded(BossDiedEvent e) {
        if(!gameObject.activeSelf) return;
        //End of Boss Fight
        SetActive(false);
    }

    void OnDisable() {
        // Deactivation stops the movement coroutines, so strips still on screen would never be
        // removed. They are destroyed here instead.
        foreach(GameObject de in damageEffects)
        {
            Destroy(de);
        }
        damageEffects.Clear();
    }
    
    protected override void OnStatChange(float change)
    {
        if (!gameObject.activeSelf) return;
        base.OnStatChange(change);
        // Check if the life is decreasing
        if (change < 0.0f)
        {
            // The negated change is treated as a fraction of the bar. For example, a change of
            // -0.1 on a 400-unit-wide bar gives a 40-unit strip.
            OnTakeDamage(-change);
        }
        if (edgeEffect) edgeEffect.position = GetFillEdgePosition();
        if(edgeEffect2) edgeEffect2.position = GetFillEdgePosition();
    }

    void OnTakeDamage(float proportionChanged) {
        // Width in local units of the bar portion that was just lost.
        float damageWidth = barFill.rectTransform.rect.width * proportionChanged;
        CreateDamageEffect(damageWidth);
    }

    List<GameObject> damageEffects = new List<GameObject>();
    void CreateDamageEffect(float damageWidth)
    {
        // Create the DamageEffect GameObject and set its position based on lifeBar
        GameObject damageEffect = new GameObject("DamageEffect");
        damageEffect.transform.SetParent(transform, false);
        Image damegeEffectImg = damageEffect.AddComponent<Image>();
        RectTransform damageEffectRectTransform = damageEffect.GetComponent<RectTransform>();
       
        // Calculate the pivot and anchor points
        damageEffectRectTransform.pivot = new Vector2(0f, 0.5f);
        // The left-middle pivot makes the strip extend rightwards from the new fill edge, over the
        // part that was just emptied.
        damageEffectRectTransform.sizeDelta = new Vector2(damageWidth, barFill.rectTransform.sizeDelta.y);
       
        // Calculate the position of the damageEffect GameObject
        float fillWidth = barFill.rectTransform.rect.width * barFill.fillAmount;
        // Treats the fill's anchoredPosition as its center. Width 400, anchored x 0 and fill 0.75
        // give -200 + 300 = 100.
        float x = barFill.rectTransform.anchoredPosition.x - barFill.rectTransform.rect.width / 2 + fillWidth;
        damageEffectRectTransform.anchoredPosition = new Vector2(x, barFill.rectTransform.anchoredPosition.y);
       
        // Track damageEffect
        damageEffects.Add(damageEffect);
        // Movement and fade both last 0.5 s, so the strip is destroyed about when it has faded
        // out.
        StartCoroutine(MoveEffect(damageEffect, 0.5f, 10.0f));

        // Fade the DamageEffect
        damegeEffectImg.color = new Color(1, 0.7f, 0.6f, 1);
        Color targetColor = new Color(0.4f, 0.1f, 0.2f, 0);
        // The fade uses scaled time and includes alpha, so the strip ends fully transparent.
        damegeEffectImg.CrossFadeColor(targetColor, 0.5f, false, true);
    }

    System.Collections.IEnumerator MoveEffect(GameObject damageEffect, float duration, float moveDistance) {
        RectTransform rectTransform = damageEffect.GetComponent<RectTransform>();
        Image damegeEffectImg = damageEffect.GetComponent<Image>();
        float elapsedTime = 0.0f;
        Vector2 startPosition = rectTransform.anchoredPosition;
        Color originalColor = damegeEffectImg.color;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // The curve output is scaled by -10, so a curve value of 1 moves the strip 10 units
            // down. The last frame may evaluate slightly past 1.
            float movement = damageEffectMovement.Evaluate(elapsedTime / duration) * -moveDistance;
            rectTransform.anchoredPosition = new Vector2(startPosition.x, startPosition.y + movement);
            yield return null;
        }

        // The strip is removed from the list before it is destroyed, so OnDisable never holds a
        // destroyed object.
        damageEffects.Remove(damageEffect);
        Destroy(damageEffect);
    }
    
    Vector3 GetFillEdgePosition()
    {
        RectTransform barRectTransform = barFill.rectTransform;
        float fillAmount = barFill.fillAmount;
        
        float barWidth = barRectTransform.rect.width;
        // Maps fill 0 to the left edge and 1 to the right edge of a center-pivoted rect. Width 400
        // and fill 0.25 give -100.
        float localx = Mathf.Lerp(-barWidth / 2, barWidth / 2, fillAmount);

        Vector3 localEdgePosition = new Vector3(localx, 0f, 0f);

        return barRectTransform.TransformPoint(localEdgePosition);
    }
}
