/*
 * Serializable data shapes for font styles: each style lists per-language font entries, which
 * RefreshStyles matches by language code, and GlitchTextMeshProFont pairs a style with its built
 * font.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro; // TextMeshPro Plugin

[System.Serializable]
public class GlitchTextMeshProFontStyleRef
{
    public GlitchTextMeshProStyle.GlitchTextMeshProStyles style;
    public List<GlitchTextMeshProStyleFontProps> FontLanguageList;
}
[System.Serializable]
public class GlitchTextMeshProStyleFontProps
{
    public TextMeshProFont Atlas;
    public Material MaterialStyle;
    public string[] LanguageCodes;
}
[System.Serializable]
public class GlitchTextMeshProFont
{
    public GlitchTextMeshProStyle.GlitchTextMeshProStyles style;
    public TextMeshProFont font;
}
