/*
 * Holds one page's settings read from JSON by GetPageInfoFromRawData; Newtonsoft matches JSON keys
 * to these property names.
 */
using UnityEngine;

public class PageInfo
{
    public bool is_active{ get; set; }
    public string key{ get; set; }
    public string name{ get; set; }
    public int aas_items{ get; set; }
    public string aas_position{ get; set; }
    public string aas_dimension{ get; set; }
    public int aas_font_size{ get; set; }
    public string aas_text_normalcolor{ get; set; }
    public string aas_text_highlightcolor{ get; set; }
    public string game_support{ get; set; }
}
