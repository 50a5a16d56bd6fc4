/*
 * Writes prefix, a space, "v.", Application.version, a space and postfix into the sibling
 * TMP_Text, rebuilding it every physics step.
 */
using TMPro;
using UnityEngine;

public class VersionDisplay : MonoBehaviour
{
    [SerializeField]
    private string prefix;
    [SerializeField]
    private string postfix;

    private TMP_Text _txt;
    
    private void Awake()
    {
        _txt = GetComponent<TMP_Text>();
    }

    private void FixedUpdate()
    {
        UpdateField();
    }

    private void UpdateField()
    {
        _txt.text = $"{prefix} " + "v." + Application.version + " " + postfix +
                  $"{string.Empty}"; 
    }
}
