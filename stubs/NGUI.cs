// Stand-in for the NGUI UI toolkit (not served): the widgets as plain state, no drawing.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}

public class UISprite : MonoBehaviour
{
    public string spriteName;
    public int width;
    public int height;
    public UIAtlas atlas;
}

// The sprites of one atlas: a name and a size each, no pixels.
public class UIAtlas
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        return spriteList.Find(sprite => sprite.name == name);
    }
}

public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UIInput : MonoBehaviour
{
    public string value = "";
    public bool isSelected;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UITextList : MonoBehaviour
{
    public List<string> lines = new List<string>();

    public void Add(string text)
    {
        lines.Add(text);
    }
}

public class UIJoystick : MonoBehaviour
{
    public float radius;
}

public static class NGUIText
{
    static readonly string[] Tags =
    {
        "-", "b", "/b", "i", "/i", "u", "/u", "s", "/s",
        "sub", "/sub", "sup", "/sup", "c", "/c", "/url"
    };

    // Drops the markup: [rrggbb] colours, [-], [b] [i] [u] [s] [sub] [sup] [c] and their ends,
    // [url=..] and [/url]. Any other text, brackets included, is kept.
    public static string StripSymbols(string text)
    {
        if (text == null)
        {
            return null;
        }
        StringBuilder result = new StringBuilder();
        int i = 0;
        while (i < text.Length)
        {
            if (text[i] == '[')
            {
                int end = text.IndexOf(']', i + 1);
                if (end > i && IsMarkup(text.Substring(i + 1, end - i - 1)))
                {
                    i = end + 1;
                    continue;
                }
            }
            result.Append(text[i]);
            i++;
        }
        return result.ToString();
    }

    static bool IsMarkup(string inner)
    {
        if (System.Array.IndexOf(Tags, inner) >= 0 || inner.StartsWith("url="))
        {
            return true;
        }
        if (inner.Length != 6)
        {
            return false;
        }
        foreach (char c in inner)
        {
            if (!System.Uri.IsHexDigit(c))
            {
                return false;
            }
        }
        return true;
    }
}
