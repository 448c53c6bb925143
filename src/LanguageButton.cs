/*
 * A component that only stores a language code string, editable in the Inspector.
 */
using UnityEngine;
using SmartLocalization;

public class LanguageButton : MonoBehaviour {
    public string languageCode;
}
