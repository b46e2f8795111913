using System;
using UnityEngine;

/// <summary>
/// Makes every sprite of the scene in code, and the reports that Init shows over the field.
/// </summary>
public static class SpriteFactory
{
    #region color
    public static Color ColorClick = new Color(0.3f, 0.85f, 1f); // нажатая стрелка
    public static Color ColorDarkBlue = new Color(0.1f, 0.15f, 0.45f); // стрелка
    public static Color Color_bg = new Color(0.05f, 0.05f, 0.1f); // фон камеры
    #endregion

    #region sprite
    // Спрайт из картинки PNG
    public static GameObject CreateSprite(string name, byte[] png, Vector3 position, Vector3 scale, bool collider)
    {
        var texture = new Texture2D(2, 2);
        texture.LoadImage(png);
        return CreateSprite(name, texture, position, scale, collider);
    }
    // Спрайт width × height px одного цвета
    public static GameObject CreateSprite(string name, Color color, Vector3 position, int width, int height, bool collider)
    {
        var texture = new Texture2D(width, height);
        var pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        texture.SetPixels(pixels);
        texture.Apply();
        return CreateSprite(name, texture, position, new Vector3(1f, 1f, 1f), collider);
    }
    // The pivot is the centre and 100 px make a unit. A collider lets Physics.Raycast hit the sprite.
    private static GameObject CreateSprite(string name, Texture2D texture, Vector3 position, Vector3 scale, bool collider)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.transform.localScale = scale;
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
        if (collider)
        {
            go.AddComponent<BoxCollider>();
        }
        return go;
    }
    #endregion

    #region rep
    public static void ONrepStart() { Rep("repStart", true); } // Ошибка start
    public static void OFFrepStart() { Rep("repStart", false); }
    public static void ONrepUpdate() { Rep("repUpdate", true); } // Ошибка update
    public static void OFFrepUpdate() { Rep("repUpdate", false); }
    public static void ONrepStop() { Rep("repStop", true); } // Игра остановлена
    public static void OFFrepStop() { Rep("repStop", false); }
    public static void ONwin() { Rep("win", true); } // Победа
    public static void OFFwin() { Rep("win", false); }
    /// <summary>
    /// Each report is one plate made on first use. ON shows it over the middle of the field, in
    /// front of everything; OFF parks it off screen at x = 100, as Init parks its own sprites.
    /// </summary>
    private static void Rep(string name, bool on)
    {
        var go = GameObject.Find(name) ?? CreateSprite(name, ColorClick, posHeapRep, 300, 100, false);
        go.transform.position = on ? posRep : posHeapRep;
    }
    private static Vector3 posRep = new Vector3(0f, -0.3f, -3f), posHeapRep = new Vector3(100f, 10f, -3f);
    #endregion
}
